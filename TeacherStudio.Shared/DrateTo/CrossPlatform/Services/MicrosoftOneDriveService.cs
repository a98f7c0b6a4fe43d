using System.Net.Http.Headers;
using System.Text;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DrateTo.CrossPlatform.Services;

public class MicrosoftOneDriveService : MicrosoftCloudService, IMicrosoftLiveService, ICloudDriveService, ICloudProvider
{
    private const string _oneDriveUri = "https://graph.microsoft.com/v1.0/me/";

    private const int largeFileChunkSize = 4096000;

    private const int _eventsPerFile = 5;

    private readonly IStorageService _storageService;

    private readonly IWebAuthenticationService _webAuthenticationService;

    public MicrosoftOneDriveService(
        IStorageService storageService,
        IWebAuthenticationService webAuthenticationService,
        IPlatformService platformService
        )
        : base(webAuthenticationService, platformService)
    {
        _storageService = storageService;
        _webAuthenticationService = webAuthenticationService;
    }

    public string DefaultParentFolder => "drive/root";

    #region Callbacks

    public event EventHandler<TransferProgressChangedEventArgs>? DownloadProgressChanged;

    private void CallDownloadProgressChanged(
        ulong bytesReceived, ulong totalBytesToReceive, int progress,
        TransferStage stage)
    {
        if (DownloadProgressChanged != null)
            DownloadProgressChanged(this,
                new TransferProgressChangedEventArgs(
                    bytesReceived, totalBytesToReceive, progress,
                    stage));
    }

    public event EventHandler<TransferProgressChangedEventArgs>? UploadProgressChanged;

    protected void CallUploadProgressChanged(
        ulong bytesSend, ulong totalBytesToSend, int progress,
        TransferStage stage)
    {
        if (UploadProgressChanged != null)
            UploadProgressChanged(this,
                new TransferProgressChangedEventArgs(bytesSend,
                    totalBytesToSend, progress, stage));
    }

    #endregion

    public async Task<JToken?> GetResource(
        string name,
        string filter,
        string parentFolder = "drive")
    {
        var jObject =
            JObject.Parse(
                await GetResources(filter, parentFolder));
        var foundServices = jObject["data"];
        // The first entry under "data" whose name matches exactly is returned. When nothing
        // matches, the result is null.
        foreach (var foundService in foundServices)
            if (foundService["name"].ToString() == name) return foundService;

        return null;
    }

    public async Task<JToken?> GetFolder(string name) =>
        await GetFolder(name, "drive/root");

    public async Task<JToken?> GetFolder(string name,
        string parentFolder = "drive/root")
    {
        // The path-based address "parent:/name" looks the item up by name. The select=id query
        // limits the response to the id field.
        var builder =
            $"{_oneDriveUri}{parentFolder}:/{name}?select=id";
        var folderResponse = await Get(builder);
        // Any non-success status, including not found, is reported as null rather than thrown.
        if (!folderResponse.IsSuccessStatusCode) return null;
        var json = await folderResponse.Content.ReadAsStringAsync();
        return JObject.Parse(json);
    }

    public async Task<JToken?> GetFileByName(string name) =>
        await GetFileByName(name, DefaultParentFolder);

    public async Task<List<JToken>> GetFiles(string parentFolder)
    {
        var uri =
            $"https://graph.microsoft.com/v1.0/me/drive/items/{parentFolder}/children";
        var response = await Get(uri);
        // A failed listing gives null, not an empty list, so callers have to check for both.
        if (!response.IsSuccessStatusCode) return null;
        var content = await response.Content.ReadAsStringAsync();
        var jObject = JObject.Parse(content);
        var values = jObject["value"];
        var files = new List<JToken>();
        // Only children that have a "file" facet are kept. Folders have a "folder" facet instead,
        // which GetFolders selects.
        foreach (var value in values)
            if (value["file"] != null)
                files.Add(value);
        return files;
    }

