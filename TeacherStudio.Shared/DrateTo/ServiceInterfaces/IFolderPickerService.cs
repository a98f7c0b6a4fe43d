namespace DrateTo.ServiceInterfaces;

public interface IFolderPickerService
{
    /// <summary>
    /// Lets the user pick a folder; null when cancelled.
    /// </summary>
    Task<IStorageFolderWrapper> OpenFolder();
}
