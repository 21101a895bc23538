/*
 * Loads a native feature-flag helper DLL at run time and exposes its exports as methods on a
 * lazily created singleton. Init finds the DLL in one of three ways: an explicit folder, an
 * install folder read from the registry, or two paths relative to the application folder. It then
 * calls LoadLibrary and resolves thirteen exports with GetProcAddress into delegate fields.
 * Binding is all or nothing: if any export is missing, no delegate is set. Each public getter
 * checks its delegate, calls through it, swallows any exception and otherwise returns a fixed
 * default, so callers still get a value when Init failed or was never called.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace FeatureFlagDotNetHelper
{
    /// <summary>
    /// The constructor is private, so GetFeatureFlagHelper is the only way to get an instance. The
    /// module handle and all bound delegates live on the instance it stores.
    /// </summary>
    public sealed class FeatureFlagDotNetHelper
    {
        #region Import DLL Functions

        /// <summary>
        /// With no CharSet given, the default ANSI setting resolves this to LoadLibraryA, and the
        /// path is passed as an ANSI string.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        public static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string lpFileName);

        /// <summary>
        /// GetProcAddress exists only in an ANSI form, so ExactSpelling stops the runtime from
        /// looking for an A or W suffix. It returns IntPtr.Zero when the named export is absent.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

        #endregion Import DLL Functions

        #region Delegate Commands

        /// <summary>
        /// Each delegate mirrors one export: StdCall, with a bool return marshaled as a 4-byte
        /// Win32 BOOL by default. The key is sent as a null-terminated UTF-16 string, and the
        /// native side writes the status through the ref parameter.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isFeatureEnabledHandler([In, MarshalAs(UnmanagedType.LPWStr)] StringBuilder strFlagKey,
                       ref FEATURE_FLAG_STATUS FeatureFlagStatus);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isAuthmanLiteEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isLongLivedTokenEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool isIcaFileInMemoryEnabledHandler();

        /// <summary>
        /// The native side fills strFlagVal, whose capacity is given as FlagValSize. It reports
        /// found or not found as the return value rather than through a ref.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate FEATURE_FLAG_STATUS getFeatureFlagStringValueHandler([In, MarshalAs(UnmanagedType.LPWStr)] StringBuilder strFlagKey,
            [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder strFlagVal, int FlagValSize);

        /// <summary>
        /// The DWORD comes back as int, so a value above int.MaxValue reads as negative; for
        /// example, 0xFFFFFFFF arrives as -1.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate int getFeatureFlagDwordValueHandler([In, MarshalAs(UnmanagedType.LPWStr)] StringBuilder strFlagKey, ref FEATURE_FLAG_STATUS FeatureFlagStatus);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isSentryCrashReportingEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isTokenStoringEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isConnectionLeaseEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool isSendNetworkInfoToCASEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool isHTTPRedirectionEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isUserAgentControllerEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool isProxyAuthUIEnabledHandler();

        #endregion Delegate Commands

        /// <summary>
        /// Native code writes these values, so 0 and 1 must match what the DLL uses. FLAG_FOUND is
        /// also the default value of this enum.
        /// </summary>
        public enum FEATURE_FLAG_STATUS
        {
            FLAG_FOUND = 0,
            FLAG_NOTFOUND = 1,
        };

        #region local variables

        /// <summary>
        /// Set once by GetFeatureFlagHelper and never cleared afterward.
        /// </summary>
        private static FeatureFlagDotNetHelper _ClassInstance = null;
        /// <summary>
        /// Read under HKLM and then HKCU by GetInstallPath. Its InstallFolder value is joined to
        /// Receiver by plain string concatenation, so it has to end in a path separator.
        /// </summary>
        public const string CWARegistryLocation = @"Software\Obrotro\Install\ICA Client";
        public const string CWALaunchLocation = "InstallFolder";
        public const string Receiver = @"Receiver";
        /// <summary>
        /// Carries its own leading backslash because it is appended to folder strings without
        /// Path.Combine.
        /// </summary>
        public const string FeatureFlagHelperDLL = @"\FeatureFlagHelper.dll";
        /// <summary>
        /// Stays zero until a LoadLibrary call succeeds. No FreeLibrary is called here, so the
        /// module stays loaded for the life of the process.
        /// </summary>
        private IntPtr _hFeatureFlagHelper;
        /// <summary>
        /// Each delegate field stays null until IntializeFeatureFlagLibrary binds them all at once.
        /// The public getters treat null as not loaded.
        /// </summary>
        private isFeatureEnabledHandler _ptrisFeatureEnabledHandler;
        private isAuthmanLiteEnabledHandler _ptrisAuthmanLiteEnabledHandler;
        private isLongLivedTokenEnabledHandler _ptrisLongLivedTokenEnabledHandler;
        private isConnectionLeaseEnabledHandler _ptrisConnectionLeaseEnabledHandler;
        private isSentryCrashReportingEnabledHandler _ptrisSentryCrashReportingEnabledHandler;
        private isIcaFileInMemoryEnabledHandler _ptrisIcaFileInMemoryEnabledHandler;
        private isSendNetworkInfoToCASEnabledHandler _ptrisSendNetworkInfoToCASEnabledHandler;
        private isHTTPRedirectionEnabledHandler _ptrisHTTPRedirectionEnabledHandler;
        private isUserAgentControllerEnabledHandler _ptrisUserAgentControllerEnabledHandler;
        private isTokenStoringEnabledHandler _ptrisTokenStoringEnabledHandler;
        private getFeatureFlagStringValueHandler _ptrgetFeatureFlagStringValueHandler;
        private getFeatureFlagDwordValueHandler _ptrgetFeatureFlagDwordValueHandler;
        private isProxyAuthUIEnabledHandler _ptrisProxyAuthUIEnabledHandler;
        #endregion local variables

        #region Supporting Functions

        /// <summary>
        /// HKLM is checked before HKCU; an HKLM key with no InstallFolder value leaves it to HKCU.
        /// "" is returned when neither holds the value.
        /// </summary>
        private string GetInstallPath()
        {
            try
            {
                string InstallFolderPath = "";
                using (RegistryKey Key = Registry.LocalMachine.OpenSubKey(CWARegistryLocation))
                {
                    if (Key != null && Key.GetValue(CWALaunchLocation) != null)
                        InstallFolderPath = Key.GetValue(CWALaunchLocation).ToString();
                    else
                    {
                        using (RegistryKey Key1 = Registry.CurrentUser.OpenSubKey(CWARegistryLocation))
                        {
                            if (Key1 != null)
                                InstallFolderPath = Key1.GetValue(CWALaunchLocation).ToString();
                        }
                    }
                }
                return InstallFolderPath;
            }
            catch (Exception exp)
            {
                return "";
            }
        }

        /// <summary>
        /// Starts with a zero handle, which the loader reads as not yet loaded.
        /// </summary>
        private FeatureFlagDotNetHelper()
        {
            _hFeatureFlagHelper = IntPtr.Zero;
        }

        // This function loads the library if it is not already loaded
        // Returns: true if library loaded
        private bool IntializeFeatureFlagLibrary(string path)
        {
            IntPtr MethodAdressAuthmanFlag, MethodAdressLongLivedToken, MethodAdress = IntPtr.Zero, isFeatureEnabledMethodAdr, getFeatureFlagStringValueMethodAdr, getFeatureFlagDwordValueMethodAdr, MethodAdressLeaseTime, MethodAdressSentryCrashReporting;
            IntPtr MethodAdressIcaFileInMemory, MethodAdressSendNetworkInfoToCAS;
            IntPtr MethodAdressAuthmanHTTPRedirection, MethodAdressUserAgentController, MethodAdressTokenStoring, MethodAdressProxyAuthUIDlg;

            // All thirteen delegates are bound together or not at all, so a fully bound instance
            // skips reloading. A failed earlier attempt leaves them null and the next call tries
            // again.
            if (_hFeatureFlagHelper != IntPtr.Zero && _ptrisFeatureEnabledHandler != null && _ptrisLongLivedTokenEnabledHandler != null && _ptrisAuthmanLiteEnabledHandler != null && _ptrisConnectionLeaseEnabledHandler != null && _ptrgetFeatureFlagStringValueHandler != null && _ptrgetFeatureFlagDwordValueHandler != null && _ptrisSentryCrashReportingEnabledHandler != null && _ptrisIcaFileInMemoryEnabledHandler != null
                && _ptrisSendNetworkInfoToCASEnabledHandler != null && _ptrisHTTPRedirectionEnabledHandler != null && _ptrisProxyAuthUIEnabledHandler != null && _ptrisUserAgentControllerEnabledHandler != null && _ptrisTokenStoringEnabledHandler != null)
                return true;

            bool result = false;
            try
            {
                string CwaFolder = "", FF_PATH = "";
                // Only "" selects the registry lookup; any other value, null included, is used as
                // the folder.
                if (path == "")
                {
                    // GetInstallPath returns "" on any failure, which leaves
                    // "Receiver\FeatureFlagHelper.dll" in the application's own folder.
                    CwaFolder = GetInstallPath();
                    // Example: InstallFolder "C:\Apps\Client\" gives
                    // "C:\Apps\Client\Receiver\FeatureFlagHelper.dll", and because that path is
                    // rooted, Path.Combine drops BaseDirectory. With "" the result is
                    // BaseDirectory + "Receiver\FeatureFlagHelper.dll".
                    FF_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CwaFolder + FeatureFlagDotNetHelper.Receiver + FeatureFlagHelperDLL);
                    _hFeatureFlagHelper = LoadLibrary(FF_PATH);
                }
                else
                {
                    // Example: path "D:\Tools" becomes "D:\Tools\FeatureFlagHelper.dll".
                    string FF_PATHwithPath = path + FeatureFlagHelperDLL;
                    _hFeatureFlagHelper = LoadLibrary(FF_PATHwithPath);
                }

                // The fallbacks are taken from the application's own folder, not the current folder
                // or the DLL search order. A parent folder is tried first, then a subfolder.
                if (_hFeatureFlagHelper == IntPtr.Zero)
                {
                    // Example: with BaseDirectory "C:\App\bin\", this tries
                    // "C:\App\Receiver\FeatureFlagHelper.dll" and then
                    // "C:\App\bin\Receiver\FeatureFlagHelper.dll".
                    _hFeatureFlagHelper = LoadLibrary(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\Receiver\FeatureFlagHelper.dll"));
                    if (_hFeatureFlagHelper == IntPtr.Zero)
                    {
                        _hFeatureFlagHelper = LoadLibrary(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Receiver\FeatureFlagHelper.dll"));
                    }
                }

                // Every export is looked up before any is tested. A single missing name therefore
                // leaves all delegates null, and the method returns false even though the module
                // handle stays set.
                if (_hFeatureFlagHelper != IntPtr.Zero)
                {
                    MethodAdress = GetProcAddress(_hFeatureFlagHelper, "isFeatureEnabled");
                    MethodAdressAuthmanFlag = GetProcAddress(_hFeatureFlagHelper, "isAuthmanLiteEnabled");
                    MethodAdressLongLivedToken = GetProcAddress(_hFeatureFlagHelper, "isLongLivedTokenEnabled");
                    MethodAdressLeaseTime = GetProcAddress(_hFeatureFlagHelper, "isConnectionLeaseEnabled");
                    MethodAdressSentryCrashReporting = GetProcAddress(_hFeatureFlagHelper, "isSentryCrashReportingEnabled");
                    MethodAdressIcaFileInMemory = GetProcAddress(_hFeatureFlagHelper, "isIcaFileInMemoryEnabled");
                    MethodAdressSendNetworkInfoToCAS = GetProcAddress(_hFeatureFlagHelper, "isSendNetworkInfoToCASEnabled");
                    MethodAdressAuthmanHTTPRedirection = GetProcAddress(_hFeatureFlagHelper, "isHTTPRedirectionEnabled");
                    MethodAdressUserAgentController = GetProcAddress(_hFeatureFlagHelper, "isUserAgentControllerEnabled");
                    MethodAdressTokenStoring = GetProcAddress(_hFeatureFlagHelper, "isTokenStoringEnabled");
                    getFeatureFlagStringValueMethodAdr = GetProcAddress(_hFeatureFlagHelper, "getFeatureFlagStringValue");
                    getFeatureFlagDwordValueMethodAdr = GetProcAddress(_hFeatureFlagHelper, "getFeatureFlagDwordValue");
                    MethodAdressProxyAuthUIDlg = GetProcAddress(_hFeatureFlagHelper, "isProxyAuthUIEnabled");

                    if (MethodAdress != IntPtr.Zero && getFeatureFlagStringValueMethodAdr != IntPtr.Zero && getFeatureFlagDwordValueMethodAdr != IntPtr.Zero &&
                        MethodAdressAuthmanFlag != IntPtr.Zero && MethodAdressLongLivedToken != IntPtr.Zero && MethodAdressLeaseTime != IntPtr.Zero
                        && MethodAdressSentryCrashReporting != IntPtr.Zero && MethodAdressIcaFileInMemory != IntPtr.Zero && MethodAdressSendNetworkInfoToCAS != IntPtr.Zero && MethodAdressAuthmanHTTPRedirection != IntPtr.Zero && MethodAdressProxyAuthUIDlg != IntPtr.Zero
                        && MethodAdressUserAgentController != IntPtr.Zero && MethodAdressTokenStoring != IntPtr.Zero)
                    {
                        // GetDelegateForFunctionPointer wraps each raw address in the matching
                        // delegate type. The delegate's calling convention and marshaling
                        // attributes must agree with the export's real signature for calls to
                        // work.
                        _ptrisFeatureEnabledHandler = (isFeatureEnabledHandler)
                        Marshal.GetDelegateForFunctionPointer(MethodAdress, typeof(isFeatureEnabledHandler));
                        _ptrisAuthmanLiteEnabledHandler = (isAuthmanLiteEnabledHandler)
                        Marshal.GetDelegateForFunctionPointer(MethodAdressAuthmanFlag, typeof(isAuthmanLiteEnabledHandler));
                        _ptrisLongLivedTokenEnabledHandler = (isLongLivedTokenEnabledHandler)
                        Marshal.GetDelegateForFunctionPointer(MethodAdressLongLivedToken, typeof(isLongLivedTokenEnabledHandler));
                        _ptrisConnectionLeaseEnabledHandler = (isConnectionLeaseEnabledHandler)
                        Marshal.GetDelegateForFunctionPointer(MethodAdressLeaseTime, typeof(isConnectionLeaseEnabledHandler));
                        _ptrisSentryCrashReportingEnabledHandler = (isSentryCrashReportingEnabledHandler)
                        Marshal.GetDelegateForFunctionPointer(MethodAdressSentryCrashReporting, typeof(isSentryCrashReportingEnabledHandler));
                        _ptrisIcaFileInMemoryEnabledHandler = (isIcaFileInMemoryEnabledHandler)
                        Marshal.GetDelegateForFunctionPointer(MethodAdressIcaFileInMemory, typeof(isIcaFileInMemoryEnabledHandler));
                        _ptrisSendNetworkInfoToCASEnabledHandler = (isSendNetworkInfoToCASEnabledHandler)
                        Marshal.GetDelegateForFunctionPointer(MethodAdressSendNetworkInfoToCAS, typeof(isSendNetworkInfoToCASEnabledHandler));
                        _ptrisHTTPRedirectionEnabledHandler = (isHTTPRedirectionEnabledHandler)
                        Marshal.GetDelegateForFunctionPointer(MethodAdressAuthmanHTTPRedirection, typeof(isHTTPRedirectionEnabledHandler));
                        _ptrisUserAgentControllerEnabledHandler = (isUserAgentControllerEnabledHandler)
                        Marshal.GetDelegateForFunctionPointer(MethodAdressUserAgentController, typeof(isUserAgentControllerEnabledHandler));
                        _ptrisTokenStoringEnabledHandler = (isTokenStoringEnabledHandler)
                        Marshal.GetDelegateForFunctionPointer(MethodAdressTokenStoring, typeof(isTokenStoringEnabledHandler));
                        _ptrgetFeatureFlagStringValueHandler = (getFeatureFlagStringValueHandler)
                        Marshal.GetDelegateForFunctionPointer(getFeatureFlagStringValueMethodAdr, typeof(getFeatureFlagStringValueHandler));
                        _ptrgetFeatureFlagDwordValueHandler = (getFeatureFlagDwordValueHandler)
                        Marshal.GetDelegateForFunctionPointer(getFeatureFlagDwordValueMethodAdr, typeof(getFeatureFlagDwordValueHandler));
                        _ptrisProxyAuthUIEnabledHandler = (isProxyAuthUIEnabledHandler)
                        Marshal.GetDelegateForFunctionPointer(MethodAdressProxyAuthUIDlg, typeof(isProxyAuthUIEnabledHandler));

                        result = true;
                    }
                }
            }
            catch
            {
            }

            // false covers three cases: no DLL found, a missing export, or an exception raised
            // while loading.
            return result;
        }


        #endregion Supporting Functions

        #region public members

        /// <summary>
        /// Lazy singleton. Two threads calling this at the same moment get the same instance.
        /// </summary>
        public static FeatureFlagDotNetHelper GetFeatureFlagHelper()
        {
            // Racing threads can each construct an instance, but CompareExchange stores only the
            // first. The read below returns the stored one, so any extra is discarded.
            if (_ClassInstance == null)
            {
                Interlocked.CompareExchange(ref _ClassInstance, new FeatureFlagDotNetHelper(), null);
            }
            return _ClassInstance;
        }

        /// <summary>
        /// Can be called repeatedly. It returns true at once when everything is bound and otherwise
        /// tries the load again. The path takes effect only on such a retry, so a later Init with
        /// another folder does not replace a library already bound.
        /// </summary>
        public bool Init(string path = "")
        {
            return IntializeFeatureFlagLibrary(path);
        }

        /// <summary>
        /// Returns false when the library is not bound or the call throws. FeatureFlagStatus is
        /// then left exactly as the caller passed it.
        /// </summary>
        public bool isFeatureEnabled(string strFeatureKey, ref FEATURE_FLAG_STATUS FeatureFlagStatus)
        {
            bool retVal = false;

            try
            {
                if (_ptrisFeatureEnabledHandler != null)
                {
                    // A null key becomes an empty StringBuilder here, so the native side receives
                    // an empty string.
                    StringBuilder strFlagKey = new StringBuilder(strFeatureKey);
                    retVal = _ptrisFeatureEnabledHandler(strFlagKey, ref FeatureFlagStatus);
                }
            }
            catch
            {
            }
            return retVal;
        }

        /// <summary>
        /// Unlike isFeatureEnabled, this check and most of the named checks default to true, so
        /// with no DLL bound the feature counts as on. isIcaFileInMemoryEnabled and
        /// isSendNetworkInfoToCASEnabled are the exceptions.
        /// </summary>
        public bool isAuthmanLiteEnabled()
        {
            bool result = true;

            try
            {
                if (_ptrisAuthmanLiteEnabledHandler != null)
                {
                    result = _ptrisAuthmanLiteEnabledHandler();
                }
            }
            catch
            {
            }
            return result;
        }

        public bool isLongLivedTokenEnabled()
        {
            bool result = true;

            try
            {
                if (_ptrisLongLivedTokenEnabledHandler != null)
                {
                    result = _ptrisLongLivedTokenEnabledHandler();
                }
            }
            catch
            {
            }
            return result;
        }

        public bool isConnectionLeaseEnabled()
        {
            bool result = true;

            try
            {
                if (_ptrisConnectionLeaseEnabledHandler != null)
                {
                    result = _ptrisConnectionLeaseEnabledHandler();
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// SentryCrashReporting reads this after Init. Because the default is true, a missing DLL
        /// leaves only the policy registry value able to turn crash reporting off.
        /// </summary>
        public bool isSentryCrashReportingEnabled()
        {
            bool result = true;

            try
            {
                if (_ptrisSentryCrashReportingEnabledHandler != null)
                {
                    result = _ptrisSentryCrashReportingEnabledHandler();
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Defaults to false, so without the DLL this feature counts as off. If the native call
        /// throws, result has not been reassigned and false is returned.
        /// </summary>
        public bool isIcaFileInMemoryEnabled()
        {
            bool result = false;
            try
            {
                if (_ptrisIcaFileInMemoryEnabledHandler != null)
                {
                    result = _ptrisIcaFileInMemoryEnabledHandler();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Intentionally eating the exception here. It doesn't matter for our purposes.
                return result;
            }
        }

        /// <summary>
        /// Follows the same shape as isIcaFileInMemoryEnabled: off unless the DLL is bound and
        /// reports true.
        /// </summary>
        public bool isSendNetworkInfoToCASEnabled()
        {
            bool result = false;
            try
            {
                if (_ptrisSendNetworkInfoToCASEnabledHandler != null)
                {
                    result = _ptrisSendNetworkInfoToCASEnabledHandler();
                }
                return result;
            }
            catch (Exception ex)
            {
                return result;
            }
        }

        /// <summary>
        /// Defaults to true like most checks. Returning from inside the try gives the same result
        /// as returning after it.
        /// </summary>
        public bool isTokenStoringEnabled()
        {
            bool result = true;

            try
            {
                if (_ptrisTokenStoringEnabledHandler != null)
                {
                    result = _ptrisTokenStoringEnabledHandler();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Intentionally eating the exception here. It doesn't matter for our purposes.
                return result;
            }
        }

        public bool isHTTPRedirectionEnabled()
        {
            bool result = true;

            try
            {
                if (_ptrisHTTPRedirectionEnabledHandler != null)
                {
                    result = _ptrisHTTPRedirectionEnabledHandler();
                }
            }
            catch
            {
            }
            return result;
        }

        public bool isUserAgentControllerEnabled()
        {
            bool result = true;

            try
            {
                if (_ptrisUserAgentControllerEnabledHandler != null)
                {
                    result = _ptrisUserAgentControllerEnabledHandler();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Intentionally eating the exception here. It doesn't matter for our purposes.
                return result;
            }
        }

        public bool isProxyAuthUIEnabled()
        {
            bool result = true;

            try
            {
                if (_ptrisProxyAuthUIEnabledHandler != null)
                {
                    result = _ptrisProxyAuthUIEnabledHandler();
                }
            }
            catch(Exception ex)
            {
            }
            return result;
        }

        /// <summary>
        /// With no DLL bound, this returns "" and FeatureFlagStatus keeps its prior value. The
        /// status is overwritten only when the native call returns.
        /// </summary>
        public string getFeatureFlagStringValue(string strFeatureKey, ref FEATURE_FLAG_STATUS FeatureFlagStatus)
        {
            const int defaultsize = 256;
            // The builder's capacity of 256 is the same number passed as FlagValSize, the limit
            // the native side writes within.
            StringBuilder strBuildFlagValue = new StringBuilder(defaultsize);

            try
            {
                if (_ptrgetFeatureFlagStringValueHandler != null)
                {
                    StringBuilder strFlagKey = new StringBuilder(strFeatureKey);
                    FeatureFlagStatus = _ptrgetFeatureFlagStringValueHandler(strFlagKey, strBuildFlagValue, defaultsize);
                }
            }
            catch
            {
            }

            // If the native call never ran or threw, the builder is still empty and "" comes back.
            return strBuildFlagValue.ToString();
        }

        /// <summary>
        /// Returns 0 when unbound or on an exception. Callers have to use FeatureFlagStatus, not
        /// the value, to tell a stored 0 from a missing flag.
        /// </summary>
        public int getFeatureFlagDwordValue(string strFeatureKey, ref FEATURE_FLAG_STATUS FeatureFlagStatus)
        {
            int dwRetVal = 0;

            try
            {
                if (_ptrgetFeatureFlagDwordValueHandler != null)
                {
                    StringBuilder strFlagKey = new StringBuilder(strFeatureKey);
                    dwRetVal = _ptrgetFeatureFlagDwordValueHandler(strFlagKey, ref FeatureFlagStatus);
                }
            }
            catch
            {
            }
            return dwRetVal;
        }

        #endregion public Functions
    }

}