    public async Task<List<JToken>> GetFolders(string parentFolder)
    {
        var uri =
            $"https://graph.microsoft.com/v1.0/me/drive/items/{parentFolder}/children";
        var response = await Get(uri);
        if (!response.IsSuccessStatusCode) return null;
        var content = await response.Content.ReadAsStringAsync();
        var jObject = JObject.Parse(content);
        var values = jObject["value"];
        var files = new List<JToken>();
        foreach (var value in values)
            if (value["folder"] != null)
                files.Add(value);
        return files;
    }


    public async Task<JToken?> GetFileByName(string name, string parentFolder)
    {
        var uri =
            $"https://graph.microsoft.com/v1.0/me/drive/items/{parentFolder}/children";

        var response = await Get(uri);

        if (!response.IsSuccessStatusCode)
            return null;

        var content = await response.Content.ReadAsStringAsync();

        var jObject = JObject.Parse(content);

        var values = jObject["value"];

        // When several children share the name, the first one in the listing is returned. Only the
        // first page of the listing is searched.
        return values.Where(
            value => value["name"].ToString() == name).FirstOrDefault();
    }
    
    public async Task<JToken?> SearchFileByName(string name, string parentFolder)
    {
        // The search is always scoped to TeacherStudio/Sync under the drive root, whatever
        // parentFolder is passed.
        var uri =
            $"https://graph.microsoft.com/v1.0/me/drive/root:/TeacherStudio/Sync:/search(q='{name}')";
        var response = await Get(uri);
    
        if (!response.IsSuccessStatusCode)
            return null;

        var content = await response.Content.ReadAsStringAsync();

        var jObject = JObject.Parse(content);

        var values = jObject["value"];

        return values.Where(
            value => value["name"].ToString() == name).FirstOrDefault();
    }

    public async Task<JToken> GetFileById(string id)
    {
        var uri = _oneDriveUri + "drive/items/" + id;
        var response =
            await Get(uri);

        response.EnsureSuccessStatusCode();

        return JObject.Parse(await response.Content.ReadAsStringAsync());
    }

    public async Task<JToken?> CreateFolder(string name) =>
        await CreateFolder(name, DefaultParentFolder);

    private async Task<JToken?> CreatPartOfFolder(string name,
        string parentFolder)
    {
        var requestFormat =
            new Dictionary<string, object> { { "name", name }, { "folder", new object() } };
        var uri = _oneDriveUri + parentFolder + "/children";
        var stringContent =
            new StringContent(JObject.FromObject(requestFormat).ToString(),
                Encoding.UTF8, "application/json"); //CONTENT-TYPE header

        var folderCreateResponse = await Post(uri, stringContent
        );
        folderCreateResponse.EnsureSuccessStatusCode();
        return JObject.Parse(
            await folderCreateResponse.Content.ReadAsStringAsync());
    }

    public async Task<JToken?> CreateFolder(string name,
        string parentFolder)
    {
        // An existing folder is returned as it is, so calling this again for the same name does
        // not post another create.
        var checkResult = await GetFolder(name, parentFolder);
        if (checkResult == null)
        {
            // A path containing "/" is built one segment at a time from the drive root. Each later
            // segment is created under the id returned for the previous one, and the parentFolder
            // argument is not used on this path.
            if (name.Contains("/"))
            {
                var folders = name.Split("/", StringSplitOptions.RemoveEmptyEntries)
                    .ToList();
                var currentParentDriveUri = DefaultParentFolder;
                JToken? result = null;
                while (folders.Count > 0)
                {
                    var fold = folders.First();
                    folders.Remove(fold);
                    result =
                        await GetFolder(fold, currentParentDriveUri) ??
                        await CreatPartOfFolder(fold, currentParentDriveUri);
                    if (result == null)
                        return null;
                    // Later segments are addressed by item id, because the new folder is known
                    // only by the id in the create response.
                    currentParentDriveUri =
                        "drive/items/" + result["id"].ToString();
                }
                return result;
            }

            return await CreatPartOfFolder(name, parentFolder);
        }

        return checkResult;
    }


