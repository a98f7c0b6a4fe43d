namespace DrateTo.ServiceInterfaces;

public interface IShareFileService
{
    /// <summary>
    /// Hands the file to the platform's share sheet.
    /// </summary>
    Task ShareFile(IStorageFileWrapper storageFile, string title = "", string description = "");
}
