using System.Net.Http;
using System.Runtime.CompilerServices;
using DrateTo.TeacherStudio.Licensing;

namespace Refit.Implementation;

// The Refit client of ITeacherStudioLicenseApi, written in the form of the generator's output in
// 001's Refit/Implementation/Generated.cs, which has none for this interface; registered with Refit
// like the clients there.
[global::CrossPlatformRefitInternalGenerated.Preserve]
internal sealed class TeacherStudioLicenseApiClient : ITeacherStudioLicenseApi
{
#pragma warning disable CA2255 // stands in for the registration the Refit generator would emit
    /// <summary>
    /// A module initializer runs once, when the assembly loads and before any of its code, so the
    /// factory is in place before Refit is asked for this interface.
    /// </summary>
    [ModuleInitializer]
#pragma warning restore CA2255
    internal static void Register() =>
        RestService.RegisterGeneratedFactory(typeof(ITeacherStudioLicenseApi), (client, requestBuilder) => new TeacherStudioLicenseApiClient(client, requestBuilder));

    public HttpClient Client { get; }
    readonly IRequestBuilder requestBuilder;

    public TeacherStudioLicenseApiClient(HttpClient client, IRequestBuilder requestBuilder)
    {
        Client = client;
        this.requestBuilder = requestBuilder;
    }

    public Task<string> ActivateMachine(MachineRequest machineRequest)
    {
        // The array's order must match the parameter types passed beside it and the interface's
        // parameter order.
        var arguments = new object[] { machineRequest };
        // Refit finds the method by this name and these parameter types. A rename or a signature
        // change in the interface breaks only at run time, and the cast must match the declared
        // return type.
        return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("ActivateMachine", new Type[] { typeof(MachineRequest) })(Client, arguments);
    }

    public Task<string> DeactivateMachine(MachineRequest machineRequest)
    {
        var arguments = new object[] { machineRequest };
        return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("DeactivateMachine", new Type[] { typeof(MachineRequest) })(Client, arguments);
    }

    public Task<HttpResponseMessage> GetSubscriptionInfo(string email, string licenseKey)
    {
        var arguments = new object[] { email, licenseKey };
        return (Task<HttpResponseMessage>)requestBuilder.BuildRestResultFuncForMethod("GetSubscriptionInfo", new Type[] { typeof(string), typeof(string) })(Client, arguments);
    }

    public Task<HttpResponseMessage> GenerateLicense(string name, string licenseKey, string machineId, string os)
    {
        var arguments = new object[] { name, licenseKey, machineId, os };
        return (Task<HttpResponseMessage>)requestBuilder.BuildRestResultFuncForMethod("GenerateLicense", new Type[] { typeof(string), typeof(string), typeof(string), typeof(string) })(Client, arguments);
    }
}
