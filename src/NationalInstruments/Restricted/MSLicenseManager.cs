/*
 * Caches and enforces per-feature licenses for a product family. It talks to a native license
 * client through handles and keeps per-feature status, expiration, version and dialog timing in
 * one dictionary object. Public entry points such as CheckoutStartupFeature, GetStatus and
 * HasFeature call GetLicense, which checks licenses out and records each result through
 * SetLicense. A higher feature can become the activated license, and lower features can be checked
 * in once a higher one succeeds. The dictionary is encrypted into isolated storage after state
 * changes and is read back only when it was created today on the same machine.
 */
namespace NationalInstruments.Restricted
{
    using NationalInstruments;
    using NationalInstruments.Internal;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;
    using ActivateStatus = NiLmClientDLL.ActivateStatus;
    using ActivationType = NiLmTypeDLL.ActivationType;
    using Status = NiLmResultDLL.Status;

    /// <summary>
    /// Owns three native handles (client, single result, batch results) and one isolated store, all
    /// released by Dispose. Every public member except the Disposed property and
    /// ValidateLicenseManagerFeature calls Validate first, so using the object after disposal
    /// throws.
    /// </summary>
    [CLSCompliant(false), EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class MSLicenseManager : IDisposable
    {
        /// <summary>
        /// Matches the native startup-dialog evaluation callback signature and ignores all four
        /// arguments. It always opens the same fixed help URI, and any exception from starting the
        /// process is swallowed so the native dialog is never disturbed.
        /// </summary>
        [SecuritySafeCritical]
        private static void LaunchURL(uint result, IntPtr url, int bSameProcess, int bSilent)
        {
            try
            {
                string str = string.Format(CultureInfo.InvariantCulture, "ms-xhelp:///?method=f1&query={0}&product=vs&productversion=100&locale=en-us", new object[] { "MoreInfoActivation" });
                Process.Start(str);
            }
            catch
            {
            }
        }

        /// <summary>
        /// GetLicense runs before the read, so the expiration returned reflects a fresh checkout
        /// whenever the cached status was Failure or its stored version was outdated.
        /// </summary>
        public System.DateTime GetExpiration(LicenseManagerFeature feature)
        {
            this.ValidateLicenseManagerFeature(feature);
            this.Validate();
            this.GetLicense(feature);
            return this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].Expiration;
        }

        /// <summary>
        /// Has the same side effect as GetExpiration: it may check a license out and update the
        /// cached status before returning it.
        /// </summary>
        public Status GetStatus(LicenseManagerFeature feature)
        {
            this.ValidateLicenseManagerFeature(feature);
            this.Validate();
            this.GetLicense(feature);
            return this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].LicenseStatus;
        }

