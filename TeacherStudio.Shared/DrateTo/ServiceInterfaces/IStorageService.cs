namespace DrateTo.ServiceInterfaces;

/// <summary>
/// The platform's folders for the app's own files.
/// </summary>
public interface IStorageService
{
    Task<IStorageFolderWrapper> GetLocalFolder();
    Task<IStorageFolderWrapper> GetTemporaryFolder();
    Task<IStorageFolderWrapper> GetCacheFolder();
    Task<IStorageFolderWrapper> GetFolder(StorageFolderType folderType);

    /// <summary>
    /// The path of the local folder.
    /// </summary>
    string GetBasePath();

    /// <summary>
    /// Null when there is no folder at the path.
    /// </summary>
    Task<IStorageFolderWrapper?> GetFolderFromPathAsync(string path);

    /// <summary>
    /// Null when there is no file at the path.
    /// </summary>
    Task<IStorageFileWrapper?> GetFileFromPathAsync(string path);

    /// <summary>
    /// Reports the bytes copied so far after each block.
    /// </summary>
    Task CopyStream(Stream source, Stream destination, Action<ulong> progress);

    /// <summary>
    /// Content that sends the stream and reports the bytes sent so far after each block.
    /// </summary>
    HttpContent GetProgressStreamContent(Stream stream, Action<ulong> progress);
}

public enum StorageFolderType
{
    LocalDevice,
    Temp,
    Import,
}

/// <summary>
/// A storage service that can write to the user's downloads.
/// </summary>
public interface IDownloadFolder
{
    Task<IStorageFolderWrapper> GetDownloadsFolder(string subFolder);
    Task<IStorageFileWrapper> CreateFileInDownloads(string subFolder, string desiredName,
        CreationCollisionOption creationCollisionOption = CreationCollisionOption.FailIfExists);
}
