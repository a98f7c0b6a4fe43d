using DrateTo.Logging.Services;
using System;

namespace TeacherStudio.Services
{
    public static class SentryInitializer
    {
        public static void Init(string dsn)
        {
            Init(dsn, delegate (Sentry.SentryOptions options) { });
        }

        public static void InitNative(string dsn, Action<Sentry.SentryOptions> setOptions)
        {
            Init(dsn, setOptions);
        }
        
        public static void Init(string dsn, Action<Sentry.SentryOptions> setOptions)
        {
            Sentry.SentrySdk.Init(options =>
                {
                    // A Sentry Data Source Name (DSN) is required.
                    // See https://docs.sentry.io/product/sentry-basics/dsn-explainer/
                    // TEACHERSTUDIO_OUTSIDE_HOST sends the reports to that host instead.
                    options.Dsn = Uri.TryCreate(dsn, UriKind.Absolute, out var dsnUri) ? DrateTo.CrossPlatform.OutsideAddress.Redirect(dsnUri).ToString() : dsn;

                    // Use debug mode if you want to see what the SDK is doing.
                    // Debug messages are written to stdout with Console.Writeline,
                    // and are viewable in your IDE's debug console or with 'adb logcat', etc.
                    // This option is not recommended when deploying your application.
                    options.Debug = false;

                    // Sentry uses Session Tracking to determine the Crash Free Users and Sessions vitals of your application.
                    // https://docs.sentry.io/product/releases/health/
                    options.AutoSessionTracking = true;

                    // Every transaction and profile is sampled. These rates apply unless the
                    // caller's setOptions lowers them.
                    options.TracesSampleRate = 1.0;

                    options.ProfilesSampleRate = 1.0;

                    // Global mode keeps one scope for the whole process, which suits a single-user
                    // desktop app.
                    options.IsGlobalModeEnabled = true;

                    options.AddEventProcessor(new SentryRuntimeEventProcessor());

                    options.SetBeforeBreadcrumb((breadcrumb, sentryHint) =>
                    {
                        // HTTP breadcrumbs whose URL contains "graph" or "drive" are dropped,
                        // which also catches unrelated URLs holding those words. Returning null
                        // discards the breadcrumb.
                        if (breadcrumb.Type == "http" && breadcrumb.Data != null && breadcrumb.Data.TryGetValue("url", out var urlValue))
                        {
                            var url = urlValue as string;
                            if ((url?.Contains("graph") == true) || (url?.Contains("drive") == true))
                            {
                                // Skip HTTP breadcrumbs related to onedrive
                                return null;
                            }
                        }
                        return breadcrumb;
                    });

                    // Other Sentry options can be set here.
                    setOptions(options);


                });
        }
    }
}
