using Microsoft.Win32;
using System.Diagnostics;
using System.Reflection;

namespace UtilityDotNet
{
    /// <summary>
    /// Reads what the installer records about this installation under the install key in HKLM.
    /// </summary>
    public class CWAHelper
    {
        private const string branchNameValue = "BranchName";
        private const string clientIdValue = "ClientId";

        /// <summary>
        /// The file version of the running program's entry assembly.
        /// </summary>
        public string GetAppVersionForWindows()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
        }

        /// <summary>
        /// An internal build records the branch it was built from. branchName is left as it is
        /// when no branch is recorded.
        /// </summary>
        public void CheckIfInternalData(ref string branchName)
        {
            string recordedBranch = GetInstallValue(branchNameValue);
            if (recordedBranch != null)
            {
                branchName = recordedBranch;
            }
        }

        /// <summary>
        /// Returns "" when no client id is recorded.
        /// </summary>
        public string GetClientIdForWindows()
        {
            return GetInstallValue(clientIdValue) ?? string.Empty;
        }

        private string GetInstallValue(string valueName)
        {
            using (RegistryKey key = new RegistryServices().OpenSubKey(FeatureFlagDotNetHelper.FeatureFlagDotNetHelper.CWARegistryLocation, RegistryBase.LocalMachine))
            {
                return key?.GetValue(valueName)?.ToString();
            }
        }
    }
}