    private async Task<string> UploadLargeFile(string name,
        IStorageFileWrapper storageFile, string folder,
        CancellationTokenSource? cancellationTokenSource)
    {
        //Creating link
        var requestUrl =
            $"{_oneDriveUri}{FolderItemPath(folder)}:/{name}:/createUploadSession";

        var sesssionResult =
            await Post(requestUrl, new StringContent(string.Empty));

        sesssionResult.EnsureSuccessStatusCode();

        var uploadSession =
            JObject.Parse(await sesssionResult.Content.ReadAsStringAsync());

        string uploadUrl = uploadSession["uploadUrl"].ToString();

        using (var stream = await storageFile.OpenStreamForReadAsync())
        {
            HttpResponseMessage? uploadResult = null;
            // Upload sessions take the file in consecutive byte ranges, and each UploadChunk call
            // moves the stream forward by up to largeFileChunkSize bytes. The response kept for
            // the return value is the one for the last range, because that is the one that carries
            // the finished item.
            while (stream.Position < stream.Length)
            {
                uploadResult = await UploadChunk(uploadUrl, stream);
                // The total and the percentage are passed as 0, so subscribers get only the number
                // of bytes sent so far.
                CallUploadProgressChanged((ulong)stream.Position, 0, 0,
                    TransferStage.Transferring);
            }
            return await uploadResult.Content.ReadAsStringAsync();
        }
    }

    private void CopyStream(Stream input, Stream output, int bytes)
    {
        byte[] buffer = new byte[largeFileChunkSize];
        int read;
        // The loop stops once the requested byte count has been copied, or earlier if the input
        // runs out. Each read asks for no more than what is still owed.
        while (bytes > 0 &&
               (read = input.Read(buffer, 0, Math.Min(buffer.Length, bytes))) >
               0)
        {
            output.Write(buffer, 0, read);
            bytes -= read;
        }
    }

    private async Task<HttpResponseMessage> UploadChunk(string uploadUrl,
        Stream inputStream)
    {
        // The last chunk is whatever is left, so it is never larger than largeFileChunkSize and
        // never reads past the end of the stream.
        long chunkSize = Math.Min(inputStream.Length - inputStream.Position,
            largeFileChunkSize);

        long offset = inputStream.Position;

        var chunkStream = new MemoryStream();

        // The chunk is copied into its own MemoryStream so that the request body holds exactly
        // chunkSize bytes and the source stream is left positioned at the next range.
        CopyStream(inputStream, chunkStream, (int)chunkSize);

        // The copy leaves the position at the end of the chunk, so it is rewound here. Without
        // that, the request body would be empty.
        chunkStream.Position = 0;

        var content = new StreamContent(chunkStream, (int)chunkSize);

        content.Headers.ContentLength = chunkSize;
        // The range is inclusive and states the full length. For example, the second chunk of a
        // 10,000,000-byte file has offset 4,096,000 and size 4,096,000, so the header is "bytes
        // 4096000-8191999/10000000". The last chunk is then 1,808,000 bytes, covering
        // 8192000-9999999.
        content.Headers.ContentRange = new ContentRangeHeaderValue(offset,
            offset + chunkSize - 1,
            inputStream.Length);

        var uploadResult =
            await Put(uploadUrl, content, HttpCompletionOption.ResponseHeadersRead, false);
        uploadResult.EnsureSuccessStatusCode();
        return uploadResult;
    }

    public virtual async Task<string> UploadFile(string name,
        IStorageFileWrapper storageFile, string? folder = "drive",
        CancellationTokenSource? cancellationTokenSource = null
    )
    {
        // Only the last path segment is kept as the file name. The target folder comes from the
        // folder argument alone.
        if (name.Contains("/"))
        {
            name = name.LastSeparatedPart('/');
        }

        var file = await storageFile.GetSizeAsync();

        // Files larger than 4,000,000 bytes go through an upload session in chunks. Smaller ones
        // are sent in one PUT to the item's content path.
        if (file > 4000000)
            return await UploadLargeFile(name, storageFile, folder,
                cancellationTokenSource);

        string requestUrl = $"{_oneDriveUri}{FolderItemPath(folder)}:/{name}:/content";
        var stream = await storageFile.OpenStreamForReadAsync();
        var streamContent =
            _storageService.GetProgressStreamContent(stream,
                totalBytesRead =>
                {
                    CallUploadProgressChanged(totalBytesRead, 0, 0,
                        TransferStage.Transferring);
                });
        var uploadResult =
            await Put(requestUrl, streamContent,
                HttpCompletionOption.ResponseHeadersRead);

        uploadResult.EnsureSuccessStatusCode();

        return await uploadResult.Content.ReadAsStringAsync();
    }

