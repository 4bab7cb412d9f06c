/*
 * Serializable container for licensing state on one machine. It holds a map with one
 * LicenseManagerFeatureInfo per LicenseManagerFeature value, plus activation flags,
 * dialog-suppression flags, the last display times for two dialogs, a creation date and the
 * machine name. The constructor fills the map with a fresh entry for every enum value, so a lookup
 * by any defined feature finds an entry. The other members are plain get/set properties, and
 * nothing here decides when a dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace NationalInstruments.Restricted
{
    [Serializable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class LicenseManagerFeatureInfoDictionary
    {
        /// <summary>
        /// Only a getter is exposed, but it returns this live dictionary, so callers can still
        /// replace or add entries.
        /// </summary>
        private Dictionary<LicenseManagerFeature, LicenseManagerFeatureInfo> _featureInfo;
        private DateTime _createDate;
        private bool _suppressEvaluationDialog;
        private bool _suppressUnlicensedDialog;
        private bool _suppressGuestAccountDialog;
        private DateTime _unlicensedDialogLastDisplayTime;
        /// <summary>
        /// Not set by the constructor, so it starts at DateTime.MinValue, unlike the
        /// unlicensed-dialog time.
        /// </summary>
        private DateTime _guestAccountDialogLastDisplayTime;
        private string _machineName;
        private bool _isActivated;
        private bool _isAllowedAccount;
        private bool _isCheckoutFromServer;
        /// <summary>
        /// Holds the enum's zero value until assigned.
        /// </summary>
        private LicenseManagerFeature _activatedLicense;

        public LicenseManagerFeatureInfoDictionary()
        {
            // Today has a midnight time part, while the unlicensed-dialog time on the next line
            // includes the current time of day.
            _createDate = DateTime.Today;
            _unlicensedDialogLastDisplayTime = DateTime.Now;
            _suppressEvaluationDialog = false;
            _suppressUnlicensedDialog = false;
            _suppressGuestAccountDialog = false;
            _isActivated = false;
            _isAllowedAccount = false;
            _isCheckoutFromServer = false;
            // Read once at construction; binary deserialization does not run this constructor, so
            // a deserialized instance keeps the name that was stored.
            _machineName = SystemInformation.ComputerName;
            _featureInfo = new Dictionary<LicenseManagerFeature, LicenseManagerFeatureInfo>();

            // Enum.GetValues yields one element per defined name, so two names sharing an
            // underlying value would make Add throw.
            foreach (LicenseManagerFeature feature in (LicenseManagerFeature[])Enum.GetValues(typeof(LicenseManagerFeature)))
                _featureInfo.Add(feature, new LicenseManagerFeatureInfo());
        }

        public Dictionary<LicenseManagerFeature, LicenseManagerFeatureInfo> FeatureInfo
        {
            get { return _featureInfo; }
        }

        public DateTime CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        public bool SuppressEvaluationDialog
        {
            get { return _suppressEvaluationDialog; }
            set { _suppressEvaluationDialog = value; }
        }

        public DateTime UnlicensedDialogLastDisplayTime
        {
            get { return _unlicensedDialogLastDisplayTime; }
            set { _unlicensedDialogLastDisplayTime = value; }
        }

        public bool SuppressUnlicensedDialog
        {
            get { return _suppressUnlicensedDialog; }
            set { _suppressUnlicensedDialog = value; }
        }

        public DateTime GuestAccountDialogLastDisplayTime
        {
            get { return _guestAccountDialogLastDisplayTime; }
            set { _guestAccountDialogLastDisplayTime = value; }
        }

        public bool SuppressGuestAccountDialog
        {
            get { return _suppressGuestAccountDialog; }
            set { _suppressGuestAccountDialog = value; }
        }

        public bool IsActivated
        {
            get { return _isActivated; }
            set { _isActivated = value; }
        }

        public bool IsAllowedAccount
        {
            get { return _isAllowedAccount; }
            set { _isAllowedAccount = value; }
        }

        public bool IsCheckoutFromServer
        {
            get { return _isCheckoutFromServer; }
            set { _isCheckoutFromServer = value; }
        }

        public LicenseManagerFeature ActivatedLicense
        {
            get { return _activatedLicense; }
            set { _activatedLicense = value; }
        }

        public string MachineName
        {
            get { return _machineName; }
            set { _machineName = value; }
        }
    }
}
