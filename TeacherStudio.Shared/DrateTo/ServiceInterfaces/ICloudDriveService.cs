using Newtonsoft.Json.Linq;

namespace DrateTo.ServiceInterfaces;

/// <summary>
/// A cloud drive the sync files go to; folders and files are JSON items carrying an "id".
/// </summary>
public interface ICloudDriveService : ICloudProvider
{
    bool IsOAuth { get; }
    Task<string> GetUserName();
    Task<bool> PerformLogout();
    Task<ulong> GetQuotaBytesLeft();
    Task<JToken> GetFolder(string name);
    Task<List<JToken>> GetFolders(string parentFolder);
    Task<JToken> CreateFolder(string name);
    /// <summary>
    /// The overload on IWebDavService hides this one and returns a Uri instead of a JSON item.
    /// </summary>
    Task<Tuple<bool, JToken>> GetNewestFile(string parentFolder, string fileExtension, string filePrefix = "");
    Task<(bool exists, bool newerFile, DateTime? responseDate)> HasNewerFile(string filename, string parentFolder, DateTime dateTime);
    /// <summary>
    /// Unlike the overload above, this one matches by extension and optional prefix instead of an
    /// exact file name.
    /// </summary>
    Task<(bool exists, bool newerFile, DateTime? responseDate)> HasNewerFile(string parentFolder, string fileExtension, DateTime dateTime, string filePrefix = "");
    Task<string> UploadFile(string name, IStorageFileWrapper storageFile, string folder, CancellationTokenSource cancellationTokenSource = null);
    Task<IStorageFileWrapper> DownloadFile(StorageFolderType folderType, string id, string name, CancellationTokenSource cancellationTokenSource = null);
}

public interface IMicrosoftLiveService : ICloudDriveService
{
}

public interface IGoogleDriveService : ICloudDriveService
{
}

public interface INewGoogleDriveService : ICloudDriveService
{
}
