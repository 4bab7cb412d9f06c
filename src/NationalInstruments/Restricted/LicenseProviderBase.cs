/*
 * Abstract LicenseProvider for the .NET component licensing model. Subclasses supply a
 * LicenseBase, and GetLicense runs that license's runtime or design-time check unless
 * RegisterNIAssembly has set the registered flag. Both flags are static, so they are shared by
 * every subclass and instance in the process.
 */
using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class LicenseProviderBase : LicenseProvider
    {
        private const string RegisteredAssemblyKey = "Measurement Studio for National Instruments Assembly";
        private const char KeyMask = '\u00AD';

        /// <summary>
        /// Once any design-time check has run in this process, later calls take the design-time
        /// path even in a runtime context.
        /// </summary>
        private static bool _designTimeUsed;
        private static bool _isRegisteredAssembly;

        protected LicenseProviderBase()
        {
        }

        public abstract LicenseBase License { get; }

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            // A null context skips every check, and License is returned as is.
            if (!_isRegisteredAssembly && context != null)
            {
                if (context.UsageMode == LicenseUsageMode.Runtime && !_designTimeUsed)
                {
                    License.RunTimeCheck(context, type, instance);
                }
                else
                {
                    _designTimeUsed = true;
                    License.DesignTimeCheck(type);
                    // The design-time path also stores the subclass's runtime license as the saved
                    // key for type in the context.
                    context.SetSavedLicenseKey(type, License.LoadRunTimeLicense());
                }
            }
            return License;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void RegisterNIAssembly(string key)
        {
            // Each call overwrites the flag, so a later call with a non-matching key clears an
            // earlier registration; the comparison is ordinal.
            _isRegisteredAssembly = DecodeKey(key).Equals(RegisteredAssemblyKey, StringComparison.Ordinal);
        }

        private static string DecodeKey(string key)
        {
            // Each character is XORed with KeyMask, so the result has the same length as key; a
            // null key throws at ToCharArray.
            char[] chars = key.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)(chars[i] ^ KeyMask);

            return new string(chars);
        }
    }
}
