using DrateTo.CrossPlatform;
using Microsoft.AspNetCore.Builder;

namespace TeacherStudio.Tests;

/// <summary>
/// stubs/CloudServer on a free port of this machine, keeping its files in a fresh folder, with the
/// outside addresses pointed at it until it is disposed.
/// </summary>
sealed class LocalCloud : IAsyncDisposable
{
    readonly string _outsideHost = Environment.GetEnvironmentVariable(OutsideAddress.Variable);

    public string Folder { get; } = Directory.CreateTempSubdirectory("ts-cloud").FullName;
    public WebApplication Server { get; private set; }

    public static async Task<LocalCloud> Start()
    {
        var cloud = new LocalCloud();
        cloud.Server = CloudServer.Server.Create(["--urls", "http://127.0.0.1:0", "--folder", cloud.Folder]);
        await cloud.Server.StartAsync();
        Environment.SetEnvironmentVariable(OutsideAddress.Variable, new Uri(cloud.Server.Urls.Single()).Authority);
        return cloud;
    }

    /// <summary>
    /// What a browser does with the sign-in page: the address it is redirected to, which App's
    /// OpenUri activation hands to ContinueBrowserLogin.
    /// </summary>
    public static async Task<Uri> SignIn(Uri authorize)
    {
        using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        return (await browser.GetAsync(OutsideAddress.Redirect(authorize))).Headers.Location;
    }

    public async ValueTask DisposeAsync()
    {
        Environment.SetEnvironmentVariable(OutsideAddress.Variable, _outsideHost);
        await Server.DisposeAsync();
    }
}
