using System.Net.Http.Headers;
using DrateTo.CrossPlatform;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.Common.Services;

public class HttpClientService : IHttpClientService
{
    /// <summary>
    /// One static client for every instance, so connections are reused instead of opened per
    /// download.
    /// </summary>
    static readonly HttpClient Client = new(new HttpLoggingHandler());
    private readonly IStorageService _storageService;

    public HttpClientService(IStorageService storageService)
    {
        _storageService = storageService;
    }

    public async Task<IStorageFileWrapper> DownloadFile(string url, StorageFolderType folderType, string fileName, string accessToken)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, url);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        // With the default completion option the whole body is read into memory before SendAsync
        // returns.
        using var response = await Client.SendAsync(request);
        // Throws on a non-success status before any file is created, so an existing file of that
        // name is left untouched.
        response.EnsureSuccessStatusCode();

        var folder = await _storageService.GetFolder(folderType);
        // ReplaceExisting overwrites an earlier download of the same name in that folder.
        var file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
        // The write stream is disposed before the file is returned, so the caller can open it at
        // once.
        using (var stream = await file.OpenStreamForWriteAsync())
        {
            await response.Content.CopyToAsync(stream);
        }
        return file;
    }
}
