using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Avalonia.Services;

/// <summary>
/// The app's folders on a platform with a plain file system. The platform names where its local,
/// temporary and downloads folders lie; the cache is a "cache" folder inside the local folder.
/// </summary>
public abstract class AvaloniaStorageService : IStorageService, IDownloadFolder
{
    protected AvaloniaStorageService(IApplicationInfoService applicationInfoService, IAvaloniaTopLevelService avaloniaTopLevelService)
    {
        ApplicationInfoService = applicationInfoService;
    }

    protected IApplicationInfoService ApplicationInfoService { get; }

    public abstract string GetLocalFolderPath();

    protected abstract string GetTemporaryFolderPath();

    public abstract Task<string> GetFolderInDownloads(string subFolder);

    public string GetBasePath() => GetLocalFolderPath();

    /// <summary>
    /// Only wraps the path; the folder is not created here.
    /// </summary>
    public virtual async Task<IStorageFolderWrapper> GetLocalFolder()
    {
        return new MobileStorageFolderWrapper(GetLocalFolderPath());
    }

    public virtual async Task<IStorageFolderWrapper> GetTemporaryFolder()
    {
        return new MobileStorageFolderWrapper(GetTemporaryFolderPath());
    }

    public async Task<IStorageFolderWrapper> GetCacheFolder()
    {
        var local = await GetLocalFolder();
        // CreateFolderAsync creates "cache" on the first call and returns the existing folder
        // after that.
        return await local.CreateFolderAsync("cache");
    }

    /// <summary>
    /// Downloaded files to import go to the temporary folder, also the sync downloads
    /// (LocalDevice), which BackupService.Extract reads from there.
    /// </summary>
    public Task<IStorageFolderWrapper> GetFolder(StorageFolderType folderType)
    {
        return GetTemporaryFolder();
    }

    public async Task<IStorageFolderWrapper?> GetFolderFromPathAsync(string path)
    {
        // Also null when the path names a file rather than a folder.
        return Directory.Exists(path) ? new MobileStorageFolderWrapper(path) : null;
    }

    public async Task<IStorageFileWrapper?> GetFileFromPathAsync(string path)
    {
        // Also null when the path names a folder.
        return File.Exists(path) ? new MobileStorageFileWrapper(path) : null;
    }

    public virtual async Task<IStorageFolderWrapper> GetDownloadsFolder(string subFolder)
    {
        return new MobileStorageFolderWrapper(await GetFolderInDownloads(subFolder));
    }

    public virtual async Task<IStorageFileWrapper> CreateFileInDownloads(string subFolder, string desiredName,
        CreationCollisionOption creationCollisionOption = CreationCollisionOption.FailIfExists)
    {
        string folder = await GetFolderInDownloads(subFolder);
        // The platform may only name the downloads folder, so it is created before a free name is
        // sought in it.
        Directory.CreateDirectory(folder);
        // With GenerateUniqueName, CreateFileAsync runs GetUniquePath again, but on a name that is
        // already free it returns that name unchanged.
        desiredName = CreateUniqueFilenameInDownloads(desiredName, creationCollisionOption, folder);
        return await new MobileStorageFolderWrapper(folder).CreateFileAsync(desiredName, creationCollisionOption);
    }

    public virtual async Task<IStorageFolderWrapper> CreateFolderInDownloads(string desiredName)
    {
        return await new MobileStorageFolderWrapper(await GetFolderInDownloads(string.Empty)).CreateFolderAsync(desiredName);
    }

    /// <summary>
    /// Only GenerateUniqueName changes the name; the file is made by the caller.
    /// </summary>
    protected string CreateUniqueFilenameInDownloads(string desiredName, CreationCollisionOption creationCollisionOption, string folder)
    {
        if (creationCollisionOption != CreationCollisionOption.GenerateUniqueName)
            return desiredName;
        // Example: with "a.txt" already in the folder, "/d/a.txt" becomes "/d/a (2).txt" and the
        // method returns "a (2).txt".
        return Path.GetFileName(GetUniqueFilename(Path.Combine(folder, desiredName)));
    }

    /// <summary>
    /// Takes and returns a full path; see MobileStorageFolderWrapper.GetUniquePath.
    /// </summary>
    protected virtual string GetUniqueFilename(string desiredName)
    {
        return MobileStorageFolderWrapper.GetUniquePath(desiredName);
    }

    public async Task CopyStream(Stream source, Stream destination, Action<ulong> progress)
    {
        // 81920 bytes is Stream.CopyTo's default buffer size and stays under the 85000-byte large
        // object heap threshold.
        var buffer = new byte[81920];
        ulong total = 0;
        int read;
        while ((read = await source.ReadAsync(buffer)) > 0)
        {
            await destination.WriteAsync(buffer.AsMemory(0, read));
            total += (ulong)read;
            // Reports the running total, not the chunk size. Chunks of 81920 and 1000 bytes report
            // 81920, then 82920. An empty source never reports.
            progress(total);
        }
    }

    public HttpContent GetProgressStreamContent(Stream stream, Action<ulong> progress)
    {
        return new ProgressStreamContent(this, stream, progress);
    }

    private class ProgressStreamContent(AvaloniaStorageService storageService, Stream stream, Action<ulong> progress) : HttpContent
    {
        protected override Task SerializeToStreamAsync(Stream target, TransportContext? context) =>
            storageService.CopyStream(stream, target, progress);

        protected override bool TryComputeLength(out long length)
        {
            // Counts from the current position: a length of 1000 at position 200 gives 800. A
            // non-seekable stream reports no length, so HttpClient sends it without a
            // Content-Length.
            length = stream.CanSeek ? stream.Length - stream.Position : 0;
            return stream.CanSeek;
        }
    }
}
