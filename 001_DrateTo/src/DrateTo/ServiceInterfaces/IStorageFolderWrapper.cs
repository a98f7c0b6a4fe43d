namespace DrateTo.ServiceInterfaces;

public interface IStorageFolderWrapper
{
    Task<bool> FileExists(string name);

    /// <summary>
    /// Throws FileNotFoundException when the folder has no such file.
    /// </summary>
    Task<IStorageFileWrapper> GetFileAsync(string name);
    Task<IStorageFileWrapper> CreateFileAsync(string name, CreationCollisionOption option);
}