        /// <summary>
        /// Picks whose info to return in a fixed order: the activated license, then the requested
        /// feature, then Compile (runtime only), then Debug (only when debugAllowed). If none of
        /// these hold, it returns the requested feature's info, which then carries a Failure
        /// status.
        /// </summary>
        public LicenseManagerFeatureInfo GetFeatureInfo(LicenseManagerFeature feature, bool isDesignTime)
        {
            this.ValidateLicenseManagerFeature(feature);
            this.Validate();
            // Once a license is activated, its info is returned for every requested feature, even
            // when it is not the one asked for.
            if (this.licenseManagerFeatureInfoDictionary.IsActivated)
            {
                return this.licenseManagerFeatureInfoDictionary.FeatureInfo[this.licenseManagerFeatureInfoDictionary.ActivatedLicense];
            }
            if (this.HasFeature(feature))
            {
                return this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature];
            }
            // HasFeature can trigger a checkout, so this fallback check may itself change cached
            // state for Compile.
            if (!isDesignTime && this.HasFeature(LicenseManagerFeature.Compile))
            {
                return this.licenseManagerFeatureInfoDictionary.FeatureInfo[LicenseManagerFeature.Compile];
            }
            // Debug is considered only when the constructor was given debugAllowed = true.
            if (this.debugAllowed && this.HasFeature(LicenseManagerFeature.Debug))
            {
                return this.licenseManagerFeatureInfoDictionary.FeatureInfo[LicenseManagerFeature.Debug];
            }
            return this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature];
        }

        /// <summary>
        /// The public overload always lets an activated license stand in for the requested feature.
        /// </summary>
        public LicenseType GetLicenseType(LicenseManagerFeature feature)
        {
            this.Validate();
            return this.GetLicenseType(feature, true);
        }

        /// <summary>
        /// Derives the type only from cached status and expiration: Success with Expiration equal
        /// to DateTime.MinValue gives Release, and Success with any other expiration gives
        /// BetaRelease. Either demo status gives Eval, and anything else gives Invalid. SetLicense
        /// passes false so that it classifies the exact feature it is filling in.
        /// </summary>
        private LicenseType GetLicenseType(LicenseManagerFeature legacyFeature, bool allowActivatedFeature)
        {
            this.ValidateLicenseManagerFeature(legacyFeature);
            System.DateTime minValue = System.DateTime.MinValue;
            // Redirects the lookup to the activated license, so asking about Standard while
            // Enterprise is activated reports Enterprise's type.
            if (allowActivatedFeature && this.licenseManagerFeatureInfoDictionary.IsActivated)
            {
                legacyFeature = this.licenseManagerFeatureInfoDictionary.ActivatedLicense;
            }
            switch (this.licenseManagerFeatureInfoDictionary.FeatureInfo[legacyFeature].LicenseStatus)
            {
                case Status.Success:
                    // A non-MinValue expiration on a full license is read as time-limited, which
                    // is why SetLicense stores MinValue unchanged rather than converting it to
                    // local time.
                    if (this.licenseManagerFeatureInfoDictionary.FeatureInfo[legacyFeature].Expiration != minValue)
                    {
                        return LicenseType.BetaRelease;
                    }
                    return LicenseType.Release;

                case Status.DemoSuccess:
                case Status.FullDemoSuccess:
                    return LicenseType.Eval;
            }
            return LicenseType.Invalid;
        }

        /// <summary>
        /// Not a pure query: it goes through GetStatus and therefore GetLicense, so it may check
        /// out a license, call SetLicense and serialize.
        /// </summary>
        public bool HasFeature(LicenseManagerFeature feature)
        {
            this.ValidateLicenseManagerFeature(feature);
            this.Validate();
            // Demo statuses count as having the feature; only Failure returns false.
            return (this.GetStatus(feature) != Status.Failure);
        }

        /// <summary>
        /// True for both DemoSuccess and FullDemoSuccess, so every "full demo" branch in this class
        /// also covers plain demo results.
        /// </summary>
        private bool IsFullDemo(LicenseManagerFeature feature)
        {
            if (this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].LicenseStatus != Status.DemoSuccess)
            {
                return (this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].LicenseStatus == Status.FullDemoSuccess);
            }
            return true;
        }

        /// <summary>
        /// Only Success counts as licensed; demo statuses return false here while HasFeature
        /// returns true for them.
        /// </summary>
        private bool IsLicensed(LicenseManagerFeature feature)
        {
            return (this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].LicenseStatus == Status.Success);
        }

        /// <summary>
        /// Compares the stored version with the family version given to the constructor. For
        /// example, with family 2.1.0 and stored 0.0.0, which CheckinFeature and CheckinAll write,
        /// no component is equal or greater, so the result is true and the next GetLicense checks
        /// the license out again. A stored 3.0.0 returns false at the major test.
        /// </summary>
        private bool IsVersionOutdated(LicenseManagerFeature feature)
        {
            int majorVersion = this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MajorVersion;
            int minorVersion = this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MinorVersion;
            int maintVersion = this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MaintVersion;
            // An exact match with the family version is never outdated.
            if ((majorVersion == this.FamilyMajorVersion) && (minorVersion == this.FamilyMinorVersion) && (maintVersion == this.FamilyMaintVersion))
            {
                return false;
            }
            if (majorVersion > this.FamilyMajorVersion)
            {
                return false;
            }
            if (minorVersion > this.FamilyMinorVersion)
            {
                return false;
            }
            if (maintVersion > this.FamilyMaintVersion)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Failure is also what CheckinFeature, CheckinAll and CheckoutStartupFeature write, so
        /// this test is how GetLicense sees that a re-checkout is needed.
        /// </summary>
        private bool LicenseFailure(LicenseManagerFeature feature)
        {
            return (this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].LicenseStatus == Status.Failure);
        }

        /// <summary>
        /// Returns true when the native client reports the user as a blocked guest. Callers then
        /// skip licensing dialogs and fail the check. The result is cached in IsAllowedAccount:
        /// after one non-blocked answer, later calls return false without querying the native
        /// client again.
        /// </summary>
        [SecuritySafeCritical]
        private bool StartupDialogAccessRightCheck()
        {
            // A cached allowed account skips the native query; the flag persists through Serialize
            // and Deserialize for the rest of the day.
            if (this.licenseManagerFeatureInfoDictionary.IsAllowedAccount)
            {
                return false;
            }
            bool result = false;
            // First call asks only whether the account is blocked; the second variant below passes
            // true, which is the path that also reports it to the user.
            NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_IsBlockedGuest(0, ref result));
            if (result)
            {
                if (this.licenseManagerFeatureInfoDictionary.SuppressGuestAccountDialog)
                {
                    // After the first report, it repeats only when more than
                    // startupDialogFrequeuncyMinitues have passed. With the default 60, a call 45
                    // minutes later stays silent and a call 61 minutes later reports again.
                    if ((System.DateTime.Now - this.licenseManagerFeatureInfoDictionary.GuestAccountDialogLastDisplayTime).TotalMinutes > ((double) this.startupDialogFrequeuncyMinitues))
                    {
                        NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_IsBlockedGuest2(true, 0, ref result));
                        this.licenseManagerFeatureInfoDictionary.GuestAccountDialogLastDisplayTime = System.DateTime.Now;
                    }
                }
                else
                {
                    // First report for this cached state: it is shown immediately, and throttling
                    // switches on for later calls.
                    NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_IsBlockedGuest2(true, 0, ref result));
                    this.licenseManagerFeatureInfoDictionary.SuppressGuestAccountDialog = true;
                    this.licenseManagerFeatureInfoDictionary.GuestAccountDialogLastDisplayTime = System.DateTime.Now;
                }
                // Stays false so the next call queries the native client again rather than
                // short-circuiting.
                this.licenseManagerFeatureInfoDictionary.IsAllowedAccount = false;
                this.Serialize();
                return true;
            }
            this.licenseManagerFeatureInfoDictionary.IsAllowedAccount = true;
            this.Serialize();
            return false;
        }

        /// <summary>
        /// Asks the native client to activate the family under a key built from the highest license
        /// version string. On success or pending, the feature is checked in, which clears its
        /// cached status to Failure, and GetLicense then checks it out again so the cache picks up
        /// the new activation.
        /// </summary>
        [SecuritySafeCritical]
        public ActivateStatus ActivateFamily(LicenseManagerFeature feature)
        {
            this.ValidateLicenseManagerFeature(feature);
            this.Validate();
            uint clientHandle = this.clientHandle;
            // Built the same way as the activation key passed to the startup dialog in
            // ShowStartupDialog.
            string str = string.Format(CultureInfo.InvariantCulture, "MStudio_ADE_{0}", new object[] { LicenserHelper.GetHighestLicenseVersionString() });
            ActivateStatus stateVariable;
            NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_ActivateFamily(clientHandle, str, 0, out stateVariable));
            // Any other activation status leaves the cache untouched and is only returned to the
            // caller.
            if ((stateVariable == ActivateStatus.ActivateSuccess) || (stateVariable == ActivateStatus.ActivatePending))
            {
                this.CheckinFeature(feature);
                this.GetLicense(feature);
            }
            return stateVariable;
        }

        /// <summary>
        /// Shows a message box naming the feature, at most once per
        /// startUpDailogSuppressionMinitues after the first time. It only updates the in-memory
        /// flags; ShowStartupDialog serializes them afterwards. showExitButton has no effect here.
        /// </summary>
        private void DisplayInvalidAlert(LicenseManagerFeature feature, bool showExitButton)
        {
            this.ValidateLicenseManagerFeature(feature);
            // When suppression is already on, the box reappears only after more than the
            // suppression interval, which defaults to 60 minutes.
            if (this.licenseManagerFeatureInfoDictionary.SuppressUnlicensedDialog)
            {
                if ((System.DateTime.Now - this.licenseManagerFeatureInfoDictionary.UnlicensedDialogLastDisplayTime).TotalMinutes > ((double) this.startUpDailogSuppressionMinitues))
                {
                    MessageBox.Show("This functionality requires Measurement Studio " + feature.ToString() + " or higher.  If you have this license, please activate it using NI License Manager.", "Measurement Studio");
                    this.licenseManagerFeatureInfoDictionary.UnlicensedDialogLastDisplayTime = System.DateTime.Now;
                }
                return;
            }
            MessageBox.Show("This functionality requires Measurement Studio " + feature.ToString() + " or higher.  If you have this license, please activate it using NI License Manager.", "Measurement Studio");
            this.licenseManagerFeatureInfoDictionary.UnlicensedDialogLastDisplayTime = System.DateTime.Now;
            this.licenseManagerFeatureInfoDictionary.SuppressUnlicensedDialog = true;
        }

        /// <summary>
        /// Refreshes one feature's cached license. A native checkout and SetLicense happen when the
        /// feature failed and either nothing is activated or the activated license is at or after
        /// it in enum order, or whenever the stored version is outdated. Otherwise, a server-backed
        /// license with concurrency enabled renews its concurrent checkout.
        /// </summary>
        [SecuritySafeCritical]
        private void GetLicense(LicenseManagerFeature feature)
        {
            this.ValidateLicenseManagerFeature(feature);
            // The checkout writes its handle into resultHandle, the field SetLicense reads, so
            // SetLicense must follow before another call replaces it.
            if (((!this.licenseManagerFeatureInfoDictionary.IsActivated || (this.licenseManagerFeatureInfoDictionary.ActivatedLicense >= feature)) && this.LicenseFailure(feature)) || this.IsVersionOutdated(feature))
            {
                NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_Checkout(this.clientHandle, this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].FeatureName, this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion, true, true, 0, out this.resultHandle));
                this.SetLicense(feature);
                return;
            }
            // Both flags must hold: IsCheckoutFromServer comes from the last SetLicense, and
            // concurrentEnabled from the last CheckoutStartupFeature call, false until then.
            if (this.licenseManagerFeatureInfoDictionary.IsCheckoutFromServer && this.concurrentEnabled)
            {
                this.ConcurrentCheckout(feature, true);
            }
        }

        /// <summary>
        /// Reloads the cache from storage, then decides whether the feature is usable for an
        /// integration. If another license is activated the answer is false, and if this one is
        /// activated it is true. Otherwise DetermineActiveLicense may activate a later feature, and
        /// in that case a suppressed startup dialog makes the answer false. showExitButton and
        /// isDesignTime have no effect.
        /// </summary>
        public bool IntegrationLicenseCheck(LicenseManagerFeature feature, bool suppressStartupDialog, bool showExitButton, bool isDesignTime)
        {
            this.ValidateLicenseManagerFeature(feature);
            this.Validate();
            this.Deserialize();
            // Evaluated before the activation checks, so its checkout side effects happen even
            // when an early return follows.
            bool flag = this.HasFeature(feature);
            if (this.licenseManagerFeatureInfoDictionary.IsActivated && (this.licenseManagerFeatureInfoDictionary.ActivatedLicense != feature))
            {
                return false;
            }
            if (this.licenseManagerFeatureInfoDictionary.IsActivated && (this.licenseManagerFeatureInfoDictionary.ActivatedLicense == feature))
            {
                return true;
            }
            // May activate a different feature and check in the requested one, changing cached
            // state before the return.
            if (this.DetermineActiveLicense(feature))
            {
                if (suppressStartupDialog)
                {
                    return false;
                }
            }
            return flag;
        }

        /// <summary>
        /// Keeps concurrent licensing enabled by default.
        /// </summary>
        public bool CheckoutStartupFeature(LicenseManagerFeature startupFeature, bool suppressStartupDialog, bool showExitButton, bool isDesignTime)
        {
            return this.CheckoutStartupFeature(startupFeature, suppressStartupDialog, showExitButton, isDesignTime, true);
        }

        /// <summary>
        /// Main startup check. It reloads native and cached licenses and returns false for blocked
        /// guests unless dialogs are suppressed. It then tries the feature, then Compile for
        /// runtime, then Debug when debugAllowed, and finally shows the startup dialog at design
        /// time. Compile or Debug become the activated license when nothing else is. The return
        /// value is whether a non-Failure license was obtained.
        /// </summary>
        [SecuritySafeCritical]
        public bool CheckoutStartupFeature(LicenseManagerFeature startupFeature, bool suppressStartupDialog, bool showExitButton, bool isDesignTime, bool isConcurrentEnabled)
        {
            this.ValidateLicenseManagerFeature(startupFeature);
            this.Validate();
            // Reloads licenses before deserializing, so the following checkouts see any license
            // added since the last call.
            NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_ReloadLocalLicenses(this.clientHandle, 0));
            this.Deserialize();
            this.concurrentEnabled = isConcurrentEnabled;
            // The access check runs only when dialogs are allowed, so a suppressed caller never
            // gets the blocked-guest early return.
            if (!suppressStartupDialog && this.StartupDialogAccessRightCheck())
            {
                return false;
            }
            // Demoting a demo to Failure forces HasFeature below, through GetLicense, to check it
            // out again, so an expired or upgraded evaluation is noticed at every startup.
            if (this.IsFullDemo(startupFeature))
            {
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[startupFeature].LicenseStatus = Status.Failure;
            }
            // Call order matters: this is where the re-checkout happens, and IsLicensed and
            // IsFullDemo below read the refreshed status.
            if (this.HasFeature(startupFeature))
            {
                if (this.IsLicensed(startupFeature))
                {
                    return true;
                }
                // A demo passes silently once the evaluation dialog has been suppressed or the
                // caller asks for no dialogs.
                if (this.licenseManagerFeatureInfoDictionary.SuppressEvaluationDialog || suppressStartupDialog)
                {
                    return true;
                }
                // Design time with a demo shows the startup dialog. If the dialog leaves the
                // status other than FullDemoSuccess, the evaluation dialog is suppressed and
                // saved.
                if (this.IsFullDemo(startupFeature) && isDesignTime)
                {
                    this.ShowStartupDialog(startupFeature, showExitButton);
                    if (this.licenseManagerFeatureInfoDictionary.FeatureInfo[startupFeature].LicenseStatus != Status.FullDemoSuccess)
                    {
                        this.licenseManagerFeatureInfoDictionary.SuppressEvaluationDialog = true;
                        this.Serialize();
                    }
                }
                else if (this.IsFullDemo(startupFeature) && !isDesignTime)
                {
                    // At runtime a demo writes its expiration to the console instead of showing a
                    // dialog.
                    Console.WriteLine("This is an evaluation license.  The evaluation period expires on: " + this.licenseManagerFeatureInfoDictionary.FeatureInfo[startupFeature].Expiration.ToString());
                }
                return (this.licenseManagerFeatureInfoDictionary.FeatureInfo[startupFeature].LicenseStatus != Status.Failure);
            }
            // Compile only counts outside design time; it becomes the activated license, so
            // GetFeatureInfo later returns Compile's info.
            if (!isDesignTime && this.HasFeature(LicenseManagerFeature.Compile))
            {
                if (!this.licenseManagerFeatureInfoDictionary.IsActivated)
                {
                    this.licenseManagerFeatureInfoDictionary.ActivatedLicense = LicenseManagerFeature.Compile;
                    this.licenseManagerFeatureInfoDictionary.IsActivated = true;
                }
                return true;
            }
            if (this.debugAllowed && this.HasFeature(LicenseManagerFeature.Debug))
            {
                if (!this.licenseManagerFeatureInfoDictionary.IsActivated)
                {
                    this.licenseManagerFeatureInfoDictionary.ActivatedLicense = LicenseManagerFeature.Debug;
                    this.licenseManagerFeatureInfoDictionary.IsActivated = true;
                }
                return true;
            }
            // Last resort at design time: the dialog may let the user license or activate. The
            // result depends on the status the dialog's checkout left behind.
            if (isDesignTime && !suppressStartupDialog)
            {
                this.ShowStartupDialog(startupFeature, showExitButton);
                // The first time through, the appropriate suppression flag is set and saved so the
                // dialog is not repeated on the next startup.
                if (!this.licenseManagerFeatureInfoDictionary.SuppressUnlicensedDialog)
                {
                    if (this.IsFullDemo(startupFeature))
                    {
                        this.licenseManagerFeatureInfoDictionary.SuppressEvaluationDialog = true;
                    }
                    else
                    {
                        this.licenseManagerFeatureInfoDictionary.SuppressUnlicensedDialog = true;
                    }
                    this.Serialize();
                }
                return (this.licenseManagerFeatureInfoDictionary.FeatureInfo[startupFeature].LicenseStatus != Status.Failure);
            }
            return false;
        }

        /// <summary>
        /// Returns the cached flag without Validate or Deserialize, unlike IsLicenseFromVLM.
        /// </summary>
        public bool IsCheckoutFromServer()
        {
            return this.licenseManagerFeatureInfoDictionary.IsCheckoutFromServer;
        }

        /// <summary>
        /// Coordinates a server-backed license with the concurrent license manager object, created
        /// on first use. A new concurrent checkout happens only when this feature has none and no
        /// feature before it in enum order holds one; otherwise the last checkout time is just
        /// refreshed. shouldCheckIn is true from GetLicense and false from SetLicense.
        /// </summary>
        [SecuritySafeCritical]
        private void ConcurrentCheckout(LicenseManagerFeature feature, bool shouldCheckIn)
        {
            if (this.concurrentEnabled)
            {
                if (this.concurrentCLM == null)
                {
                    this.concurrentCLM = new CLManagerClass();
                }
                string featureName = this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].FeatureName;
                int numberOfCheckouts = this.concurrentCLM.GetNumberOfCheckouts(featureName, this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion);
                // A checkout already held by an earlier, higher feature keeps this one from taking
                // another seat.
                if ((numberOfCheckouts == 0) && !this.StalePreviousConcurrentCheckouts(feature))
                {
                    Status status = Status.Failure;
                    int num2 = 0;
                    // The local checkout is temporary: on success it releases concurrent seats
                    // held by later features, and the local license is checked in again after the
                    // concurrent checkout.
                    if (shouldCheckIn)
                    {
                        uint num3;
                        NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_Checkout(this.clientHandle, featureName, this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion, true, true, 0, out num3));
                        NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmResult_GetStatus(num3, 0, out status));
                        if (status == Status.Success)
                        {
                            this.ConcurrentCheckinVersion(feature);
                        }
                        // The concurrent manager returns an int that is cast to Status below; the
                        // checkin on the next line happens whatever that value is.
                        num2 = this.concurrentCLM.DoLicenseCheckout(featureName, this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion, true, true);
                        NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_Checkin(this.clientHandle, featureName, this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion, 0));
                    }
                    else
                    {
                        this.ConcurrentCheckinVersion(feature);
                        num2 = this.concurrentCLM.DoLicenseCheckout(featureName, this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion, true, true);
                    }
                    status = Status.Failure;
                    // Converts the int from the concurrent manager; the preceding Failure
                    // assignment is overwritten.
                    status = (Status) Enum.ToObject(typeof(Status), num2);
                    if ((status == Status.Success) && shouldCheckIn)
                    {
                        this.CheckinFeature(feature);
                    }
                }
                else
                {
                    // The existing checkout is kept alive instead of taking a new one.
                    this.concurrentCLM.UpdateLastCheckoutTime();
                }
            }
        }

        /// <summary>
        /// Returns the feature to the native client and resets its cached status to Failure and its
        /// version to 0.0.0. Because the zeroed version counts as outdated, the next GetLicense
        /// checks it out again. Activation is cleared if it was this feature, and the change is
        /// saved.
        /// </summary>
        [SecuritySafeCritical]
        public void CheckinFeature(LicenseManagerFeature feature)
        {
            this.ValidateLicenseManagerFeature(feature);
            this.Validate();
            // Unlike CheckinAll, this passes a fixed version rather than the family version.
            NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_Checkin(this.clientHandle, this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].FeatureName, 15, 0, 0, 0));
            this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].LicenseStatus = Status.Failure;
            this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MajorVersion = 0;
            this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MinorVersion = 0;
            this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MaintVersion = 0;
            // Other activated licenses stay activated; only this feature's own activation is
            // dropped.
            if (this.licenseManagerFeatureInfoDictionary.IsActivated && (this.licenseManagerFeatureInfoDictionary.ActivatedLicense == feature))
            {
                this.licenseManagerFeatureInfoDictionary.IsActivated = false;
            }
            this.Serialize();
        }

        /// <summary>
        /// Checks in every feature from Enterprise to Debug, resets each cache entry as
        /// CheckinFeature does, clears activation and saves. The reload at the start means that
        /// cached state from storage is what gets reset and written back.
        /// </summary>
        [SecuritySafeCritical]
        public void CheckinAll()
        {
            this.Validate();
            this.Deserialize();
            // Assumes the enum range walked here matches the keys FeatureInfo holds, the same
            // range ValidateLicenseManagerFeature accepts.
            for (LicenseManagerFeature feature = LicenseManagerFeature.Enterprise; feature <= LicenseManagerFeature.Debug; feature++)
            {
                NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_Checkin(this.clientHandle, this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].FeatureName, this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion, 0));
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].LicenseStatus = Status.Failure;
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MajorVersion = 0;
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MinorVersion = 0;
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MaintVersion = 0;
            }
            this.licenseManagerFeatureInfoDictionary.IsActivated = false;
            // Concurrent seats are released only for server-backed licenses.
            if (this.licenseManagerFeatureInfoDictionary.IsCheckoutFromServer)
            {
                Process[] processesByName = Process.GetProcessesByName("devenv");
                Process[] processArray2 = Process.GetProcessesByName("NationalInstruments.MStudioCLM");
                // Requires exactly one process with the first queried name and at least one with
                // the second before it releases all concurrent checkouts.
                if ((processesByName.Length == 1) && (processArray2.Length > 0))
                {
                    if (this.concurrentCLM == null)
                    {
                        this.concurrentCLM = new CLManagerClass();
                    }
                    this.concurrentCLM.DoAllLicenseCheckin(this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion);
                }
            }
            this.Serialize();
        }

        /// <summary>
        /// Same reset as CheckinAll, but it releases concurrent checkouts whenever the concurrent
        /// manager process is running, without looking at IsCheckoutFromServer or the other process
        /// count.
        /// </summary>
        [SecuritySafeCritical]
        public void CheckInVLMLicenses()
        {
            this.Validate();
            this.Deserialize();
            for (LicenseManagerFeature feature = LicenseManagerFeature.Enterprise; feature <= LicenseManagerFeature.Debug; feature++)
            {
                NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_Checkin(this.clientHandle, this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].FeatureName, this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion, 0));
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].LicenseStatus = Status.Failure;
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MajorVersion = 0;
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MinorVersion = 0;
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MaintVersion = 0;
            }
            this.licenseManagerFeatureInfoDictionary.IsActivated = false;
            // Only the concurrent manager process is looked up here.
            Process[] processesByName = Process.GetProcessesByName("NationalInstruments.MStudioCLM");
            if (processesByName.Length > 0)
            {
                if (this.concurrentCLM == null)
                {
                    this.concurrentCLM = new CLManagerClass();
                }
                this.concurrentCLM.DoAllLicenseCheckin(this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion);
            }
            this.Serialize();
        }

        /// <summary>
        /// Deserializes first, so it reports the saved flag from today's cache if one is present,
        /// rather than only the in-memory value.
        /// </summary>
        public bool IsLicenseFromVLM()
        {
            this.Validate();
            this.Deserialize();
            return this.licenseManagerFeatureInfoDictionary.IsCheckoutFromServer;
        }

        /// <summary>
        /// Standard dispose pattern: the isolated store is a managed object and is released only
        /// when disposing is true, while the three native handles are closed on both the explicit
        /// and the finalizer path. A handle value of 0 means none is held.
        /// </summary>
        [SecuritySafeCritical]
        public void Dispose(bool disposing)
        {
            if (!this.Disposed)
            {
                // Set before any cleanup, so a second call, or the finalizer after a failure part
                // way, does nothing.
                this.disposed = true;
                if (disposing && (this.isoStore != null))
                {
                    this.isoStore.Dispose();
                    this.isoStore.Close();
                    this.isoStore = null;
                }
                // Each Close receives the field by out, letting the native side write the handle
                // back.
                if (this.resultHandle != 0)
                {
                    NiLmClientDLL.CNiLmResult_Close(out this.resultHandle, 0);
                }
                if (this.resultsHandle != 0)
                {
                    NiLmClientDLL.CNiLmResults_Close(out this.resultsHandle, 0);
                }
                if (this.clientHandle != 0)
                {
                    NiLmClientDLL.CNiLmClient_Close(out this.clientHandle, 0);
                }
            }
        }

        /// <summary>
        /// Decides whether a feature later in enum order should become the activated license. A
        /// licensed Enterprise activates itself. A demo, or an unactivated Enterprise, searches
        /// later features for an existing or newly checked-out full license; a hit activates that
        /// feature and checks in the requested one. Every other path clears IsActivated and returns
        /// false.
        /// </summary>
        [SecuritySafeCritical]
        private bool DetermineActiveLicense(LicenseManagerFeature legacyFeature)
        {
            if ((legacyFeature == LicenseManagerFeature.Enterprise) && this.IsLicensed(legacyFeature))
            {
                this.licenseManagerFeatureInfoDictionary.ActivatedLicense = legacyFeature;
                this.licenseManagerFeatureInfoDictionary.IsActivated = true;
                return true;
            }
            // A licensed non-Enterprise feature goes straight to the final branch and clears any
            // existing activation.
            if (this.IsFullDemo(legacyFeature) || ((legacyFeature == LicenseManagerFeature.Enterprise) && !this.licenseManagerFeatureInfoDictionary.IsActivated))
            {
                // Scans in enum order, so the first feature after legacyFeature with a full
                // license wins; features holding only a demo are neither chosen nor checked out.
                for (LicenseManagerFeature feature2 = legacyFeature + 1; feature2 <= LicenseManagerFeature.Debug; feature2++)
                {
                    if (this.IsLicensed(feature2))
                    {
                        this.licenseManagerFeatureInfoDictionary.ActivatedLicense = feature2;
                        this.licenseManagerFeatureInfoDictionary.IsActivated = true;
                        this.CheckinFeature(legacyFeature);
                        return true;
                    }
                    // Only features cached as Failure are checked out here. A failed checkout
                    // leaves the handle unused and the loop continues.
                    if (this.LicenseFailure(feature2))
                    {
                        Status status2 = Status.Failure;
                        uint num2;
                        NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_Checkout(this.clientHandle, this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature2].FeatureName, this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion, true, true, 0, out num2));
                        NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmResult_GetStatus(num2, 0, out status2));
                        if (status2 == Status.Success)
                        {
                            this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature2].LicenseStatus = status2;
                            this.resultHandle = num2;
                            this.licenseManagerFeatureInfoDictionary.ActivatedLicense = feature2;
                            this.licenseManagerFeatureInfoDictionary.IsActivated = true;
                            // Lower features get the new license's status and version copied
                            // before the original feature is checked in.
                            this.DeactivateTimeLimitedProducts(feature2);
                            this.CheckinFeature(legacyFeature);
                            return true;
                        }
                    }
                }
            }
            // Reached when no later license was found, so any earlier activation is dropped as
            // well.
            this.licenseManagerFeatureInfoDictionary.IsActivated = false;
            return false;
        }

        /// <summary>
        /// Assigns each feature its native feature name, padded with NUL characters to 100
        /// characters, so every name passed to the native calls has the same fixed length.
        /// </summary>
        private void InitFeatureName()
        {
            this.licenseManagerFeatureInfoDictionary.FeatureInfo[LicenseManagerFeature.Enterprise].FeatureName = "MStudio_Ent".PadRight(100, '\0');
            this.licenseManagerFeatureInfoDictionary.FeatureInfo[LicenseManagerFeature.Professional].FeatureName = "MStudio_Pro".PadRight(100, '\0');
            this.licenseManagerFeatureInfoDictionary.FeatureInfo[LicenseManagerFeature.Standard].FeatureName = "MStudio_Std".PadRight(100, '\0');
            this.licenseManagerFeatureInfoDictionary.FeatureInfo[LicenseManagerFeature.Compile].FeatureName = "MStudio_Cmpl".PadRight(100, '\0');
            this.licenseManagerFeatureInfoDictionary.FeatureInfo[LicenseManagerFeature.Debug].FeatureName = "MStudio_DBG".PadRight(100, '\0');
        }

        /// <summary>
        /// Appends the platform directory separator when it is missing, so "abc" becomes "abc\" on
        /// Windows. Null or empty input comes back unchanged, with no separator added.
        /// </summary>
        private static string AddTrailingSeparatorIfNotPresent(string s)
        {
            string str = System.IO.Path.DirectorySeparatorChar.ToString();
            if (((s != null) && (s.Length != 0)) && !s.EndsWith(str))
            {
                s = s + str;
            }
            return s;
        }

        /// <summary>
        /// Cleans up the cache folder by deleting every date directory under rootDir that is not
        /// today's dateString, together with its "__ms*.tmp" files. This keeps only today's cache.
        /// Any storage error stops the cleanup silently.
        /// </summary>
        public void DeleteSerializedFiles()
        {
            if (this.isoStore != null)
            {
                try
                {
                    string[] dirNames = this.isoStore.GetDirectoryNames(this.rootDir + "*");
                    foreach (string str2 in dirNames)
                    {
                        // Directory names are compared with the date string alone, which is how
                        // the constructor names today's folder under rootDir.
                        if (str2 != this.dateString)
                        {
                            string[] fileNames = this.isoStore.GetFileNames(this.rootDir + AddTrailingSeparatorIfNotPresent(str2) + "__ms*.tmp");
                            foreach (string str3 in fileNames)
                            {
                                this.isoStore.DeleteFile(this.rootDir + AddTrailingSeparatorIfNotPresent(str2) + str3);
                            }
                            this.isoStore.DeleteDirectory(this.rootDir + str2);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Saves the whole dictionary to today's file with BinaryFormatter through an encrypting
        /// CryptoStream, replacing any earlier file. Old date folders are removed first. If the
        /// directory or write fails, the error is logged and the in-memory state is kept. With no
        /// isolated store nothing is written.
        /// </summary>
        private void Serialize()
        {
            if (this.isoStore != null)
            {
                // Cleanup comes before CreateDirectory, so older folders are removed even when
                // writing today's file fails.
                this.DeleteSerializedFiles();
                try
                {
                    this.isoStore.CreateDirectory(this.path);
                }
                catch (Exception exception)
                {
                    MyLogEvent(exception, "Failed to create IsolatedStorage directory. Check your .NET security settings.");
                    return;
                }
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // Deserialize must use the same CryptoFactory.Default algorithm and key, or
                    // reading the file fails and is logged.
                    SymmetricAlgorithm myAlgorithm = CryptoFactory.Default;
                    using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(this.path + this.filename, FileMode.Create, FileAccess.Write, this.isoStore))
                    {
                        using (CryptoStream stream2 = new CryptoStream(stream, myAlgorithm.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            formatter.Serialize(stream2, this.licenseManagerFeatureInfoDictionary);
                        }
                    }
                }
                catch (Exception exception2)
                {
                    MyLogEvent(exception2, "License serialization failed. Check your .NET security settings.");
                }
            }
        }

        /// <summary>
        /// Replaces the in-memory dictionary with today's saved copy only when one exists, was
        /// created today and names this machine. Otherwise the current state is kept. A missing
        /// directory is logged only as information, and other failures as errors.
        /// </summary>
        private void Deserialize()
        {
            if (this.isoStore != null)
            {
                try
                {
                    if (this.isoStore.GetFileNames(this.path + this.filename).Length > 0)
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        SymmetricAlgorithm myAlgorithm = CryptoFactory.Default;
                        using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(this.path + this.filename, FileMode.Open, FileAccess.Read, this.isoStore))
                        {
                            using (CryptoStream stream2 = new CryptoStream(stream, myAlgorithm.CreateDecryptor(), CryptoStreamMode.Read))
                            {
                                LicenseManagerFeatureInfoDictionary dictionary = formatter.Deserialize(stream2) as LicenseManagerFeatureInfoDictionary;
                                // This date and machine check makes a cache from another day or
                                // computer be ignored rather than trusted.
                                if ((dictionary != null) && ((dictionary.CreateDate == System.DateTime.Today) && (dictionary.MachineName == this.machineName)))
                                {
                                    this.licenseManagerFeatureInfoDictionary = dictionary;
                                }
                            }
                        }
                    }
                }
                catch (DirectoryNotFoundException exception)
                {
                    // A missing directory is the normal first-run case for the day, hence the
                    // Information level.
                    MyLogEvent(exception, "License deserialization failed because the serialization directory does not exist.", EventLogEntryType.Information);
                }
                catch (Exception exception2)
                {
                    MyLogEvent(exception2, "License deserialization failed. Check your .NET security settings.");
                }
            }
        }

        /// <summary>
        /// Shows the native batch startup dialog for one feature, unless the account is a blocked
        /// guest. When the feature is licensed or nothing is activated, the dialog runs, throttled
        /// like the invalid alert, and its result is read back through BatchCheckout. Otherwise a
        /// plain invalid-license message is shown. The state is saved in both cases.
        /// </summary>
        [SecuritySafeCritical]
        public void ShowStartupDialog(LicenseManagerFeature feature, bool showExitButton)
        {
            this.ValidateLicenseManagerFeature(feature);
            this.Validate();
            this.Deserialize();
            // StartupDialogAccessRightCheck serializes its own result, so it must run after
            // Deserialize to avoid overwriting today's cache with default values.
            if (!this.StartupDialogAccessRightCheck())
            {
                // Single-element arrays describe one feature at the family version. The same
                // version arrays are passed for every version slot of the native call.
                string[] featureNames = new string[] { this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].FeatureName };
                int[] familyVersion = new int[] { this.FamilyMajorVersion };
                int[] familyRevision = new int[] { this.FamilyMinorVersion };
                int[] familyPatch = new int[] { this.FamilyMaintVersion };
                ActivationType[] activationTypes = new ActivationType[] { ActivationType.Family };
                string[] activationKeys = new string[] { string.Format(CultureInfo.InvariantCulture, "MStudio_ADE_{0}", new object[] { LicenserHelper.GetHighestLicenseVersionString() }) };
                // The count of features in the arrays; BatchCheckout reads exactly this many
                // results.
                int result = 1;
                // When another license is activated and this one is not fully licensed, the user
                // sees the invalid alert instead of the dialog.
                if (!this.licenseManagerFeatureInfoDictionary.IsActivated || this.IsLicensed(feature))
                {
                    NiLmClientDLL dialogClient;
                    if (this.licenseManagerFeatureInfoDictionary.SuppressUnlicensedDialog)
                    {
                        // With the default 60-minute interval, the dialog reappears only if more
                        // than an hour has passed since it was last shown.
                        if ((System.DateTime.Now - this.licenseManagerFeatureInfoDictionary.UnlicensedDialogLastDisplayTime).TotalMinutes > ((double) this.startUpDailogSuppressionMinitues))
                        {
                            NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_BatchStartupDialog(this.clientHandle, out dialogClient, featureNames, familyVersion, familyRevision, familyPatch, activationTypes, activationKeys, familyVersion, familyRevision, familyPatch, familyVersion, familyRevision, familyPatch, result, "Measurement Studio", "", this.dlgCallBack, showExitButton, false, 0, out this.resultsHandle));
                            this.BatchCheckout(feature, result, featureNames);
                            this.licenseManagerFeatureInfoDictionary.UnlicensedDialogLastDisplayTime = System.DateTime.Now;
                        }
                    }
                    else
                    {
                        NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_BatchStartupDialog(this.clientHandle, out dialogClient, featureNames, familyVersion, familyRevision, familyPatch, activationTypes, activationKeys, familyVersion, familyRevision, familyPatch, familyVersion, familyRevision, familyPatch, result, "Measurement Studio", "", this.dlgCallBack, showExitButton, false, 0, out this.resultsHandle));
                        this.BatchCheckout(feature, result, featureNames);
                        this.licenseManagerFeatureInfoDictionary.UnlicensedDialogLastDisplayTime = System.DateTime.Now;
                    }
                }
                else
                {
                    // DisplayInvalidAlert sets its flags in memory only; the Serialize below saves
                    // them.
                    this.DisplayInvalidAlert(feature, showExitButton);
                }
                this.Serialize();
            }
        }

        /// <summary>
        /// Returns true when any feature before nextFeature in enum order, down to Enterprise,
        /// holds a concurrent checkout. For Enterprise the loop runs zero times and the result is
        /// false.
        /// </summary>
        private bool StalePreviousConcurrentCheckouts(LicenseManagerFeature nextFeature)
        {
            for (LicenseManagerFeature feature = nextFeature - 1; feature >= LicenseManagerFeature.Enterprise; feature--)
            {
                int numberOfCheckouts = this.concurrentCLM.GetNumberOfCheckouts(this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].FeatureName, this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion);
                if (numberOfCheckouts > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads each batch result by feature name into resultHandle and applies it with
        /// SetLicense. featureNames must hold at least numLicenses entries, and every result is
        /// recorded against the same feature.
        /// </summary>
        [SecuritySafeCritical]
        private void BatchCheckout(LicenseManagerFeature feature, int numLicenses, string[] featureNames)
        {
            for (int i = 0; i < numLicenses; i++)
            {
                NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmResults_GetResult(this.resultsHandle, featureNames[i], 0, out this.resultHandle));
                this.SetLicense(feature);
            }
        }

        /// <summary>
        /// Copies the result in resultHandle into the cache. A demo when something is already
        /// activated is checked in and the method stops. Otherwise a later full license may be
        /// activated and then filled in instead, and expiration, package, type and version are
        /// recorded. Server-backed results start a concurrent checkout, and a full license copies
        /// its status onto the lower features. Only non-Success states are saved from here.
        /// </summary>
        [SecuritySafeCritical]
        private void SetLicense(LicenseManagerFeature feature)
        {
            this.ValidateLicenseManagerFeature(feature);
            System.UIntPtr features = System.UIntPtr.Zero;
            StringBuilder buffer = new StringBuilder(250);
            Status status = Status.Failure;
            NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmResult_GetStatus(this.resultHandle, 0, out status));
            this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].LicenseStatus = status;
            // A demo never replaces an existing activation; it is returned at once.
            if (this.IsFullDemo(feature) && this.licenseManagerFeatureInfoDictionary.IsActivated)
            {
                this.CheckinFeature(feature);
            }
            else
            {
                // After a successful DetermineActiveLicense, the rest of this method writes to the
                // newly activated feature, not the one passed in, while still reading
                // resultHandle, which may now hold that feature's checkout.
                if (this.IsFullDemo(feature) || ((feature == LicenseManagerFeature.Enterprise) && !this.licenseManagerFeatureInfoDictionary.IsActivated))
                {
                    if (this.DetermineActiveLicense(feature))
                    {
                        feature = this.licenseManagerFeatureInfoDictionary.ActivatedLicense;
                    }
                }
                // The native call returns UTC; MinValue means no expiry and is stored unchanged so
                // GetLicenseType still reads it as a full Release.
                System.DateTime minValue = new System.DateTime();
                NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmResult_TimeWhenSuccessExpires(this.resultHandle, 0, out minValue));
                if (minValue.Equals(System.DateTime.MinValue))
                {
                    this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].Expiration = minValue;
                }
                else
                {
                    this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].Expiration = minValue.ToLocalTime();
                }
                // The package name is read into a buffer of 250 characters, and its capacity is
                // passed as the size.
                NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmResult_GetPackage(this.resultHandle, buffer, (System.UIntPtr) ((ulong) buffer.Capacity), 0, ref features));
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].Package = buffer.ToString();
                // false keeps the type calculation on this feature even if another license is
                // activated.
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].LicenseType = this.GetLicenseType(feature, false);
                if (this.IsLicensed(feature) || this.IsFullDemo(feature))
                {
                    // Raises the stored version to the family version, so IsVersionOutdated no
                    // longer forces a re-checkout for this license.
                    if (this.IsVersionOutdated(feature))
                    {
                        this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MajorVersion = this.FamilyMajorVersion;
                        this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MinorVersion = this.FamilyMinorVersion;
                        this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MaintVersion = this.FamilyMaintVersion;
                    }
                    bool flag = false;
                    // Records whether the license came from a server, which drives the concurrent
                    // branches in GetLicense, CheckinAll and IsLicenseFromVLM.
                    NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmResult_IsCheckoutFromServer(this.resultHandle, 0, ref flag));
                    this.licenseManagerFeatureInfoDictionary.IsCheckoutFromServer = flag;
                    if (flag && this.concurrentEnabled)
                    {
                        this.ConcurrentCheckout(feature, false);
                    }
                }
                // A full license makes the lower time-limited products follow it.
                if (this.IsLicensed(feature))
                {
                    this.DeactivateTimeLimitedProducts(feature);
                }
                // Success states are not saved here; a later call that serializes writes them out.
                if (this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].LicenseStatus != Status.Success)
                {
                    this.Serialize();
                }
            }
        }

        /// <summary>
        /// For each feature after this one up to Standard, checks it in natively and copies this
        /// feature's status, expiration and type onto it. Compile and Debug are left alone. The
        /// version is copied only when the target's stored version is outdated.
        /// </summary>
        [SecuritySafeCritical]
        private void DeactivateTimeLimitedProducts(LicenseManagerFeature feature)
        {
            for (LicenseManagerFeature feature2 = feature + 1; feature2 <= LicenseManagerFeature.Standard; feature2++)
            {
                string featureName = this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature2].FeatureName;
                NILMErrorChecker.CheckStatusAndThrow(NiLmClientDLL.CNiLmClient_Checkin(this.clientHandle, featureName, this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion, 0));
                // Copying the status, rather than setting Failure, makes the lower features read
                // as licensed through the higher one.
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature2].LicenseStatus = this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].LicenseStatus;
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature2].Expiration = this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].Expiration;
                this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature2].LicenseType = this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].LicenseType;
                // An up-to-date stored version is left as it is.
                if (this.IsVersionOutdated(feature2))
                {
                    this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature2].MajorVersion = this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MajorVersion;
                    this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature2].MinorVersion = this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MinorVersion;
                    this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature2].MaintVersion = this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature].MaintVersion;
                }
            }
        }

        /// <summary>
        /// Releases every concurrent checkout held by features after this one in enum order,
        /// repeating the checkin once per counted checkout. concurrentCLM must already exist, which
        /// ConcurrentCheckout ensures.
        /// </summary>
        private void ConcurrentCheckinVersion(LicenseManagerFeature feature)
        {
            for (LicenseManagerFeature feature2 = feature + 1; feature2 <= LicenseManagerFeature.Debug; feature2++)
            {
                string featureName = this.licenseManagerFeatureInfoDictionary.FeatureInfo[feature2].FeatureName;
                int numberOfCheckouts = this.concurrentCLM.GetNumberOfCheckouts(featureName, this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion);
                for (int i = 0; i < numberOfCheckouts; i++)
                {
                    this.concurrentCLM.DoLicenseCheckin(featureName, this.FamilyMajorVersion, this.FamilyMinorVersion, this.FamilyMaintVersion);
                }
            }
        }

        /// <summary>
        /// Guard used by the public entry points; it throws once Dispose has run.
        /// </summary>
        private void Validate()
        {
            if (this.Disposed)
            {
                throw ExceptionBuilderBase.ObjectDisposed(this);
            }
        }

        /// <summary>
        /// Rejects values outside Enterprise..Debug, the range that every FeatureInfo lookup and
        /// enum loop in this class relies on.
        /// </summary>
        public void ValidateLicenseManagerFeature(LicenseManagerFeature feature)
        {
            if ((feature < LicenseManagerFeature.Enterprise) || (feature > LicenseManagerFeature.Debug))
            {
                throw ExceptionBuilder.InvalidLicenseFeature();
            }
        }

        /// <summary>
        /// Writes an entry to the Application event log, creating the source first if needed. Any
        /// failure, such as lacking rights to create the source, is swallowed, so logging never
        /// affects licensing results.
        /// </summary>
        private static void MyLogEvent(Exception exception, string info, EventLogEntryType entryType)
        {
            string source = "Measurement Studio";
            string logName = "Application";
            string str3 = exception.GetType().Name;
            string message = exception.Message;
            try
            {
                // Creating an event source usually needs administrative rights, so this step is
                // the one most likely to fail into the empty catch.
                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, logName);
                }
                using (EventLog log = new EventLog())
                {
                    log.Source = source;
                    log.WriteEntry(EventMessage(exception, info, entryType), entryType);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Formats the message, exception type and information into a three-line text. For Error
        /// entries, a fixed contact sentence is appended to info. For Information entries it is
        /// used only when info is null. A null exception gives empty message and type fields.
        /// </summary>
        private static string EventMessage(Exception exception, string info, EventLogEntryType entryType)
        {
            string str = (exception == null) ? string.Empty : exception.GetType().Name;
            string str2 = (exception == null) ? string.Empty : exception.Message;
            string str3 = "Contact Contoso Labs for more information.";
            // For example, an Error with info "X" yields "Information: X " followed by the contact
            // sentence, while an Information entry with the same info stays just "X".
            if (entryType == EventLogEntryType.Information)
            {
                info = (info == null) ? str3 : info;
            }
            else
            {
                info = (info == null) ? str3 : (info + " " + str3);
            }
            return string.Format(CultureInfo.InvariantCulture, "Error Message: {0} \nException: {1} \nInformation: {2}", new object[] { str2, str, info });
        }

        /// <summary>
        /// Defaults to the Error level, so every caller except the missing-directory case logs an
        /// error.
        /// </summary>
        private static void MyLogEvent(Exception exception, string info)
        {
            MyLogEvent(exception, info, EventLogEntryType.Error);
        }

        private const string LicenseOverrideKey = "MStudio_ADE_{0}";

        /// <summary>
        /// Runs once, before the first instance or static member is used, as the language
        /// guarantees for static constructors.
        /// </summary>
        [SecurityCritical]
        static MSLicenseManager()
        {
            SlcpHelper.SendSlcpData();
        }

        /// <summary>
        /// Stores the family version and debug policy, opens the user's isolated store, and builds
        /// today's cache path and file name. It then creates the native client and result handles
        /// and fills in the feature names. A failing isolated store is only logged, leaving
        /// serialization off. A failing native create throws NILMClientNotCreated.
        /// </summary>
        [SecuritySafeCritical]
        public MSLicenseManager(int majorVersion, int minorVersion, int maintVersion, bool debugAllowed)
        {
            // Both dialog throttles default to 60 minutes.
            this.startUpDailogSuppressionMinitues = 60;
            this.startupDialogFrequeuncyMinitues = 60;
            this.rootDir = "LicenseCache" + Path.DirectorySeparatorChar.ToString();
            this.dlgCallBack = new NiLmClientDLL.StartupDialogEvaluationInformationCallbackFn(MSLicenseManager.LaunchURL);
            this.FamilyMajorVersion = majorVersion;
            this.FamilyMinorVersion = minorVersion;
            this.FamilyMaintVersion = maintVersion;
            this.debugAllowed = debugAllowed;
            try
            {
                this.isoStore = IsolatedStorageFile.GetUserStoreForAssembly();
            }
            catch (Exception exception)
            {
                MyLogEvent(exception, "Failed to create licensing IsolatedStorage. Check your .NET security settings.");
            }
            // The date string names both today's folder and the file, which lets
            // DeleteSerializedFiles and Deserialize recognize caches from other days.
            this.dateString = System.DateTime.Today.ToString("MMddyyyy", CultureInfo.InvariantCulture);
            this.path = AddTrailingSeparatorIfNotPresent(this.rootDir + this.dateString);
            this.filename = "__ms" + this.dateString + ".tmp";
            // Stored so Deserialize can reject a cache file written on another computer.
            this.machineName = System.Windows.Forms.SystemInformation.ComputerName;
            int clientStatus = 0;
            int resultStatus = 0;
            try
            {
                this.licenseManagerFeatureInfoDictionary = new LicenseManagerFeatureInfoDictionary();
                // The status is kept in a local so the finally block knows whether to close the
                // handle after a failure.
                clientStatus = NiLmClientDLL.CNiLmClient_Create(true, true, true, false, 0, out this.clientHandle);
                NILMErrorChecker.CheckStatusAndThrow(clientStatus);
                resultStatus = NiLmClientDLL.CNiLmResult_Create(0, out this.resultHandle);
                NILMErrorChecker.CheckStatusAndThrow(resultStatus);
                this.InitFeatureName();
            }
            catch
            {
                throw ExceptionBuilder.NILMClientNotCreated();
            }
            finally
            {
                // Any non-zero status from either create closes that handle. On success both
                // statuses stay 0 and the handles remain open until Dispose.
                if (resultStatus != 0)
                {
                    NiLmClientDLL.CNiLmResult_Close(out this.resultHandle, 0);
                }
                if (clientStatus != 0)
                {
                    NiLmClientDLL.CNiLmClient_Close(out this.clientHandle, 0);
                }
            }
        }

        /// <summary>
        /// The finalizer passes false, so the isolated store is skipped and only the native handles
        /// are closed.
        /// </summary>
        ~MSLicenseManager()
        {
            this.Dispose(false);
        }

        public bool Disposed
        {
            get
            {
                return this.disposed;
            }
        }

        /// <summary>
        /// Suppressing finalization avoids a second, redundant cleanup pass.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Native handles. resultHandle is overwritten by each checkout or batch read and always
        /// holds whatever SetLicense will process next.
        /// </summary>
        private uint clientHandle;
        private uint resultHandle;
        private uint resultsHandle;
        /// <summary>
        /// Family version from the constructor, used for checkouts, checkins and the outdated test.
        /// </summary>
        private int FamilyMajorVersion;
        private int FamilyMinorVersion;
        private int FamilyMaintVersion;
        private bool debugAllowed;
        private bool disposed;
        /// <summary>
        /// Set only by CheckoutStartupFeature; until then, GetLicense and SetLicense never use the
        /// concurrent manager.
        /// </summary>
        private bool concurrentEnabled;
        /// <summary>
        /// Minutes between repeats of the unlicensed dialog and alert, and of the guest-account
        /// report, respectively.
        /// </summary>
        private int startUpDailogSuppressionMinitues;
        private int startupDialogFrequeuncyMinitues;
        /// <summary>
        /// Relative paths inside the isolated store: path is rootDir plus today's date with a
        /// trailing separator, and filename is "__ms" plus that date plus ".tmp".
        /// </summary>
        private string rootDir;
        private string filename;
        private string path;
        private string dateString;
        private string machineName;
        /// <summary>
        /// Null when the isolated store could not be opened, which turns Serialize, Deserialize and
        /// DeleteSerializedFiles into no-ops.
        /// </summary>
        private IsolatedStorageFile isoStore;
        /// <summary>
        /// Created on first concurrent use by ConcurrentCheckout, CheckinAll or CheckInVLMLicenses.
        /// </summary>
        private NationalInstruments.Internal.CLManager concurrentCLM;
        /// <summary>
        /// All per-feature state plus activation and dialog flags; it is the single object
        /// serialized and replaced as a whole by Deserialize.
        /// </summary>
        private LicenseManagerFeatureInfoDictionary licenseManagerFeatureInfoDictionary;
        /// <summary>
        /// Kept in a field, not created per call, so the delegate handed to the native dialog stays
        /// referenced for the object's lifetime.
        /// </summary>
        [SecurityCritical]
        private NiLmClientDLL.StartupDialogEvaluationInformationCallbackFn dlgCallBack;
    }
}
