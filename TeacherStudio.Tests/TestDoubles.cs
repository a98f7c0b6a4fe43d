using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Tests;

// Test doubles for the platform services the code under test takes; the folder is a fresh
// temporary one per instance.
class TempFolderStorage : IStorageService, IStorageFolderWrapper
{
    public string Path { get; } = Directory.CreateTempSubdirectory("ts-test").FullName;

    public Task<IStorageFolderWrapper> GetLocalFolder() => Task.FromResult<IStorageFolderWrapper>(this);
    public Task<bool> FileExists(string name) => Task.FromResult(File.Exists(System.IO.Path.Combine(Path, name)));

    public Task<IStorageFileWrapper> GetFileAsync(string name)
    {
        var path = System.IO.Path.Combine(Path, name);
        if (!File.Exists(path)) throw new FileNotFoundException(path);
        return Task.FromResult<IStorageFileWrapper>(new TempFile(path));
    }

    public Task<IStorageFileWrapper> CreateFileAsync(string name, CreationCollisionOption option)
    {
        var path = System.IO.Path.Combine(Path, name);
        File.WriteAllText(path, "");
        return Task.FromResult<IStorageFileWrapper>(new TempFile(path));
    }

    record TempFile(string Path) : IStorageFileWrapper
    {
        public Task<ulong> GetSizeAsync() => Task.FromResult((ulong)new FileInfo(Path).Length);
        public Task<string> ReadTextAsync() => File.ReadAllTextAsync(Path);
        public Task WriteTextAsync(string text) => File.WriteAllTextAsync(Path, text);
        public Task DeleteAsync() { File.Delete(Path); return Task.CompletedTask; }
    }
}

class FixedDevice : IDeviceService, INetworkService, IPlatformService
{
    public string GetMachineId() => "test-machine";
    public bool IsNetworkAvailable() => true;
    public bool IsUWP => false;
    public string PlatformName => "Linux";
}
