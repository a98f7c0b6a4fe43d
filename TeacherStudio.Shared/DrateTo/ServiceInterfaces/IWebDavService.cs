namespace DrateTo.ServiceInterfaces;

/// <summary>
/// WebDAV addresses folders and files by path below the server URL instead of by id.
/// </summary>
public interface IWebDavService : ICloudDriveService
{
    Task<WebDavLoginResult> PerformWebDavLogin(string serverUrl, string username, string password, bool ignoreCertificateErrors);
    Task<bool> ExistsAsync(string url);
    /// <summary>
    /// Hides the base member: WebDAV returns the new folder's URI instead of a JSON item.
    /// </summary>
    new Task<Uri> CreateFolder(string url);
    /// <summary>
    /// Returns the file's URI in place of the base member's JSON item.
    /// </summary>
    new Task<(bool, Uri)> GetNewestFile(string folder, string fileExtension, string filePrefix);
    /// <summary>
    /// Takes the target folder as a URI and reports success as a bool instead of returning an id.
    /// </summary>
    Task<bool> UploadFile(string uploadedFilename, IStorageFileWrapper file, Uri folder, CancellationTokenSource cancellationTokenSource);
    Task<IStorageFileWrapper> DownloadFile(StorageFolderType storageFolderType, string folder, Uri sourcefile, string destfile, CancellationTokenSource cancellationTokenSource);
}

public class WebDavLoginResult(bool isSuccessfull, string errorMessage)
{
    public bool IsSuccessfull { get; } = isSuccessfull;
    public string ErrorMessage { get; } = errorMessage;
}