    private string FolderItemPath(string? folder) =>
        folder == DefaultParentFolder ? DefaultParentFolder : $"drive/items/{folder}";

    public virtual async Task<string> UploadFile(string name,
        IStorageFileWrapper storageFile,
        CancellationTokenSource? cancellationTokenSource = null)
    {
        return await UploadFile(name, storageFile, DefaultParentFolder,
            cancellationTokenSource);
    }

    public async Task RenameFile(string id, string name)
    {
        string requestUrl = "https://graph.microsoft.com/v1.0/me/drive/items/" + id;
        var propertiesToBeChanged =
            new Dictionary<string, object>
            {
                { "name", name }
            };

        var stringContent =
            new StringContent(
                JObject.FromObject(propertiesToBeChanged).ToString(),
                Encoding.UTF8, "application/json");
        var uploadResult =
            await Patch(requestUrl, stringContent, HttpCompletionOption.ResponseContentRead);

        uploadResult.EnsureSuccessStatusCode();
    }

    public async Task<IStorageFileWrapper> DownloadFile(StorageFolderType folderType, string id, string name,
        string folder = "drive", CancellationTokenSource? cancellationTokenSource = null)
    {
        var folderB = await _storageService.GetFolder(folderType);
        // OpenIfExists reuses a local file that already has this name, and the download is written
        // into it.
        var storageFile = await folderB.CreateFileAsync(name, CreationCollisionOption.OpenIfExists);

        string requestUrl =
            "https://graph.microsoft.com/v1.0/me/drive/items/" + id +
            "/content";

        var response =
            await Get(requestUrl);

        response.EnsureSuccessStatusCode();

        using (var inputStream = await response.Content.ReadAsStreamAsync())
        {
            using (var outputStream = await storageFile.OpenStreamForWriteAsync())
            {
                await _storageService.CopyStream(inputStream, outputStream,
                    totalBytesRead =>
                    {
                        // Download progress reports only the bytes received so far. The total and
                        // the percentage stay 0.
                        CallDownloadProgressChanged(totalBytesRead, 0, 0,
                            TransferStage.LocalSaving);
                    });
            }
        }
        return storageFile;
    }


    public async Task DeleteFile(string fileId)
    {
        var requestUrl =
            "https://graph.microsoft.com/v1.0/me/drive/items/" + fileId;

        var response =
            await Delete(requestUrl);

        response.EnsureSuccessStatusCode();

        var r = await response.Content.ReadAsStringAsync();
    }

    public async Task<IStorageFileWrapper?> DownloadFile(StorageFolderType folderType, string id, string name,
        CancellationTokenSource? cancellationTokenSource = null) =>
        await DownloadFile(folderType, id, name, DefaultParentFolder, cancellationTokenSource);

    public async Task<ulong> GetQuotaBytesLeft()
    {
        var requestUrl = "https://graph.microsoft.com/v1.0/me/drive";
        var quotaResponse =
            await Get(requestUrl);

        quotaResponse.EnsureSuccessStatusCode();

        var json = JObject.Parse(
            await quotaResponse.Content.ReadAsStringAsync());
        // The drive quota's "remaining" value is read as text and converted, so it has to be a
        // non-negative whole number of bytes.
        var spaceLeft =
            json["quota"]["remaining"].ToString();
        return Convert.ToUInt64(spaceLeft);
    }

