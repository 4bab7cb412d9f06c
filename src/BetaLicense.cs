/*
 * Beta variant of the licensing base class. A license is accepted only when its component or
 * license type matches the first pattern in the ring array. Components refuse to run outside a
 * start-to-expiry date window. The base class calls the two CheckFor overrides from its file and
 * license-manager validation paths, and calls ComponentRunTimeCheck during the run-time check.
 */
using System;
using System.Text.RegularExpressions;

namespace NationalInstruments.Restricted
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class BetaLicense : LicenseBase
    {
        /// <summary>
        /// Only element zero is ever read, so the array must hold at least one entry, which is used
        /// as a regular expression.
        /// </summary>
        string[] _betaLicenseRing;
        DateTime _startDate;
        DateTime _expireDate;
        public BetaLicense(string[] betaLicenseRing, string fileName, string fullVersion, DateTime startDate, DateTime expireDate) : base(fileName, fullVersion)
        {
            _betaLicenseRing = betaLicenseRing;
            _startDate = startDate;
            _expireDate = expireDate;
        }

        public BetaLicense(string[] betaLicenseRing, string featureName, int majorVersion, int minorVersion, int maintVersion, DateTime startDate, DateTime expireDate, bool debugAllowed)
            : base(featureName, majorVersion, minorVersion, maintVersion, debugAllowed)
        {
            _betaLicenseRing = betaLicenseRing;
            _startDate = startDate;
            _expireDate = expireDate;
        }

        public override string LicenseType
        {
            get { return "Beta"; }
        }

        private bool BetaExpired()
        {
            var now = DateTime.Now;
            // The window is half-open: use is allowed from startDate up to but not including
            // expireDate, and a clock earlier than startDate also counts as expired.
            return now >= _expireDate || now < _startDate;
        }

        internal override bool CheckForCorrectFileLicense(NationalInstruments.Internal.FileLicense fileLicense)
        {
            var licensed = false;

            var licenseType = _betaLicenseRing[0];
            // Here the ring entry is the input and the file's Component is the pattern, the
            // reverse of the license-manager check below.
            if (!licensed && Regex.IsMatch(licenseType, fileLicense.Component))
            {
                // file licenses have major.minor
                if (MajorMinorAssemblyVersion <= fileLicense.Version)
                {
                    // Accepts when this major.minor version is at most the file's version; for
                    // example 9.1 against a file version of 9.2 passes, while 9.3 fails.
                    licensed = true;
                }
            }
            return licensed;
        }

        internal override bool CheckForCorrectLMLicense(NationalInstruments.Internal.LMLicense lmLicense)
        {
            var licenseType = _betaLicenseRing[0];
            var reg = new Regex(licenseType);
            // we only log-in to the beta license
            if (lmLicense.FeatureInfo.LicenseStatus == NiLmResultDLL.Status.Success
                && reg.IsMatch(lmLicense.FeatureInfo.LicenseType.ToString()))
            {
                return true;
            }
            // a license of another type is locking the beta version
            if (lmLicense.FeatureInfo.LicenseStatus == NiLmResultDLL.Status.Success
                && lmLicense.FeatureInfo.LicenseType != NationalInstruments.Restricted.LicenseType.Beta)
            {
                // Reached when the manager granted a license whose type fails the pattern and is
                // not Beta; a failed status or an unmatched Beta type returns false instead.
                throw NationalInstruments.Internal.ExceptionBuilder.BetaLicenseTypeMismatch();
            }
            return false;
        }

        protected override void ComponentRunTimeCheck(System.Type type, object instance, string licenseString)
        {
            // The license string is ignored, and only the date window decides.
            if (BetaExpired())
            {
                throw NationalInstruments.Internal.ExceptionBuilder.BetaExpiredException(type, instance);
            }
        }
    }
}
