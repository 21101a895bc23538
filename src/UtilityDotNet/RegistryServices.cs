using Microsoft.Win32;

namespace UtilityDotNet
{
    /// <summary>
    /// The registry hives that callers can open keys from; the values are those of RegistryHive.
    /// </summary>
    public enum RegistryBase
    {
        LocalMachine = RegistryHive.LocalMachine
    }

    public class RegistryServices
    {
        /// <summary>
        /// Opens the key read-only. Returns null when the key is not there.
        /// </summary>
        public RegistryKey OpenSubKey(string path, RegistryBase registryBase)
        {
            return RegistryKey.OpenBaseKey((RegistryHive)registryBase, RegistryView.Default).OpenSubKey(path);
        }

        /// <summary>
        /// Reads a flag stored as the string "true"/"false" or as a DWORD 0/1. defaultValue is used
        /// when the key is null or has no such value. closeKey closes the key after reading, for
        /// callers that hand over a key they do not dispose themselves.
        /// </summary>
        public bool GetBoolValue(RegistryKey key, string valueName, string defaultValue, bool closeKey)
        {
            object value = key?.GetValue(valueName) ?? defaultValue;
            if (closeKey)
            {
                key?.Close();
            }
            if (value is int dword)
            {
                return dword != 0;
            }
            bool.TryParse(value.ToString(), out bool result);
            return result;
        }
    }
}
