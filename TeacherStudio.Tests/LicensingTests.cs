using System.Net;
using DrateTo.CrossPlatform;
using DrateTo.TeacherStudio.Licensing;
using Newtonsoft.Json;
using Xunit;

namespace TeacherStudio.Tests;

[Collection("HOME")] // sets the outside host, as the cloud sync tests do
public class LicensingTests
{
    static TeacherStudioLicenseService CreateService(TempFolderStorage storage)
    {
        var device = new FixedDevice();
        // One FixedDevice fills all three device parameters, which gives a fixed machine identity.
        return new TeacherStudioLicenseService(storage, device, device, device, null, null, null);
    }

    [Fact]
    public async Task CheckLicense_RefusesMissingAndTamperedFiles()
    {
        var storage = new TempFolderStorage();
        var service = CreateService(storage);

        var missing = await service.CheckLicense();
        Assert.False(missing.IsSuccessful);
        Assert.Equal(LicenseError.FileNotFound, missing.Error);

        var license = new PersonalLicense
        {
            CustomerName = "A Teacher", LicenseKey = "KEY", MachineId = "test-machine",
            ExpirationDate = DateTime.UtcNow.AddYears(1), State = LicenseState.Active,
            ValidationKey = "0123456789abcdef0123456789abcdef",
        };
        // The service reads its licence from the file "l" in storage. This hand-written file
        // carries an arbitrary ValidationKey, which the check rejects as TamperedFile.
        File.WriteAllText(Path.Combine(storage.Path, "l"), JsonConvert.SerializeObject(license));

        var tampered = await service.CheckLicense();
        Assert.False(tampered.IsSuccessful);
        Assert.Equal(LicenseError.TamperedFile, tampered.Error);
    }

    [Fact]
    public async Task ActivateMachine_ServerRefusal_IsAFailedActivation()
    {
        using var listener = new HttpListener();
        // A random port makes a clash with another listener less likely, though not impossible.
        var port = Random.Shared.Next(20000, 60000);
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        // The listener answers exactly one request with 403 and a body. It returns the path so the
        // route can be checked.
        var answered = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            var path = context.Request.Url!.AbsolutePath;
            context.Response.StatusCode = 403;
            // Disposing the writer closes the output stream, which sends the response.
            using (var writer = new StreamWriter(context.Response.OutputStream)) writer.Write("refused");
            return path;
        });

        // This points the service at the local listener. The finally block clears it so later
        // tests use the normal host.
        Environment.SetEnvironmentVariable(OutsideAddress.Variable, $"127.0.0.1:{port}");
        try
        {
            var response = await CreateService(new TempFolderStorage()).ActivateMachine("A Teacher", "KEY");

            Assert.False(response.IsSuccessful);
            Assert.Equal(HttpStatusCode.Forbidden, response.ErrorCode);
            // The status and body of the refusal pass through unchanged.
            Assert.Equal("refused", response.ErrorMessage);
            Assert.Equal("/api/ActivateMachine", await answered);
        }
        finally
        {
            Environment.SetEnvironmentVariable(OutsideAddress.Variable, null);
        }
    }
}
