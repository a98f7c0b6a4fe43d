using DrateTo.ServiceInterfaces;
using TeacherStudio.Avalonia.Services;

namespace TeacherStudio.Tests;

// Test doubles for the platform services the code under test takes; the folder is a fresh
// temporary one per instance and serves as local, temporary and downloads folder.
class TempFolderStorage : AvaloniaStorageService
{
    public TempFolderStorage() : base(null, null)
    {
    }

    public string Path { get; } = Directory.CreateTempSubdirectory("ts-test").FullName;

    public override string GetLocalFolderPath() => Path;
    protected override string GetTemporaryFolderPath() => Path;
    public override Task<string> GetFolderInDownloads(string subFolder) => Task.FromResult(Path);
}

class FixedDevice : IDeviceService, INetworkService, IPlatformService
{
    public string GetMachineId() => "test-machine";
    public bool IsNetworkAvailable() => true;
    public bool IsUWP => false;
    public bool IsAndroid => false;
    public bool IsiOs => false;
    public bool IsMacOs => false;
    public bool IsApple => false;
    public bool IsXF => false;
    public bool IsDesktop => true;
    public bool IsMobile => false;
    public string PlatformName => "Linux";
}
