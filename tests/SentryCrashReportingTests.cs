/*
 * Checks SentryCrashReporting against the Sentry SDK: which registry policy values or flag-file
 * settings keep it off, and what release, environment, tags, user and breadcrumbs its events
 * carry. Each test starts with the flag file switching crash reporting on and the install key
 * pointing at the output folder; Dispose undoes both. The SDK is closed before and after each
 * test, so no client from another test is still enabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Sentry;
using Sentry.Protocol;
using SentryCrashReportingHelper;
using Xunit;
using Flags = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper;

public class SentryCrashReportingTests : IDisposable
{
    private const string policyKey = @"SOFTWARE\Policies\Obrotro\ICA Client\Compliance\Disable3rdPartyData";
    /// <summary>
    /// xUnit creates a new instance for every test, so each test gets its own flag file and install
    /// value.
    /// </summary>
    private readonly FlagFile flagFile = new FlagFile("SentryCrashReporting=1\n");
    // An installation records its folder under the install key; the flag helper is found there.
    private readonly RegistryValue installFolder = new RegistryValue(Registry.LocalMachine, Flags.CWARegistryLocation, Flags.CWALaunchLocation, FlagFile.InstallFolder);

    public SentryCrashReportingTests()
    {
        // Closing first means IsEnabled reflects only this test's InitCrashReporting.
        SentrySdk.Close();
    }

    public void Dispose()
    {
        SentrySdk.Close();
        flagFile.Dispose();
        installFolder.Dispose();
    }

    /// <summary>Starts crash reporting and returns the events that the SDK then builds.</summary>
    private static List<SentryEvent> StartAndObserve()
    {
        new SentryCrashReporting().InitCrashReporting();
        var events = new List<SentryEvent>();
        // The processor goes on the scope after Init and records each event captured from then on.
        SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(e => { events.Add(e); return e; }));
        return events;
    }

    [Fact]
    public void PolicyOrSwitchKeepsCrashReportingOff()
    {
        // The policy counts as set whether it is stored as the string "true" or as the DWORD 1.
        foreach (object disableSend in new object[] { "true", 1 })
        {
            using (new RegistryValue(Registry.LocalMachine, policyKey, "DisableSend", disableSend))
            {
                new SentryCrashReporting().InitCrashReporting();
                Assert.False(SentrySdk.IsEnabled);
            }
        }
        // With no policy value, a flag file that sets the switch to 0 is enough to keep the SDK
        // off.
        flagFile.Write("SentryCrashReporting=0\n");
        new SentryCrashReporting().InitCrashReporting();
        Assert.False(SentrySdk.IsEnabled);
    }

    [Fact]
    public void EventsCarryReleaseEnvironmentTagsUserAndBreadcrumbs()
    {
        // These install values become the branch tag and the user id on every event.
        using (new RegistryValue(Registry.LocalMachine, Flags.CWARegistryLocation, "BranchName", "feature/x"))
        using (new RegistryValue(Registry.LocalMachine, Flags.CWARegistryLocation, "ClientId", "client-42"))
        {
            List<SentryEvent> events = StartAndObserve();
            Assert.True(SentrySdk.IsEnabled);
            SentryCrashReporting.AddBreadCrumb("before", "test", SentryCrashReporting.BreadcrumbLevel.Warning);
            SentryCrashReporting.CaptureMessage("hello");
            SentryCrashReporting.CaptureException(new InvalidOperationException("boom"));

            Assert.Equal(2, events.Count);
            Assert.Equal("hello", events[0].Message);
            Assert.Equal("boom", events[1].Exception.Message);
            Assembly entry = Assembly.GetEntryAssembly();
            foreach (SentryEvent e in events)
            {
                Assert.Equal("Development", e.Environment);
                // Release is the entry assembly's file version, the same value that
                // CWAHelper.GetAppVersionForWindows returns.
                Assert.Equal(FileVersionInfo.GetVersionInfo(entry.Location).FileVersion, e.Release);
                Assert.Equal(entry.GetName().Name, e.Tags["process"]);
                Assert.Equal("feature/x", e.Tags["branch"]);
                Assert.Equal("client-42", e.User.Id);
                // The breadcrumb was added before both captures, so it appears exactly once on
                // each event.
                Breadcrumb breadcrumb = e.Breadcrumbs.Single();
                Assert.Equal("before", breadcrumb.Message);
                Assert.Equal(BreadcrumbLevel.Warning, breadcrumb.Level);
            }
        }
    }

    [Fact]
    public void TheBranchChoosesTheEnvironment()
    {
        // master gives Master, a release/ branch or no recorded branch gives Production, and
        // feature/ and bugfix/ branches give Development, even when the name contains master.
        var environments = new Dictionary<string, string>
        {
            ["feature/master-x"] = "Development",
            ["bugfix/y"] = "Development",
            ["master"] = "Master",
            ["release/1"] = "Production",
            [""] = "Production",
        };
        foreach (var branch in environments)
        {
            // An empty key means no BranchName value is written; a using statement accepts the
            // null.
            using (branch.Key == "" ? null : new RegistryValue(Registry.LocalMachine, Flags.CWARegistryLocation, "BranchName", branch.Key))
            {
                List<SentryEvent> events = StartAndObserve();
                SentryCrashReporting.CaptureMessage("hello");
                Assert.Equal(branch.Value, events.Single().Environment);
            }
        }
    }
}
