using System;
using System.Globalization;
using System.IO;
using G11nSDK;
using SentryCrashReportingHelper;

/// <summary>
/// Uses the three libraries as a calling program does: formats the message given in the culture
/// given, prints the feature-flag switches, then starts crash reporting and sends the message.
/// Usage: mono Example.exe MESSAGE [CULTURE]
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        CultureInfo culture = args.Length > 1 ? CultureInfo.GetCultureInfo(args[1]) : CultureInfo.CurrentCulture;
        string message = G11nFormatter.FormatMAString(args[0], culture);
        Console.WriteLine(message);

        var flags = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper.GetFeatureFlagHelper();
        Console.WriteLine("Flag library loaded: " + flags.Init(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Receiver")));
        var switches = new (string, Func<bool>)[]
        {
            ("AuthmanLite", flags.isAuthmanLiteEnabled),
            ("LongLivedToken", flags.isLongLivedTokenEnabled),
            ("ConnectionLease", flags.isConnectionLeaseEnabled),
            ("SentryCrashReporting", flags.isSentryCrashReportingEnabled),
            ("IcaFileInMemory", flags.isIcaFileInMemoryEnabled),
            ("SendNetworkInfoToCAS", flags.isSendNetworkInfoToCASEnabled),
            ("TokenStoring", flags.isTokenStoringEnabled),
            ("HTTPRedirection", flags.isHTTPRedirectionEnabled),
            ("UserAgentController", flags.isUserAgentControllerEnabled),
            ("ProxyAuthUI", flags.isProxyAuthUIEnabled),
        };
        foreach (var (name, isEnabled) in switches)
        {
            Console.WriteLine(name + ": " + (isEnabled() ? "on" : "off"));
        }

        new SentryCrashReporting().InitCrashReporting();
        SentryCrashReporting.AddBreadCrumb("Message formatted", "example", SentryCrashReporting.BreadcrumbLevel.Info);
        SentryCrashReporting.CaptureMessage(message);
        // Lets the SDK try to send what it queued before the program ends.
        Sentry.SentrySdk.Close();
    }
}
