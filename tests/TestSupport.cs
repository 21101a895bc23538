using System;
using System.IO;
using Microsoft.Win32;

/// <summary>
/// FeatureFlagDotNetHelper is a process-wide singleton that stays bound once loaded, so a test of
/// loading runs in a new AppDomain, where nothing has bound it yet. The domain's own folder is an
/// empty one, with no library beside it, unless the test asks for the output folder; its
/// assemblies load from the output folder either way.
/// </summary>
public class FreshDomain : MarshalByRefObject
{
    public static void Run(Action test, bool besideTheLibrary = false)
    {
        string appFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        AppDomain domain = AppDomain.CreateDomain("fresh", null, new AppDomainSetup { ApplicationBase = besideTheLibrary ? FlagFile.InstallFolder : appFolder, PrivateBinPath = FlagFile.InstallFolder });
        try
        {
            ((FreshDomain)domain.CreateInstanceAndUnwrap(typeof(FreshDomain).Assembly.FullName, typeof(FreshDomain).FullName)).Invoke(test);
        }
        finally
        {
            AppDomain.Unload(domain);
            Directory.Delete(appFolder, true);
        }
    }

    public void Invoke(Action test)
    {
        string currentFolder = Environment.CurrentDirectory;
        string tempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // An empty folder whose parent has no Receiver/, so the relative fallbacks find nothing.
        Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(tempFolder, "cwd")).FullName;
        try
        {
            test();
        }
        catch (Exception e)
        {
            // Assertion exceptions cannot cross the domain boundary; their text can.
            throw new Exception(e.ToString());
        }
        finally
        {
            Environment.CurrentDirectory = currentFolder;
            Directory.Delete(tempFolder, true);
        }
    }
}

/// <summary>
/// Sets a registry value for a test; Dispose puts back the old value, or deletes the keys it made.
/// </summary>
public sealed class RegistryValue : IDisposable
{
    private readonly RegistryKey hive;
    private readonly string path, name, createdKey;
    private readonly object oldValue;

    public RegistryValue(RegistryKey hive, string path, string name, object value)
    {
        this.hive = hive;
        this.path = path;
        this.name = name;
        string[] parts = path.Split('\\');
        for (int i = 1; i <= parts.Length && createdKey == null; i++)
        {
            string prefix = string.Join("\\", parts, 0, i);
            using (RegistryKey key = hive.OpenSubKey(prefix))
            {
                createdKey = key == null ? prefix : null;
            }
        }
        using (RegistryKey key = hive.CreateSubKey(path))
        {
            oldValue = key.GetValue(name);
            key.SetValue(name, value);
        }
    }

    public void Dispose()
    {
        if (createdKey != null)
        {
            hive.DeleteSubKeyTree(createdKey);
            return;
        }
        using (RegistryKey key = hive.OpenSubKey(path, true))
        {
            if (oldValue == null)
                key.DeleteValue(name);
            else
                key.SetValue(name, oldValue);
        }
    }
}

/// <summary>
/// Writes the flag stand-in's flag file for a test; Dispose puts back what was there.
/// </summary>
public sealed class FlagFile : IDisposable
{
    /// <summary>The output folder, ending in a separator as the registry's InstallFolder does.</summary>
    public static readonly string InstallFolder = Path.GetDirectoryName(typeof(FlagFile).Assembly.Location) + "/";
    public static readonly string ReceiverFolder = InstallFolder + "Receiver";
    private static readonly string path = Path.Combine(ReceiverFolder, "FeatureFlags.txt");
    private readonly string oldText = File.Exists(path) ? File.ReadAllText(path) : null;

    public FlagFile(string text)
    {
        Write(text);
    }

    public void Write(string text)
    {
        File.WriteAllText(path, text);
    }

    public void Dispose()
    {
        if (oldText == null)
            File.Delete(path);
        else
            File.WriteAllText(path, oldText);
    }
}
