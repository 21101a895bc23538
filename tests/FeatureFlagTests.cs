/*
 * Checks the flag helper from outside: what its queries return when its library cannot load, where
 * Init looks for that library, and what the queries read from the flag file that FlagFile writes
 * into the Receiver folder. Tests that need Init to fail, or to bind for the first time, run
 * inside FreshDomain, because once the helper is loaded in a domain it stays bound there. The
 * other tests load it in the test domain from the Receiver folder and then rewrite the flag file
 * between queries.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Xunit;
using Flags = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper;
using Status = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper.FEATURE_FLAG_STATUS;

public class FeatureFlagTests
{
    [Fact]
    public void WithoutTheLibraryEveryQueryGivesItsFallback()
    {
        // Runs in a new domain whose current folder is an empty temporary one, so Init finds no
        // library there or in any relative fallback.
        FreshDomain.Run(() =>
        {
            Flags helper = Flags.GetFeatureFlagHelper();
            // Init returns false when no library loads, and the queries below still answer without
            // throwing.
            Assert.False(helper.Init(Environment.CurrentDirectory));
            // With no library, eight of the ten named switches fall back to on; IcaFileInMemory
            // and SendNetworkInfoToCAS fall back to off.
            Assert.True(helper.isAuthmanLiteEnabled() && helper.isLongLivedTokenEnabled() && helper.isConnectionLeaseEnabled() && helper.isSentryCrashReportingEnabled()
                && helper.isTokenStoringEnabled() && helper.isHTTPRedirectionEnabled() && helper.isUserAgentControllerEnabled() && helper.isProxyAuthUIEnabled());
            Assert.False(helper.isIcaFileInMemoryEnabled() || helper.isSendNetworkInfoToCASEnabled());
            // status starts as FLAG_FOUND so that the last assertion shows the generic queries
            // leave it untouched when no library is loaded, even while they return false, "" and
            // 0.
            Status status = Status.FLAG_FOUND;
            Assert.False(helper.isFeatureEnabled("AuthmanLite", ref status));
            Assert.Equal("", helper.getFeatureFlagStringValue("AuthmanLite", ref status));
            Assert.Equal(0, helper.getFeatureFlagDwordValue("AuthmanLite", ref status));
            Assert.Equal(Status.FLAG_FOUND, status);
        });
    }

    [Fact]
    public void InitLoadsTheLibraryFromTheFolderGivenElseFromBesideTheProgram()
    {
        // A folder passed to Init is searched for the library, and the output folder's Receiver
        // subfolder holds it.
        FreshDomain.Run(() => Assert.True(Flags.GetFeatureFlagHelper().Init(FlagFile.ReceiverFolder)));
        // The current folder is not the program's and holds no library.
        FreshDomain.Run(() => Assert.True(Flags.GetFeatureFlagHelper().Init(Environment.CurrentDirectory)), besideTheLibrary: true);
    }

    [Fact]
    public void InitWithoutAFolderReadsTheInstallFolderFromHklmThenHkcu()
    {
        FreshDomain.Run(() =>
        {
            using (new RegistryValue(Registry.CurrentUser, Flags.CWARegistryLocation, Flags.CWALaunchLocation, FlagFile.InstallFolder))
            {
                // The HKLM value points at the empty current folder and is read before the HKCU
                // one, so Init fails.
                using (new RegistryValue(Registry.LocalMachine, Flags.CWARegistryLocation, Flags.CWALaunchLocation, Environment.CurrentDirectory + "/"))
                {
                    // An empty folder argument makes Init read the install folder from the
                    // registry.
                    Assert.False(Flags.GetFeatureFlagHelper().Init(""));
                }
                // With the HKLM value removed, the HKCU value that points at the output folder is
                // used; the failed Init above left nothing bound, so this one can still load in
                // the same domain.
                Assert.True(Flags.GetFeatureFlagHelper().Init(""));
            }
        });
        // An HKLM value alone, with no HKCU value, is enough for Init to find the library.
        FreshDomain.Run(() =>
        {
            using (new RegistryValue(Registry.LocalMachine, Flags.CWARegistryLocation, Flags.CWALaunchLocation, FlagFile.InstallFolder))
            {
                Assert.True(Flags.GetFeatureFlagHelper().Init(""));
            }
        });
    }

    [Fact]
    public void QueriesReturnWhatTheFlagFileHolds()
    {
        // Runs in the test domain, where a successful load stays bound for any later test that
        // loads the same way.
        Flags helper = Flags.GetFeatureFlagHelper();
        Assert.True(helper.Init(FlagFile.ReceiverFolder));
        // The file is written after Init and the queries still see it, so each query reads the
        // file rather than a copy taken at load time.
        using (new FlagFile("Enabled=1\nName=blue\nCount=42\nLong=" + new string('x', 300) + "\n"))
        {
            Status status = Status.FLAG_NOTFOUND;
            Assert.True(helper.isFeatureEnabled("Enabled", ref status));
            Assert.Equal(Status.FLAG_FOUND, status);
            // A missing flag reads as false and overwrites the FLAG_FOUND left by the query before
            // it with FLAG_NOTFOUND.
            Assert.False(helper.isFeatureEnabled("Missing", ref status));
            Assert.Equal(Status.FLAG_NOTFOUND, status);

            // status is reset before each group, so the FLAG_FOUND check proves that the query set
            // it.
            status = Status.FLAG_NOTFOUND;
            Assert.Equal("blue", helper.getFeatureFlagStringValue("Name", ref status));
            Assert.Equal(Status.FLAG_FOUND, status);
            // A 300-character value comes back cut to its first 255 characters.
            Assert.Equal(new string('x', 255), helper.getFeatureFlagStringValue("Long", ref status));
            Assert.Equal("", helper.getFeatureFlagStringValue("Missing", ref status));
            Assert.Equal(Status.FLAG_NOTFOUND, status);

            status = Status.FLAG_NOTFOUND;
            Assert.Equal(42, helper.getFeatureFlagDwordValue("Count", ref status));
            Assert.Equal(Status.FLAG_FOUND, status);
            Assert.Equal(0, helper.getFeatureFlagDwordValue("Missing", ref status));
            Assert.Equal(Status.FLAG_NOTFOUND, status);
        }
    }

    [Fact]
    public void EachNamedSwitchReadsItsOwnFlag()
    {
        Flags helper = Flags.GetFeatureFlagHelper();
        Assert.True(helper.Init(FlagFile.ReceiverFolder));
        // Maps each switch's flag-file name to its query, so the loop can show that no query reads
        // another switch's flag.
        var switches = new Dictionary<string, Func<bool>>
        {
            ["AuthmanLite"] = helper.isAuthmanLiteEnabled,
            ["LongLivedToken"] = helper.isLongLivedTokenEnabled,
            ["ConnectionLease"] = helper.isConnectionLeaseEnabled,
            ["SentryCrashReporting"] = helper.isSentryCrashReportingEnabled,
            ["IcaFileInMemory"] = helper.isIcaFileInMemoryEnabled,
            ["SendNetworkInfoToCAS"] = helper.isSendNetworkInfoToCASEnabled,
            ["TokenStoring"] = helper.isTokenStoringEnabled,
            ["HTTPRedirection"] = helper.isHTTPRedirectionEnabled,
            ["UserAgentController"] = helper.isUserAgentControllerEnabled,
            ["ProxyAuthUI"] = helper.isProxyAuthUIEnabled,
        };
        // Starts from an empty flag file; Dispose restores whatever file was there before.
        using (var flagFile = new FlagFile(""))
        {
            // Each pass replaces the whole file with a single flag set to 1, so exactly that
            // switch reads on and the other nine read off, including those that fall back to on
            // when no library is loaded.
            foreach (string on in switches.Keys)
            {
                flagFile.Write(on + "=1\n");
                foreach (var flagSwitch in switches)
                    Assert.True(flagSwitch.Value() == (flagSwitch.Key == on), flagSwitch.Key + " with only " + on + " on");
            }
        }
    }
}
