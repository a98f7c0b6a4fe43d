namespace DrateTo.ServiceInterfaces;

public interface IStorageFolderWrapper : IDisposable
{
    string Name { get; }
    string FullPath { get; }
    bool Exists();
    Task<bool> FileExists(string name);

    /// <summary>
    /// Throws FileNotFoundException when the folder has no such file.
    /// </summary>
    Task<IStorageFileWrapper> GetFileAsync(string name);

    /// <summary>
    /// An empty pattern lists every file.
    /// </summary>
    Task<IReadOnlyList<IStorageFileWrapper>> GetFilesAsync(string pattern);
    Task<IStorageFileWrapper> CreateFileAsync(string name, CreationCollisionOption option);

    /// <summary>
    /// Throws FileNotFoundException when the folder has no such subfolder.
    /// </summary>
    Task<IStorageFolderWrapper> GetFolder(string name);

    /// <summary>
    /// Returns the existing subfolder when there is one.
    /// </summary>
    Task<IStorageFolderWrapper> CreateFolderAsync(string name);
    Task WriteTextAsync(string name, string text);

    /// <summary>
    /// Writes the folder's content as a zip archive of that name into the destination folder.
    /// </summary>
    Task ZipToFile(IStorageFolderWrapper destinationFolder, string name);

    /// <summary>
    /// Deletes the folder with all its content.
    /// </summary>
    Task DeleteAsync();
}
