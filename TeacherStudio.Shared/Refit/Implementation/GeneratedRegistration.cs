using System.Reflection;
using System.Runtime.CompilerServices;
using DrateTo.CrossPlatform.Services;

namespace Refit.Implementation;

// Refit 16 looks a generated client up as Refit.Implementation.Generated{AssemblyName}+{Namespace}{Interface},
// while the checked-in Generated.cs still uses the older name Refit.Implementation.Generated+…, so
// RestService.For would not find it. This registers the checked-in clients with Refit instead; Refit
// runs module initializers of the interface's assembly before it looks for generated clients.
internal static class GeneratedRegistration
{
#pragma warning disable CA2255 // stands in for the registration the Refit generator would emit
    [ModuleInitializer]
#pragma warning restore CA2255
    internal static void Register()
    {
        Register(typeof(IGoogleCalendarApi));
        Register(typeof(IOneNoteApi));
        Register(typeof(IOutlookApi));
    }

    static void Register(Type refitInterfaceType)
    {
        // The nested client classes are private, so they are found by name: e.g.
        // DrateToCrossPlatformServicesIOutlookApi for DrateTo.CrossPlatform.Services.IOutlookApi.
        var client = typeof(Generated).GetNestedType(refitInterfaceType.Namespace!.Replace(".", "") + refitInterfaceType.Name, BindingFlags.NonPublic)!;
        RestService.RegisterGeneratedFactory(refitInterfaceType, (httpClient, requestBuilder) => Activator.CreateInstance(client, httpClient, requestBuilder)!);
    }
}
