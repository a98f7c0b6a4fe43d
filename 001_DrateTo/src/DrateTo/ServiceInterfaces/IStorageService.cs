namespace DrateTo.ServiceInterfaces;

/// <summary>
/// The platform's folders for the app's own files.
/// </summary>
public interface IStorageService
{
    Task<IStorageFolderWrapper> GetLocalFolder();
}