    private async Task<string> GetResources(string filter,
        string parentFolder = "drive",
        string sort = "")
    {
        var requestUri = _oneDriveUri + parentFolder + "/files";
        var first = true;

        if (!string.IsNullOrEmpty(filter))
        {
            requestUri += "?filter=" + filter;
            first = false;
        }

        if (!string.IsNullOrEmpty(sort))
        {
            // The sort parameter begins the query with "?" when there is no filter and continues
            // it with "&" when there is one.
            requestUri += first ? "?" : "&";
            requestUri += "sort_by=" + sort + "&sort_order=descending";
        }

        var response = await Get(requestUri);

        response.EnsureSuccessStatusCode();

        return await response.Content.ReadAsStringAsync();
    }

    public async Task<(bool exists, bool newerFile, DateTime? responseDate)> HasNewerFile(
        string filename,
        string parentFolder, DateTime dateTime)
    {
        var existingFile =
            await GetFileByName(filename, parentFolder);
        if (existingFile != null)
        {
            var modifiedDate = await GetModifiedDate(existingFile);

            // The remote copy counts as newer only when it is more than 10 seconds later than the
            // given time. For example, a local time of 12:00:00 with a remote time of 12:00:08
            // gives no newer file, while 12:00:11 does.
            if (modifiedDate.Item1 && modifiedDate.Item2 > dateTime.AddSeconds(10))
            {
                return (true, true, modifiedDate.Item2);
            }
        }

        // exists still reports true when the file was found but is not newer, or when its date did
        // not parse.
        return (existingFile != null, false, null);
    }

    public async Task<(bool exists, bool newerFile, DateTime? responseDate)> HasNewerFile(
        string parentFolder,
        string fileExtension,
        DateTime dateTime, 
        string filePrefix = "")
    {
        var existingFile =
            await GetNewestFile(parentFolder, fileExtension, filePrefix);
        if (existingFile != null && existingFile.Item1)
        {
            var modifiedDate = await GetModifiedDate(existingFile.Item2);

            if (modifiedDate.Item1 && modifiedDate.Item2 > dateTime.AddSeconds(10))
            {
                return (true, true, modifiedDate.Item2);
            }
        }

        return (existingFile != null && existingFile.Item1, false, null);
    }

    /// <summary>
    /// Gets the newest file of a given parent folder.
    /// The order is determined via the file name.
    /// </summary>
    /// <param name="parentFolder">Id of the parent folder.</param>
    /// <param name="fileExtension">the file extension of the file to look up</param>
    /// <param name="filePrefix">an optional prefix of the file</param>
    /// <returns>the newest file of the parent folder</returns>
    public virtual async Task<Tuple<bool, JToken?>> GetNewestFile(
        string parentFolder, string fileExtension, string filePrefix = "")
    {
        var requestUri =
            "https://graph.microsoft.com/v1.0/me/drive/items/" + parentFolder +
            "/children";
        var response =
            await Get(requestUri);

        response.EnsureSuccessStatusCode();

        var jsonResponse =
            JObject.Parse(await response.Content.ReadAsStringAsync());

        var values = jsonResponse["value"];

        var fittingFiles = values
            .Select(value => new
            {
                value,
                name = value["name"].ToString()
            })
            .Where(a =>
                (string.IsNullOrEmpty(filePrefix) || a.name.StartsWith(filePrefix)) &&
                a.name.EndsWith(fileExtension))
            .Select(a => a.value).ToList();

        var more =
            jsonResponse["@odata.nextLink"];

        // The children listing is paged. Each page may carry an @odata.nextLink, and the loop
        // follows those links until none is left, so files on every page are considered.
        while (more != null)
        {
            var nextLinkResponse =
                await Get(more.ToString());

            nextLinkResponse.EnsureSuccessStatusCode();

            var nextLinkContent = JObject.Parse(
                await nextLinkResponse.Content.ReadAsStringAsync());

            var nextFiles = nextLinkContent["value"]
                .Select(value => new
                {
                    value,
                    name = value["name"].ToString()
                })
                .Where(a =>
                    (string.IsNullOrEmpty(filePrefix) || a.name.StartsWith(filePrefix)) &&
                    a.name.EndsWith(fileExtension))
                .Select(a => a.value).ToList();

            fittingFiles.AddRange(nextFiles);

            more = nextLinkContent["@odata.nextLink"];
        }

        // The order here is by file name as a string, not as a number. Under a plain string
        // comparison "9" sorts above "10".
        var newestFiles = fittingFiles
            .Select(file => new
            {
                file,
                date = file["name"].ToString()
            })
            .OrderByDescending(a => a.date)
            .Select(a => a.file);

        return new Tuple<bool, JToken?>(newestFiles.Count() > 0,
            newestFiles.FirstOrDefault());
    }
    #region EventsSaving

