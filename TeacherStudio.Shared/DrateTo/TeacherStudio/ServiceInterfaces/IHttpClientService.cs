using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface IHttpClientService
{
    /// <summary>
    /// Downloads the URL with the bearer token into a file of that name in the folder, replacing
    /// an existing one.
    /// </summary>
    Task<IStorageFileWrapper> DownloadFile(string url, StorageFolderType folderType, string fileName, string accessToken);
}
