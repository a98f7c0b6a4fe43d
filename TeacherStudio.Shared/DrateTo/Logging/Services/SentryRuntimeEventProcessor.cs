using System.Runtime.InteropServices;
using Sentry;
using Sentry.Extensibility;

namespace DrateTo.Logging.Services;

/// <summary>
/// Tags every Sentry event with the .NET runtime and the platform it runs on.
/// </summary>
public class SentryRuntimeEventProcessor : ISentryEventProcessor
{
    public SentryEvent? Process(SentryEvent @event)
    {
        @event.SetTag("runtime", RuntimeInformation.FrameworkDescription);
        @event.SetTag("runtime.identifier", RuntimeInformation.RuntimeIdentifier);
        return @event;
    }
}