    public async Task<(int latestIndex, List<string> events)> LoadEventFiles(
        string parentFolder,
        string fileExtension, int beginningWithEventIndex)
    {
        var events = new List<string>();
        var requestUri =
            "https://graph.microsoft.com/v1.0/me/drive/items/" + parentFolder +
            "/children";
        var response = await Get(requestUri);

        response.EnsureSuccessStatusCode();

        var jsonResponse =
            JObject.Parse(await response.Content.ReadAsStringAsync());

        var values = jsonResponse["value"];

        var fittingFiles = values
            .Select(value => new
            {
                value,
                name = value["name"].ToString()
            })
            .Where(a => a.name.EndsWith(".e"))
            .Select(a => new { a.value, name = a.name, index = int.TryParse(a.name.Replace("." + fileExtension, ""), out var i) ? i : -1 })
            .Where(a => a.index * _eventsPerFile >= beginningWithEventIndex)
            .Select(a => a.value)
            .ToList();

        var more =
            jsonResponse["@odata.nextLink"];

        while (more != null)
        {
            var nextLinkResponse =
                await Get(more.ToString());

            nextLinkResponse.EnsureSuccessStatusCode();

            var nextLinkContent = JObject.Parse(
                await nextLinkResponse.Content.ReadAsStringAsync());

            var nextFiles = nextLinkContent["value"]
                .Select(value => new
                {
                    value,
                    name = value["name"].ToString()
                })
                .Where(a => a.name.EndsWith(".e"))
                .Select(a => new { a.value, name = a.name, index = int.TryParse(a.name.Replace("." + fileExtension, ""), out var i) ? i : -1 })
                .Where(a => a.index * _eventsPerFile >= beginningWithEventIndex)
                .Where(a => a.name.EndsWith(fileExtension))
                .Select(a => a.value)
                .ToList();

            fittingFiles.AddRange(nextFiles);

            more = nextLinkContent["@odata.nextLink"];
        }

        var rightFormatOfFiles = fittingFiles.Where(f =>
        {
            int count;
            return int.TryParse(
                f["name"].ToString().Replace("." + fileExtension, ""),
                out count);
        }).ToList();

        // Files are ordered by their numeric value rather than their name, so "10.e" comes after
        // "9.e" and the events are appended in file order.
        var sortedFiles = rightFormatOfFiles
            .Select(file => new
            {
                file,
                name = file["name"].ToString()
            })
            .Select(a => new
            {
                a.file,
                number = int.Parse(
                    a.name.Replace("." + fileExtension, ""))
            })
            .OrderBy(a => a.number)
            .Select(a => a.file);
        foreach (var file in sortedFiles)
        {
            // Each file is saved in temporary storage under a new GUID name, so downloads never
            // collide with each other or with earlier runs.
            var downloadedFile = await DownloadFile(StorageFolderType.Temp, 
                file["id"].ToString(), Guid.NewGuid().ToString(), "drive", null);

            events.AddRange(
                (await downloadedFile.ReadLinesAsync()).ToList());
        }

        // The returned index is the number of the last file loaded. When no file matches, the
        // result is (0, empty list).
        if (sortedFiles.Count() > 0)
            return (int.Parse(sortedFiles.Last()["name"].ToString().Replace(".e", "")),
                events);
        else
            return (0, new List<string>());
    }

