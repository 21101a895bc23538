/*
 * Sets up Sentry crash reporting for the process unless a machine policy value or the native
 * feature flag turns it off. It also wraps the SDK's capture and breadcrumb calls in static
 * helpers. InitCrashReporting has to run first: it loads the flag DLL, checks both switches, then
 * initializes the SDK and tags the scope with process, branch and client id.
 */
using Microsoft.Win32;
using Sentry;
using Sentry.Protocol;
using System;
using System.Diagnostics;
using System.Reflection;
using UtilityDotNet;

namespace SentryCrashReportingHelper
{
    public class SentryCrashReporting
    {
        const string dsn = "https://PUBLIC_KEY@o000000.ingest.sentry.io/PROJECT_ID";
        private CWAHelper cwaHelper;
        private RegistryServices registryServices;
        IDisposable sentrySDK = null;
        string branchName = string.Empty;
        /// <summary>
        /// Shared singleton, fetched when this class is first used. The Init("") call below binds
        /// it for every other user of the same instance.
        /// </summary>
        public static FeatureFlagDotNetHelper.FeatureFlagDotNetHelper ldFeatureFlagHelper = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper.GetFeatureFlagHelper();

        #region Constant Values

        private const string disableThirdPartyRegPath = @"SOFTWARE\Policies\Obrotro\ICA Client\Compliance\Disable3rdPartyData";
        private const string disableThirdPartyKey = "DisableSend";
        private const string productionEnvironment = "Production";
        private const string masterEnvironment = "Master";
        private const string developmentEnvironment = "Development";

        #endregion Constant Values

        public enum BreadcrumbLevel
        {
            Debug = -1,
            Info = 0,
            Warning = 1,
            Error = 2,
            Critical = 3
        }

        public SentryCrashReporting() {
            cwaHelper = new CWAHelper();
            registryServices = new RegistryServices();
        }

        public void InitCrashReporting()
        {
            // Loads the flag DLL before IsSentryDisabled reads it. If loading fails, the flag
            // check falls back to true, so only the policy value can disable reporting.
            ldFeatureFlagHelper.Init("");
            if (!IsSentryDisabled())
            {
                sentrySDK = SentrySdk.Init(options =>
                {
                    options.Dsn = new Dsn(dsn);
                    options.Release = cwaHelper.GetAppVersionForWindows();
                    options.Debug = true;
                    // branchName is filled inside this options callback and read again for the
                    // scope tag. Example: "bugfix/x" gives Development, "master" gives Master, and
                    // "release/2" gives Production. feature and bugfix are tested first, so
                    // "feature-from-master" is Development.
                    cwaHelper.CheckIfInternalData(ref branchName);
                    if (branchName.Contains("feature") || branchName.Contains("bugfix"))
                    {
                        options.Environment = developmentEnvironment;
                    }
                    else if (branchName.Contains("master"))
                    {
                        options.Environment = masterEnvironment;
                    }
                    else
                    {
                        options.Environment = productionEnvironment;
                    }
                    options.AttachStacktrace = true;
                    options.ShutdownTimeout = TimeSpan.FromSeconds(10);
                });
                SentrySdk.ConfigureScope(scope =>
                {
                    scope.SetTag("process", Assembly.GetEntryAssembly().GetName().Name);
                    scope.SetTag("branch", branchName);
                    scope.User = new User
                    {
                        Id = cwaHelper.GetClientIdForWindows()
                    };
                });
            }
        }

        private bool IsSentryDisabled()
        {
            RegistryKey registryKeyBasePath = registryServices.OpenSubKey(disableThirdPartyRegPath, RegistryBase.LocalMachine);
            bool isSentryDisabled = registryServices.GetBoolValue(registryKeyBasePath, disableThirdPartyKey, "false", true);

            // The feature flag is consulted only when the policy value leaves reporting on.
            if(!isSentryDisabled)
            {
                isSentryDisabled = !ldFeatureFlagHelper.isSentryCrashReportingEnabled();
            }
            return isSentryDisabled;
        }

        /// <summary>
        /// These statics do not check IsSentryDisabled; they call SentrySdk directly.
        /// </summary>
        public static void CaptureException(Exception e)
        {
            SentrySdk.CaptureException(e);
        }

        public static void CaptureMessage(string msg)
        {
            SentrySdk.CaptureMessage(msg, SentryLevel.Info);
        }

        public static void AddBreadCrumb(string msg, string cat, BreadcrumbLevel lvl)
        {
            // Converted by number, so each value here must keep the number of the matching Sentry
            // level.
            SentrySdk.AddBreadcrumb(msg, cat, null, null, (Sentry.Protocol.BreadcrumbLevel)lvl);
        }
    }
}
