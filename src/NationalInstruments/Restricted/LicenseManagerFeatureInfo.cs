/*
 * Serializable property bag for the license state of one feature: status, expiration, package,
 * feature name, license type and three version parts. The constructor starts each instance in the
 * Failure status, with empty package and feature names and the default expiration. A feature that
 * nobody has filled in therefore reads as failed. Every property is a plain get/set with no
 * checks.
 */
using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
    [Serializable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class LicenseManagerFeatureInfo
    {
        private NiLmResultDLL.Status _licenseStatus;
        private DateTime _expiration;
        private string _package;
        private string _featureName;
        private LicenseType _licenseType;
        private int _majorVersion;
        private int _minorVersion;
        /// <summary>
        /// License type and the three version numbers are not set in the constructor, so they hold
        /// the enum's zero value and 0.
        /// </summary>
        private int _maintVersion;

        public LicenseManagerFeatureInfo()
        {
            _licenseStatus = NiLmResultDLL.Status.Failure;
            _expiration = default(DateTime);
            _featureName = string.Empty;
            _package = string.Empty;
        }

        public NiLmResultDLL.Status LicenseStatus
        {
            get { return _licenseStatus; }
            set { _licenseStatus = value; }
        }

        public DateTime Expiration
        {
            get { return _expiration; }
            set { _expiration = value; }
        }

        public string Package
        {
            get { return _package; }
            set { _package = value; }
        }

        public string FeatureName
        {
            get { return _featureName; }
            set { _featureName = value; }
        }

        public LicenseType LicenseType
        {
            get { return _licenseType; }
            set { _licenseType = value; }
        }

        public int MajorVersion
        {
            get { return _majorVersion; }
            set { _majorVersion = value; }
        }

        public int MinorVersion
        {
            get { return _minorVersion; }
            set { _minorVersion = value; }
        }

        public int MaintVersion
        {
            get { return _maintVersion; }
            set { _maintVersion = value; }
        }
    }
}
