using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Microsoft.Win32;

namespace NationalInstruments.Restricted
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public abstract class LicenseBase : System.ComponentModel.License, IDisposable
    {
        private class StackFrameInfo
        {
            private Assembly _assembly;
            private MethodBase _method;
            private StackFrame _stackFrame;

            public StackFrameInfo(StackFrame stackFrame) => _stackFrame = stackFrame;

            public Assembly Assembly
            {
                get
                {
                    if (_assembly is null)
                        _assembly = Method.Module.Assembly;
                    return _assembly;
                }
            }

            public Type DeclaringType => Method.DeclaringType;

            public MethodBase Method
            {
                get
                {
                    if (_method is null)
                        _method = _stackFrame.GetMethod();
                    return _method;
                }
            }
        }

        private class DesignerDetector
        {
            static string[] _knownDesigners = new string[]
            {
                "System.ComponentModel.Design.DesignerHost",
                "System.Web.UI.Design.ControlParser",
                "System.Web.UI.Design.ControlDesigner",
                "MS.Internal.Host.Designer", // WPF fw
                "Microsoft.Windows.Design.Interaction.DesignerView",  // WPF fw
                "Microsoft.Expression.DesignSurface.Tools.EventRouter", // blend x64?
                "Microsoft.Expression.DesignModel.InstanceBuilders.ViewNodeManager" // blend x64?
            };

            public static bool IsDesignerType(Type type)
            {
                var typeName = type.FullName;
                return Array.IndexOf(_knownDesigners, typeName) >= 0;
            }
        }

        private sealed class LicenseResourceBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(object[]).FullName)
                    return typeof(object[]);
                if (typeName == typeof(string).FullName)
                    return typeof(string);
                if (typeName == typeof(Hashtable).FullName)
                    return typeof(Hashtable);
                throw new SerializationException("Unexpected type in license resource: " + typeName);
            }
        }

        const string licensesubkey = @"Software\National Instruments\Measurement Studio\Licenses";

        private const string decryptionSeperator = "******";

        static NationalInstruments.Internal.LicenseStore runtimeFileLicenseCache = new NationalInstruments.Internal.LicenseStore();
        static NationalInstruments.Internal.LicenseStore runtimeLMLicenseCache = new NationalInstruments.Internal.LicenseStore();
        static readonly Regex RegexSplit = new Regex(",");

        #region Data

        private string _fileName;

        private string _featureName;
        private bool _disposed;
        private LicenseManagerFeature _licenseType;
        private MSLicenseManager _licenseManager;
        private int _major;
        private int _minor;
        private int _maint;
        private bool _licenseManagerRequired;
        private bool _debugAllowed;
        private bool _inDesigner;
        private string _licenseString;
        private Version _version;

        #endregion

        /// <summary>
        /// Static constructor for License.
        /// </summary>
        static LicenseBase()
        {
            NationalInstruments.Internal.SlcpHelper.SendSlcpData();
        }

        /// <summary>
        /// Constructor to be used for File based licenses.
        /// </summary>
        /// <param name="fileName">File name containing licensing info.</param>
        protected LicenseBase(string fileName, string fullVersion)
        {
            _fileName = fileName;
            var versionList = System.Text.RegularExpressions.Regex.Split(fullVersion, @"\.");
            _version = new Version(versionList[0] + "." + versionList[1]);
        }

        /// <summary>
        /// Construct for LM type of licenses.
        /// </summary>
        /// <param name="featureName">The name of the component to create a LM request for.</param>
        /// <param name="major">The version of the component.</param>
        /// <param name="minor">The minor version of the component.</param>
        /// <param name="maint"></param>
        /// <param name="debugAllowed">If debugging is allowed.</param>
        protected LicenseBase(string featureName, int majorVersion, int minorVersion, int maintVersion, bool debugAllowed)
        {
            _debugAllowed = debugAllowed;

            if (Regex.IsMatch(featureName, LicenseManagerFeature.Enterprise.ToString()))
            {
                _licenseType = LicenseManagerFeature.Enterprise;
                _featureName = LicenseManagerFeature.Enterprise.ToString();
            }
            else if (Regex.IsMatch(featureName, LicenseManagerFeature.Professional.ToString()))
            {
                _licenseType = LicenseManagerFeature.Professional;
                _featureName = LicenseManagerFeature.Professional.ToString();
            }
            else if (Regex.IsMatch(featureName, LicenseManagerFeature.Standard.ToString()))
            {
                _licenseType = LicenseManagerFeature.Standard;
                _featureName = LicenseManagerFeature.Standard.ToString();
            }
            else
            {
                throw NationalInstruments.Internal.ExceptionBuilder.InvalidLicenseFeature();
            }

            _licenseManagerRequired = true;

            _major = majorVersion;
            _minor = minorVersion;
            _maint = maintVersion;
            _version = new Version(majorVersion, minorVersion);
        }

        internal abstract bool CheckForCorrectFileLicense(NationalInstruments.Internal.FileLicense fileLicense);

        internal abstract bool CheckForCorrectLMLicense(NationalInstruments.Internal.LMLicense lmLicense);

        protected abstract void ComponentRunTimeCheck(Type type, object instance, string licenseString);

        public abstract string LicenseType { get; }

        #region Dispose

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public bool Disposed => _disposed;

        protected virtual void Dispose(bool disposing)
        {
            if (Disposed)
                return;

            _disposed = true;
            if (disposing)
            {
                if (_licenseManager != null)
                {
                    _licenseManager.Dispose();
                    _licenseManager = null;
                }
            }
        }
        #endregion

        public override string LicenseKey => string.Empty;

        protected Version MajorMinorAssemblyVersion => _version;

        protected string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        protected string FeatureName
        {
            get { return _featureName; }
            set { _featureName = value; }
        }

        protected bool DebugAllowed
        {
            get { return _debugAllowed; }
            set { _debugAllowed = value; }
        }

        protected bool FileExists => LicenserHelper.FileExists(FileName);

        protected string DecryptedFileLicenseString
        {
            get { return _licenseString; }
            set { _licenseString = value; }
        }

        private NationalInstruments.Internal.FileLicense GetFileLicense(string encrypted) => NationalInstruments.Internal.FileLicense.GetBase64FromEncryptedString(encrypted);

        private NationalInstruments.Internal.LMLicense GetLMLicense(string encrypted) => NationalInstruments.Internal.LMLicense.GetBase64FromEncryptedString(encrypted);

        private static string GetString(byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("x2", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Load whatever in the memory and does the 
        /// encryption, so that there is no Catch in the 
        /// GetLicenseKey.
        /// </summary>
        /// <returns>The encrypted license string, or null if no license was loaded.</returns>
        public string? LoadRunTimeLicense()
        {
            // null means that loading has not happened
            if (_licenseString is null)
            {
                return _licenseString;
            }

            var defStr = _licenseString;

            defStr += decryptionSeperator;
            defStr = LicenserHelper.Encrypt(defStr);
            return defStr;
        }

        /// <summary>
        /// Check if the license file is valid.
        /// </summary>
        /// <returns>True if valid, else returns false.</returns>
        public bool IsValidLicenseFile() => IsValidLicenseFile(false);

        /// <summary>
        /// Check if the license file is valid.
        /// </summary>
        /// <param name="cacheLicense">Whether to cache the fire license.</param>
        /// <returns>True if valid, else returns false.</returns>
        public bool IsValidLicenseFile(bool cacheLicense)
        {
            NationalInstruments.Internal.FileLicense? fileLicense;

            if (cacheLicense)
            {
                if (runtimeFileLicenseCache.HasLicense(FileName))
                {
                    fileLicense = runtimeFileLicenseCache.GetLicense(FileName);
                }
                else
                {
                    fileLicense = FileLicense();
                    if (fileLicense is not null)
                    {
                        runtimeFileLicenseCache.AddLicense(FileName, fileLicense);
                    }
                }
            }
            else
            {
                fileLicense = FileLicense();
            }

            if (fileLicense is null) return false;
            _licenseString = fileLicense.License;

            return CheckForCorrectFileLicense(fileLicense);
        }

        /// <summary>
        /// Check if the license is valid.
        /// </summary>
        /// <returns>True if valid, else returns false</returns>
        public bool IsValidLicense() => IsValidLicense(false);

        /// <summary>
        /// Check if the license is valid.
        /// </summary>
        /// <param name="cacheLicense">Indicates whether to cache the run-time license.</param>
        /// <returns>True if valid, else returns false.</returns>
        public bool IsValidLicense(bool cacheLicense)
        {
            return _licenseManagerRequired ? IsValidLMLicense(cacheLicense) : IsValidLicenseFile(cacheLicense);
        }

        /// <summary>
        /// Check if the license from the license manager is valid.
        /// </summary>
        /// <returns>True if valid, else returns false.</returns>
        public bool IsValidLMLicense() => IsValidLMLicense(false);

        /// <summary>
        /// Check if the license from the license manager is valid.
        /// </summary>
        /// <param name="cacheLicense">Indicates whether to cache the run-time license.</param>
        /// <returns>True if valid, else returns false.</returns>
        public bool IsValidLMLicense(bool cacheLicense)
        {
            NationalInstruments.Internal.LMLicense? lmLicense;

            if (cacheLicense)
            {
                if (runtimeLMLicenseCache.HasLicense(FeatureName))
                {
                    lmLicense = runtimeLMLicenseCache.GetLMLicense(FeatureName);
                }
                else
                {
                    if (HttpContext.Current != null && _licenseManager is null)
                    {
                        try
                        {
                            _licenseManager = new MSLicenseManager(_major, _minor, _maint, _debugAllowed);
                        }
                        catch
                        {
                            throw NationalInstruments.Internal.ExceptionBuilder.NILMClientNotCreated();
                        }
                    }

                    lmLicense = LMLicense();
                    if (!(lmLicense is null) && lmLicense.FeatureInfo.LicenseStatus != NiLmResultDLL.Status.FailNoServerOrFile)
                    {
                        runtimeLMLicenseCache.AddLMLicense(FeatureName, lmLicense);
                    }
                }
            }
            else
            {
                lmLicense = LMLicense();
            }

            if (lmLicense is null || lmLicense.FeatureInfo.LicenseStatus == NiLmResultDLL.Status.FailNoServerOrFile) return false;
            _licenseString = lmLicense.License;

            return CheckForCorrectLMLicense(lmLicense);
        }

        private NationalInstruments.Internal.FileLicense FileLicense() => NationalInstruments.Internal.FileLicense.GetBase64FromFileName(FileName);

        private NationalInstruments.Internal.LMLicense LMLicense() => NationalInstruments.Internal.LMLicense.GetBase64FromLMManger(_licenseManager, _licenseType, _version, _inDesigner);

        /// <summary>
        /// Test API.
        /// Gets the license contents, based on file or LM.
        /// </summary>
        /// <returns>The decrypted license info.</returns>
        public string GetUnencryptedLicenseContents()
        {
            return _licenseManagerRequired ? LMLicenseContents() : FileLicenseContents();
        }

        private string? FileLicenseContents()
        {
            var fileLicense = FileLicense();

            if (fileLicense is null)
            {
                return null;
            }

            return fileLicense.License;
        }

        private string? LMLicenseContents()
        {
            var lmLicense = LMLicense();

            if (lmLicense is null)
            {
                return null;
            }

            return lmLicense.License;
        }

        /// <summary>
        /// Gets the license string.
        /// </summary>
        /// <param name="type">Type of component to test.</param>
        /// <returns>Null if un-successful, else return the String that can be encrypted and added to the form.</returns>
        public string? DesignTimeCheck(Type type)
        {
            if (DesignTimeRegLicense()) return null;

            if (_licenseManagerRequired)
            {
                _inDesigner = InDesignerHost();
                try
                {
                    _licenseManager = new MSLicenseManager(_major, _minor, _maint, _debugAllowed);
                }
                catch
                {
                    _licenseString = null;
                    throw NationalInstruments.Internal.ExceptionBuilder.NILMClientNotCreated();
                }
            }

            if (!IsValidLicense())
            {
                _licenseString = null;
                if (_licenseManagerRequired)
                {
                    // throw the proper exception
                    throw NationalInstruments.Internal.ExceptionBuilder.UnlicensedException(type, this);
                }
            }

            return _licenseString;
        }

        /// <summary>
        /// A Registry based license check for Professional License
        /// for Desing Time Check. Please note that System.Diagnostics
        /// permission should be granted.
        /// </summary>
        [SecuritySafeCritical]
        public bool DesignTimeRegLicense()
        {
            try
            {
                //see if there is a stored license in the registry to be used on this machine.
                using (var licenses = Registry.LocalMachine.OpenSubKey(licensesubkey))
                {
                    if (licenses is not null)
                    {
                        var moduleName = Process.GetCurrentProcess().MainModule.ModuleName;
                        foreach (var lv in licenses.GetValueNames())
                        {
                            var encryptedLicense = Convert.ToString(licenses.GetValue(lv), CultureInfo.InvariantCulture);
                            var decryptedLicense = LicenserHelper.DecryptRegLicense(encryptedLicense);

                            var processName =
                                string.Compare(decryptedLicense, moduleName, StringComparison.OrdinalIgnoreCase);

                            if (processName == 0)
                                return true;
                        }
                    }
                    return false;
                }
            }
            catch
            {
                // if any exception happens return false
                // one known case is when we don't have the permission to read
                // registry entry for this machine
            }
            return false;
        }

        /// <summary>
        /// Run-time license check; ensure that the base call is the last thing done.
        /// </summary>
        /// <param name="context">Context for the license.</param>
        /// <param name="type">Type of the component to create license for.</param>
        /// <param name="instance">The instance of the component to create a license for in pre RTM components. What is means to runtime licensing.</param>
        public void RunTimeCheck(System.ComponentModel.LicenseContext context, Type type, object instance)
        {
            var licensedType = context.GetSavedLicenseKey(type, null);

            //if there is a savedLicensedKeyStr we are running wrapped.
            if (licensedType is not null)
            {
                RunTimeCheckWithKey(type, instance, licensedType);
            }

            //not in an asp context
            else if (HttpContext.Current is null)
            {
                RunTimeCheckNotASP(type, instance);
            }

            //in an ASP context
            else
            {
                RunTimeCheckWithKey(type, instance, licensedType);
            }
        }

        /// <summary>
        /// Do the run-time check of a non-ASP context.
        /// </summary>
        /// <param name="type">The type to check.</param>
        /// <param name="instance">The instance to use.</param>
        private void RunTimeCheckNotASP(Type type, object instance)
        {
            var licensedType = type;
            if (instance is IProxyLicenser proxy)
            {
                licensedType = proxy.LicenseType;
            }

            var licensedAssembly = ParseCallStack(licensedType) ?? Assembly.GetEntryAssembly();

            bool runtimeLicensedAssembly = IsRuntimeLicensedAssembly(licensedAssembly);

            if (!runtimeLicensedAssembly)
            {
                var licensedKey = GetLicenseKeyInResource(type, licensedAssembly);
                RunTimeCheckWithKey(type, instance, licensedKey);
            }
        }

        /// <summary>
        /// Do the run-time check with the licensedKey.
        /// </summary>
        /// <param name="type">The type to check.</param>
        /// <param name="instance">The instance to use.</param>
        /// <param name="licensedKey">The license key to use.</param>
        private void RunTimeCheckWithKey(Type type, object instance, string licensedKey)
        {
            if (licensedKey is null)
            {
                if (HttpContext.Current is not null && IsValidLicense(true))
                {
                    // in asp.net case, we set the license string in the
                    // IsValid call above
                    var componentName = RegexSplit.Split(_licenseString);
                    ComponentRunTimeCheck(type, instance, componentName[0]);
                    return;
                }

                ShowUnLicensedBehavior(type, instance);
            }
            else
            {
                // there is a license key embedded in the resource file
                if (HttpContext.Current is not null)
                {
                    //we are running in a server context, so use the cache.

                    // if we are already in the cache, grab it out.
                    if (_licenseManagerRequired)
                    {
                        NationalInstruments.Internal.LMLicense? lmLicense;
                        if (runtimeLMLicenseCache.HasLicense(licensedKey))
                        {
                            lmLicense = runtimeLMLicenseCache.GetLMLicense(licensedKey);
                        }
                        else
                        {
                            lmLicense = GetLMLicense(licensedKey);
                            runtimeLMLicenseCache.AddLMLicense(licensedKey, lmLicense);
                        }
                        ComponentRunTimeCheck(type, instance, lmLicense.Prefix);
                    }
                    else
                    {
                        NationalInstruments.Internal.FileLicense? fileLicense;
                        if (runtimeFileLicenseCache.HasLicense(licensedKey))
                        {
                            fileLicense = runtimeFileLicenseCache.GetLicense(licensedKey);
                        }
                        else
                        {
                            fileLicense = GetFileLicense(licensedKey);
                            runtimeFileLicenseCache.AddLicense(licensedKey, fileLicense);
                        }
                        ComponentRunTimeCheck(type, instance, fileLicense.Prefix);
                    }
                }
                //we are not running in a server context, so don't use the cache here
                else
                {
                    if (_licenseManagerRequired)
                    {
                        var lmLicense = GetLMLicense(licensedKey);
                        ComponentRunTimeCheck(type, instance, lmLicense.Prefix);
                    }
                    else
                    {
                        var fileLicense = GetFileLicense(licensedKey);
                        ComponentRunTimeCheck(type, instance, fileLicense.Prefix);
                    }
                }
            }
        }

        protected virtual void ShowUnLicensedBehavior(Type type, object instance) => throw NationalInstruments.Internal.ExceptionBuilder.UnlicensedException(type, instance);

        private static bool IsRuntimeLicensedAssembly(Assembly assembly)
        {
            if (assembly is not null && assembly.GetName() != null)
            {
                var publicKey = GetString(assembly.GetName().GetPublicKey());
                return EnumerableExtensions.IndexOf(NationalInstruments.Internal.Config.MStudioPublicKeys, publicKey) >= 0;
            }

            return false;
        }

        protected virtual bool IsCallingAssembly(Type currentType, Type nextType, Type licensedType)
        {
            return IsCallingAssemblyUsingTypeCompare(currentType, nextType, licensedType);
        }

        protected bool IsCallingAssemblyUsingTypeCompare(Type currentType, Type nextType, Type licensedType)
        {
            return licensedType == currentType && licensedType != nextType;
        }

        protected bool IsCallingAssemblyUsingAssemblyCompare(Type currentType, Type nextType, Type licensedType)
        {
            // Legacy code - Check if Type is defined inside a library (supports old tool chains)
            return licensedType.Assembly == currentType.Assembly && licensedType.Assembly != nextType.Assembly;
        }

        /// <summary>
        /// Determines the protected assembly that caused the runtime licensing to take place. As an example, if component1 in assembly A uses component2 in assembly B provides the logic to determine the license key to check for assembly A 
        /// </summary>
        /// <param name="type">The type to generate a callstack for.</param>
        /// <returns>The Assembly instance of the calling assembly.</returns>
        protected virtual Assembly ParseCallStack(Type type)
        {
            var stackTrace = new StackTrace();
            Assembly asm = null;
            string key = null;

            try
            {
                var i = 0;
                for (; i < stackTrace.FrameCount - 1; i++)
                {
                    var currentType = stackTrace.GetFrame(i).GetMethod().DeclaringType;
                    var nextType = stackTrace.GetFrame(i + 1).GetMethod().DeclaringType;

                    bool pass = false;
                    //Current handle cases when the caller is an RT/default (no RT) control
                    if (nextType is null)
                    {
                        if (currentType is not null && currentType.Assembly == type.Assembly)
                        {
                            Module module = stackTrace.GetFrame(i + 1).GetMethod().Module;
                            if (module is not null)
                            {
                                asm = module.Assembly;
                                pass = true;
                            }
                        }
                    }
                    else if (IsCallingAssembly(currentType, nextType, type))
                    {
                        asm = nextType.Assembly;
                        pass = true;
                    }

                    if (pass)
                    {
                        if (IsRuntimeLicensedAssembly(asm))
                            return asm;
                        key = GetLicenseKeyInResource(type, asm);
                        break;
                    }
                }
                if (key is null)
                {
                    asm = null;
                    Assembly possibleCallingAsm = null;

                    // We want to start to compare the assemblies back to licenseBase
                    i += 2;
                    for (; i < stackTrace.FrameCount; i++)
                    {
                        var nextType = stackTrace.GetFrame(i).GetMethod().DeclaringType;

                        // Try not to use nextType.Module, because it will always return PresentationFramework instead(for e.g. BB case).
                        if (nextType != null)
                            possibleCallingAsm = nextType.Assembly;
                        else
                            possibleCallingAsm = stackTrace.GetFrame(i).GetMethod().Module.Assembly;

                        if (IsRuntimeLicensedAssembly(possibleCallingAsm))
                            return possibleCallingAsm;

                        key = GetLicenseKeyInResource(type, possibleCallingAsm);

                        if (key != null)
                        {
                            // Get the next assembly
                            asm = possibleCallingAsm;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            return asm;
        }

        /// <summary>
        /// In scenario such as nest PGS with licensed component, there may not be direct mapping between licensed assembly and its license key.  
        /// This method gives an alternate way to parse the stacktrace to look for the first assembly, relative to the calling method.
        /// This assumes that the class inherited from LicenseBase will call ParseCallStack first before childPGS is compiled
        /// </summary>
        /// <param name="licensedType">The type of license to generate a callstack for.</param>
        /// <returns>The Assembly instance of the calling assembly.</returns>
        protected Assembly ParseCallStackViaAttributeSearch(Type licensedType)
        {
            Assembly licensedAssembly = null;
            var stackTrace = new StackTrace();

            try
            {
                var index = 0;
                var foundPerformsLicenseCheckAttribute = false;
                Type stackTypeWithCheckAttribute = null;

                var previousName = licensedType;
                var stackTypeParents = GetAllBaseTypes(previousName);

                StackFrameInfo temp;
                do
                {
                    temp = new StackFrameInfo(stackTrace.GetFrame(index));
                    Type declaringType = temp.DeclaringType;
                    
                    if (declaringType != null)
                    {
                        object[] attributes = declaringType.GetCustomAttributes(typeof(PerformsLicenseCheckAttribute), false);

                        foundPerformsLicenseCheckAttribute = attributes.Length > 0;
                        stackTypeWithCheckAttribute = foundPerformsLicenseCheckAttribute ? declaringType : null;
                    }

                    index++;
                }
                while (!foundPerformsLicenseCheckAttribute && index < stackTrace.FrameCount - 1);

                if (!foundPerformsLicenseCheckAttribute)
                    return null;

                // scan thru the type hierarchy so we don't accidentally match a type the runtime licensed type as the calling type, e.g. CWVISAlias matches CWVISA instead of the derived type.
                while (index < stackTrace.FrameCount - 2)
                {
                    StackFrameInfo stackFrameInfo = new StackFrameInfo(stackTrace.GetFrame(index));
                    Type declaringType = stackFrameInfo.DeclaringType;
                    if (stackTypeParents.Contains(declaringType) || declaringType == previousName)
                    {
                        index++;
                    }
                    else
                    {
                        break;
                    }
                }

                var assemblies = new HashSet<Assembly>(); // cache the assemblies we've checked so we are not looking at many different methods in the same assembly
                for (; index < stackTrace.FrameCount - 2; index++)
                {
                    temp = new StackFrameInfo(stackTrace.GetFrame(index));
                    Assembly callingAssembly = temp.Assembly;

                    if (assemblies.Contains(callingAssembly))
                    {
                        continue;
                    }

                    if (IsRuntimeLicensedAssembly(callingAssembly))
                    {
                        licensedAssembly = callingAssembly;
                        break;
                    }

                    var key = GetLicenseKeyInResource(stackTypeWithCheckAttribute, callingAssembly);

                    if (key is not null)
                    {
                        licensedAssembly = callingAssembly;
                        break;
                    }

                    assemblies.Add(callingAssembly);
                }
            }
            catch (Exception)
            {
            }

            return licensedAssembly;
        }

        /// <summary>
        /// A helper method to group all the sub-types into a hashset for quicker lookup
        /// </summary>
        /// <param name="licensedType"></param>
        /// <returns></returns>
        static HashSet<Type> GetAllBaseTypes(Type licensedType)
        {
            HashSet<Type> baseTypeNames = new HashSet<Type>();
            for (Type checkBaseType = licensedType.BaseType; checkBaseType != null; checkBaseType = checkBaseType.BaseType)
            {
                // we need to get the 'open' generic type e.g. List<>
                if (checkBaseType.IsGenericType)
                {
                    if (!checkBaseType.IsGenericTypeDefinition)
                        checkBaseType = checkBaseType.GetGenericTypeDefinition();
                }
                baseTypeNames.Add(checkBaseType);
            }
            return baseTypeNames;
        }

        /// <summary>
        /// Verify that the code is not in a designer host.
        /// </summary>
        /// <returns>True for designer host, false otherwise.</returns>
        private bool InDesignerHost()
        {
            var stackTrace = new StackTrace();
            var found = false;

            try
            {
                for (var i = 0; i < stackTrace.FrameCount - 1; i++)
                {
                    var currentType = stackTrace.GetFrame(i).GetMethod().DeclaringType;
                    if (DesignerDetector.IsDesignerType(currentType))
                    {
                        found = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return found;
        }

        [SecuritySafeCritical]
        private string GetLicenseKeyInResource(Type type, Assembly assembly)
        {
            Hashtable licenseHash = null;

            try
            {
                if (assembly != null)
                {
                    // code will come through here when developing with a control on a form
                    var codeBase = assembly.CodeBase;
                    var asmBaseName = codeBase.Substring(codeBase.LastIndexOf("/") + 1);
                    var name = string.Format(CultureInfo.InvariantCulture, "{0}.licenses", asmBaseName);

                    var stream = assembly.GetManifestResourceStream(name);

                    if (stream is null)
                    {
                        stream = GetLicenseStream(assembly, name);
                        // for .net assemblies loaded off the network, they can come back as
                        // some bogus extension (e.g. .xxx), in which case, we can
                        // fail to find the stream. if that is the case, try mapping back the
                        // assembly name to the stream
                        if (stream is null)
                        {
                            var assemblyName = assembly.GetName();
                            var extensionMatch = Regex.Match(asmBaseName, @"\.\w+$");
                            asmBaseName = assemblyName.Name + extensionMatch.Value;
                            name = string.Format(CultureInfo.InvariantCulture, "{0}.licenses", asmBaseName);

                            stream = GetLicenseStream(assembly, name);
                        }
                    }

                    if (stream is not null)
                        ParseCultureInfo(stream, asmBaseName.ToUpper(CultureInfo.InvariantCulture), out licenseHash);
                }
            }
            catch (Exception)
            {
                return null;
            }

            if (licenseHash is not null)
                return GetLicenseKeyFromHash(type, licenseHash);
            return null;
        }

        private Stream GetLicenseStream(Assembly assembly, string licenseName)
        {
            var manifestResourceNames = assembly.GetManifestResourceNames();
            foreach (var mrn in manifestResourceNames)
            {
                if (string.Compare(licenseName, mrn, true, CultureInfo.InvariantCulture) == 0)
                {
                    licenseName = mrn;
                    break;
                }
            }
            return assembly.GetManifestResourceStream(licenseName);
        }

        /// <summary>
        /// Generate a "name" of the assembly that is culture and version neutral.
        /// </summary>
        /// <param name="key">The key to parse.</param>
        /// <returns>The licensed component.</returns>
        private string GetLicenseKey(string key)
        {
            var strs = Regex.Split(key, @",");
            if (strs.Length >= 5)
            {
                var licKey = new string[strs.Length - 1];
                var i = 0;
                for (var j = 0; j < strs.Length; j++)
                {
                    if (j != 2)
                        licKey[i++] = strs[j];
                }
                return string.Join(",", licKey);
            }
            return string.Empty;
        }

        /// <summary>
        /// Get the license key from the hash table.
        /// </summary>
        /// <param name="type">The type to test.</param>
        /// <param name="licenseHash">The license hashtable.</param>
        /// <returns>The license string to use.</returns>
        private string GetLicenseKeyFromHash(Type type, Hashtable licenseHash)
        {
            var licenseKey = GetLicenseKey(type.AssemblyQualifiedName);
            string license = null;

            foreach (string actualKey in licenseHash.Keys)
            {
                var componentLicenseKey = GetLicenseKey(actualKey);
                if (componentLicenseKey == licenseKey)
                {
                    license = licenseHash[actualKey] as string;
                    if (license is null)
                    {
                        return null;
                    }
                }
            }

            return license;
        }

        /// <summary>
        /// Converts the culture info from the license to a hashtable.
        /// </summary>
        /// <param name="stream">The stream contain the license details.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="licenseHash">The HashTable containing the license info.</param>
        [SecurityCritical]
        private void ParseCultureInfo(Stream stream, string key, out Hashtable licenseHash)
        {
            licenseHash = null;

            IFormatter formatter = new BinaryFormatter { Binder = new LicenseResourceBinder() };

            var permission = new SecurityPermission(SecurityPermissionFlag.SerializationFormatter);
            permission.PermitOnly();

            permission.Assert();
            object obj;
            try
            {
                obj = formatter.Deserialize(stream);
            }
            finally
            {
                CodeAccessPermission.RevertAssert();
                SecurityPermission.RevertPermitOnly();
            }

            if (obj is object[] temp)
            {
                if (temp[0] is string && (string)temp[0] == key) //header key from resource file
                    licenseHash = (Hashtable)temp[1]; //hashtable from resource file
            }
        }
    }
}