    public virtual async Task<Tuple<bool, JToken?>> GetNewestEventFile(
        string parentFolder, string fileExtension)
    {
        var requestUri =
            "https://graph.microsoft.com/v1.0/me/drive/items/" + parentFolder +
            "/children";
        var response =
            await Get(requestUri);

        response.EnsureSuccessStatusCode();

        var jsonResponse =
            JObject.Parse(await response.Content.ReadAsStringAsync());

        var values = jsonResponse["value"];

        var fittingFiles = values
            .Select(value => new
            {
                value,
                name = value["name"].ToString()
            })
            .Where(a => a.name.EndsWith(fileExtension))
            .Select(a => a.value).ToList();

        var more =
            jsonResponse["@odata.nextLink"];

        while (more != null)
        {
            var nextLinkResponse =
                await Get(more.ToString());

            nextLinkResponse.EnsureSuccessStatusCode();

            var nextLinkContent = JObject.Parse(
                await nextLinkResponse.Content.ReadAsStringAsync());

            var nextFiles = nextLinkContent["value"]
                .Select(value => new
                {
                    value,
                    name = value["name"].ToString()
                })
                .Where(a => a.name.EndsWith(fileExtension))
                .Select(a => a.value);

            fittingFiles.AddRange(nextFiles);

            more = nextLinkContent["@odata.nextLink"];
        }


        var rightFormatOfFiles = fittingFiles.Where(f =>
        {
            int count;
            return int.TryParse(
                f["name"].ToString().Replace("." + fileExtension, ""),
                out count);
        }).ToList();

        // Unlike GetNewestFile, this sorts on the parsed number, so "10" ranks above "9". Names
        // that do not parse were already removed by the TryParse filter above.
        var toReturn = rightFormatOfFiles.Select(file => new
            {
                file,
                name = file["name"].ToString()
            })
            .Select(a => new
            {
                a.file,
                number = int.Parse(
                    a.file["name"].ToString().Replace("." + fileExtension, ""))
            })
            .OrderByDescending(a => a.number)
            .Select(a => a.file);

        return new Tuple<bool, JToken?>(toReturn.Count() > 0,
            toReturn.FirstOrDefault());
    }

    #endregion
    public Task<Tuple<bool, DateTime>> GetModifiedDate(JToken file)
    {
        // When the timestamp does not parse, the flag is false and DateTime.Now stands in for the
        // date, so callers should check the flag before using it.
        if (DateTime.TryParse(
                file["lastModifiedDateTime"].ToString(),
                out var result))
            return Task.FromResult(new Tuple<bool, DateTime>(true, result));
        else
            return Task.FromResult(
                new Tuple<bool, DateTime>(false, DateTime.Now));
    }

    public async Task<Tuple<bool, DateTime>> GetModifiedDate(
        JObject file)
    {
        if (DateTime.TryParse(file["lastModifiedDateTime"].ToString(),
                out var result))
            return new Tuple<bool, DateTime>(true, result);
        else
            return new Tuple<bool, DateTime>(false, DateTime.Now);
    }

	public async Task<bool> PerformLogout()
	{
		// Signing out succeeds only when the revoke request returns a success status. The result
		// is not checked beyond that.
		var response = await Post(RevokeUri, new StringContent(string.Empty));
		return response.IsSuccessStatusCode;
	}

    public WebAuthenticationResponse ContinueLogin(Uri uri, string state, string codeVerifier)
    {
       return _webAuthenticationService.ParseResponse(uri, state, codeVerifier);
    }

	public async Task<string> GetUserName()
	{
		// Any failure, including a thrown exception, is reported as an empty string rather than
		// passed on to the caller.
		try
		{
			var requestUri = _oneDriveUri;

			var response = await Get(requestUri);

			if (response.IsSuccessStatusCode)
			{
				JObject jsonReponse = JObject.Parse(await response.Content.ReadAsStringAsync());

				{
                    var name = jsonReponse["displayName"].ToString();

                    if (jsonReponse.TryGetValue("userPrincipalName", out var upn))
                    {
                        name += " (" + jsonReponse["userPrincipalName"] + ")";
                    }
                    return name;
                }

			}
			else
			{
				return string.Empty;
			}
		}
		catch { return string.Empty; }

	}
}
