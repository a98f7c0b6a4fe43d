using DrateTo.ServiceInterfaces;
using Newtonsoft.Json;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Each entry is a file in the storage service's cache folder, named by its key; objects are kept
/// as JSON.
/// </summary>
public class FileCachingService : ICachingService
{
    private readonly IStorageService _storageService;

    public FileCachingService(IStorageService storageService)
    {
        _storageService = storageService;
    }

    public async Task<T> GetObject<T>(string key)
    {
        var text = await GetText(key);
        // A missing entry gives default(T): null for reference types, and 0 or false for value
        // types.
        return text == null ? default : JsonConvert.DeserializeObject<T>(text);
    }

    public Task InsertObject<T>(string key, T value) => InsertText(key, JsonConvert.SerializeObject(value));

    public Task<string> GetText(string key) => GetText(string.Empty, key);

    public Task InsertText(string key, string text) => InsertText(string.Empty, key, text);

    public async Task<string> GetText(string folder, string key)
    {
        // The key is used as the file name as it stands, so it must be a valid file name.
        var path = Path.Combine(await GetFolderPath(folder), key);
        return File.Exists(path) ? await File.ReadAllTextAsync(path) : null;
    }

    public async Task InsertText(string folder, string key, string text)
    {
        var folderPath = await GetFolderPath(folder);
        // Creates the folder and any missing parents; an existing folder is left as it is.
        Directory.CreateDirectory(folderPath);
        await File.WriteAllTextAsync(Path.Combine(folderPath, key), text);
    }

    public async Task Invalidate(string key)
    {
        // Deleting a key that has no file is not an error.
        File.Delete(Path.Combine(await GetFolderPath(string.Empty), key));
    }

    public async Task InvalidateAllStartingWith(string keyPrefix)
    {
        // Matches only files directly in the cache folder, so entries written under a named folder
        // are not removed.
        foreach (var file in Directory.GetFiles(await GetFolderPath(string.Empty), keyPrefix + "*"))
            File.Delete(file);
    }

    public async Task<long> GetSize()
    {
        // Sums the sizes of the files in the cache folder and in every subfolder.
        return new DirectoryInfo(await GetFolderPath(string.Empty)).GetFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
    }

    public async Task Clear()
    {
        var cache = new DirectoryInfo(await GetFolderPath(string.Empty));
        // Files go first, then each subfolder with its contents. The cache folder itself is kept.
        foreach (var file in cache.GetFiles())
            file.Delete();
        foreach (var folder in cache.GetDirectories())
            folder.Delete(true);
    }

    private async Task<string> GetFolderPath(string folder)
    {
        return Path.Combine((await _storageService.GetCacheFolder()).FullPath, folder);
    }
}
