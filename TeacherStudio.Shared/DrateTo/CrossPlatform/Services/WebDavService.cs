using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Security;
using WebDav;


namespace DrateTo.CrossPlatform.Services
{
    /// <summary>
    /// Every WebDAV member uses the client, HTTP client and base URL that PerformWebDavLogin sets,
    /// so login has to run first. Each later login replaces all three.
    /// </summary>
    public class WebDavService : IWebDavService
    {
        private readonly IStorageService _storageService;
        private readonly IPlatformService _platformService;

        private WebDavClient _webDavClient;
        private string _baseUrl;
        private HttpClient _httpClient;

        public const string LinkerTipText = @"
Make sure you you've added the following types to your linker.xml:
<linker>
    <assembly fullname=""System.Net.Http"">
        <type fullname=""System.Net.Http.HttpClientHandler*"" />
        <type fullname=""System.Net.Http.MonoWebRequestHandler*"" />
    </assembly>
</linker>";

        public WebDavService(IStorageService storageService, IPlatformService platformService)
        {
            _storageService = storageService;
            _platformService = platformService;
        }

        public CloudProvider CloudProvider => CloudProvider.WebDav;

        public string TokenUri => throw new NotSupportedException("WebDAV does not support tokens");

        public bool IsOAuth => false;

        public string DisplayName => Resources.WebDavAccount;

        public string AccountDisplayName => string.Empty;

        public string AccessToken
        {
            get
            {
                throw new NotSupportedException("No AccessToken in WebDAV");
            }
            set
            {
                throw new NotSupportedException("No AccessToken in WebDAV");
            }
        }

        public string DefaultParentFolder => throw new NotImplementedException();

        public event EventHandler<TransferProgressChangedEventArgs> DownloadProgressChanged;

        private void CallDownloadProgressChanged(ulong bytesReceived, ulong totalBytesToReceive, int progress, TransferStage stage)
        {
            DownloadProgressChanged?.Invoke(this, new TransferProgressChangedEventArgs(bytesReceived, totalBytesToReceive, progress, stage));
        }

        public event EventHandler<TransferProgressChangedEventArgs> UploadProgressChanged;

        protected void CallUploadProgressChanged(ulong bytesSend, ulong totalBytesToSend, int progress, TransferStage stage)
        {
            UploadProgressChanged?.Invoke(this, new TransferProgressChangedEventArgs(bytesSend, totalBytesToSend, progress, stage));
        }

        /// <summary>
        /// An empty uri lists the base URL. A failed PROPFIND throws with the status code in its
        /// message, and callers match that text, for example "404".
        /// </summary>
        private async Task<IReadOnlyCollection<WebDavResource>> ListResources(string uri)
        {
            if (string.IsNullOrEmpty(uri))
                uri = _baseUrl;

            var propfind_result = await _webDavClient.Propfind(uri);

            if (propfind_result.IsSuccessful)
            {
                return propfind_result.Resources;
            }
            else
            {
                throw new Exception($"{propfind_result.StatusCode} {propfind_result.Description}");
            }
        }

        /// <summary>
        /// Looks case-insensitively in the exception's message and its direct inner exception's
        /// message only, not in deeper inner exceptions.
        /// </summary>
        private bool NetworkExceptionContains(Exception e, string @string)
        {
            return e.Message.Contains(@string, StringComparison.InvariantCultureIgnoreCase)
                || (e.InnerException != null && e.InnerException.Message.Contains(@string, StringComparison.InvariantCultureIgnoreCase));
        }

        public async Task<WebDavLoginResult> PerformWebDavLogin(string serverUrl, string username, string password, bool ignoreCertificateErrors)
        {
            NetworkCredential credentials_ = new(username, password);

            try
            {
                _baseUrl = serverUrl;

                // Android sets certificate validation through SocketsHttpHandler.SslOptions, and
                // other platforms through HttpClientHandler's callback. Both accept any
                // certificate when ignoreCertificateErrors is set, and otherwise only one with no
                // policy errors.
                if (_platformService.IsAndroid)
                {
                    SslClientAuthenticationOptions sslOptions = new()
                    {
                        RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                        {
                            if (ignoreCertificateErrors)
                                return true;

                            return sslPolicyErrors == SslPolicyErrors.None;
                        }
                    };

                    SocketsHttpHandler socketsHttpHandlerAndroid = new()
                    {
                        SslOptions = sslOptions,
                    };

                    // PreAuthenticate lets the handler send the credentials up front on later
                    // requests to the same server.
                    socketsHttpHandlerAndroid.PreAuthenticate = true;
                    socketsHttpHandlerAndroid.UseProxy = true;
                    socketsHttpHandlerAndroid.Credentials = credentials_;

                    // Passing true gives the client ownership of the handler, so disposing the
                    // client also disposes the handler.
                    _httpClient = new(socketsHttpHandlerAndroid, true);
                    _httpClient.BaseAddress = new Uri(serverUrl);
                    _webDavClient = new WebDavClient(_httpClient);
                }
                else
                {
                    HttpClientHandler httpClientHandler = new HttpClientHandler();

                    httpClientHandler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) =>
                    {
                        if (ignoreCertificateErrors)
                        {
                            return true;
                        }
                        else
                        {
                            return errors == SslPolicyErrors.None;
                        }
                    };

                    httpClientHandler.PreAuthenticate = true;
                    httpClientHandler.UseProxy = true;
                    httpClientHandler.Credentials = credentials_;
                    httpClientHandler.UseDefaultCredentials = false;
                    _httpClient = new(httpClientHandler, true);
                    _httpClient.BaseAddress = new Uri(serverUrl);
                    _webDavClient = new WebDavClient(_httpClient);
                }
            }
            catch (Exception ex)
            {
                return new WebDavLoginResult(false, ex.Message);
            }

            // This OPTIONS request is the first one sent to the server, so bad credentials,
            // certificates or network trouble show up here and not in the setup above. The base
            // URL and clients are already replaced at this point, even if the check then fails.
            try
            {
                HttpRequestMessage requestMessage = new(HttpMethod.Options, _baseUrl);
                var result = await _httpClient.SendAsync(requestMessage);
                result.EnsureSuccessStatusCode();
            }
            catch (Exception optionsEx)
            {
                if (optionsEx.Message.Contains("404")) // the folder tested by the OPTIONS call doesn't exist, but we do have access
                {
                    return new WebDavLoginResult(true, "");
                }
                // Errors are told apart only by their message text. Status codes are looked for in
                // the outer message alone, while the certificate and numeric network codes are
                // also looked for in the direct inner exception.
                if (optionsEx.Message.Contains("405"))
                {
                    return new WebDavLoginResult(false, Resources.WebDavNoAccess);
                }
                else if (NetworkExceptionContains(optionsEx, "Trust"))
                {
                    return new WebDavLoginResult(false, Resources.WebDavCertificateError);
                }
                else if (NetworkExceptionContains(optionsEx, "1001") || NetworkExceptionContains(optionsEx, "1005") || NetworkExceptionContains(optionsEx, "1003"))
                {
                    return new WebDavLoginResult(false, Resources.WebDavTimeoutError);
                }
                else if (NetworkExceptionContains(optionsEx, "1009"))
                {
                    return new WebDavLoginResult(false, Resources.NoInternetConnectionDescription);
                }

                // When the inner exception has a non-empty message it is shown instead of the
                // outer one.
                return new WebDavLoginResult(false, !string.IsNullOrEmpty(optionsEx.InnerException?.Message) ? optionsEx.InnerException.Message : optionsEx.Message);
            }
            return new WebDavLoginResult(true, "");
        }

        /// <summary>
        /// Only a "Not Found" or 404 message means the path is missing. Any other failure is
        /// reported as existing.
        /// </summary>
        public async Task<bool> ExistsAsync(string url)
        {
            try
            {
                return await FolderExists(url);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("Response: Not Found") || ex.Message.Contains("404"))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the path one segment at a time from the base URL. For "a/b/c" it lists "", "a" and
        /// "a/b", looking for "a", "b" and "c" in turn. The result reflects only the last segment.
        /// A 404 on a listing sets it to false and the walk goes on.
        /// </summary>
        private async Task<bool> FolderExists(string url, bool create = false)
        {
            bool exists = false;

            // split into folders
            string[] folders = url.Split('/');
            string folderUrl = string.Empty;
            string previousUrl = string.Empty;

            // check if folder exist, if not, create folder
            foreach (var folder in folders)
            {
                previousUrl = folderUrl;
                if (string.IsNullOrEmpty(folderUrl))
                {
                    folderUrl = folder;
                }
                else
                {
                    folderUrl += folder.Prepend("/");
                }

                try
                {
                    var resources = await ListResources(previousUrl);
                    // Names must match exactly, including case.
                    exists = resources.Any(folder_ => folder_.Name() == folder);

                    // With create set, a missing segment is made here, so the next listing in the
                    // walk can find it.
                    if (!exists && create)
                    {
                        exists = (await _webDavClient.Mkcol(folderUrl)).IsSuccessful;
                    }
                }
                catch (Exception ex)
                {
                    exists = !ex.Message.Contains("Response: Not Found") && !ex.Message.Contains("404");
                }
            }

            return exists;
        }

        public async Task<Uri> CreateFolder(string url)
        {
            // The first pass creates segments as it walks. If the last one still isn't confirmed,
            // every prefix is sent MKCOL again in order from the root, and the results are
            // ignored.
            var exists = await FolderExists(url, true);

            if (!exists)
            {
                // split into folders
                string[] folders = url.Split('/');
                string folderToCreate = string.Empty;

                // check if folder exist, if not, create folder
                foreach (var folder in folders)
                {
                    if (string.IsNullOrEmpty(folderToCreate))
                    {
                        folderToCreate = folder;
                    }
                    else
                    {
                        folderToCreate += "/" + folder;
                    }
                    var result = await _webDavClient.Mkcol(folderToCreate);
                }
            }

            try
            {
                // Returns null when the base URL joined with the path isn't a valid absolute URI.
                return new Uri(_baseUrl + url.Prepend("/"));
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns (found, newer, last modified). A file with no modified date counts as found but
        /// not newer. A 404 from the listing means not found, and any other listing error is
        /// rethrown.
        /// </summary>
        public async Task<(bool, bool /* newer */, DateTime?)> HasNewerFile(string uploadedFilename, string folder, DateTime dateTime)
        {
            try
            {
                // The server date is compared against the local form of the given time.
                dateTime = dateTime.ToLocalTime();

                IReadOnlyCollection<WebDavResource> resources = await ListResources(folder);

                foreach (var resource in resources)
                {
                    if (resource.Name() == uploadedFilename)
                    {
                        if (resource.LastModifiedDate != null)
                        {
                            if (resource.LastModifiedDate > dateTime)
                            {
                                return (true, true, resource.LastModifiedDate.Value);
                            }
                        }
                        return (true, false, resource.LastModifiedDate);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("404"))
                {
                    return (false, false, null);
                }
                throw;
            }
            return (false, false, null);
        }

        /// <summary>
        /// A failed PUT throws with its status, so this method never returns false.
        /// </summary>
        public async Task<bool> UploadFile(string uploadedFilename, IStorageFileWrapper file, Uri folder, CancellationTokenSource cancellationTokenSource)
        {
            Uri destUri = new Uri(folder.ToString().Append("/") + uploadedFilename);

            using var stream = await file.OpenStreamForReadAsync();
            var result = await _webDavClient.PutFile(destUri, stream);

            if (!result.IsSuccessful)
            {
                throw new Exception($"{result.StatusCode}: {result.Description}");
            }

            return true;
        }

        /// <summary>
        /// Returns null when no resource in the folder has that name. Listing failures are passed
        /// on to the caller.
        /// </summary>
        public async Task<DateTime?> GetModifiedDate(string file, string folder)
        {
            var resources = await ListResources(folder);

            foreach (var resource in resources)
            {
                if (resource.Name() == file)
                {
                    return resource.LastModifiedDate;
                }
            }
            return null;
        }

        public async Task<DateTime?> GetModifiedDate(Uri uri, string folder)
        {
            var resources = await ListResources(folder);

            foreach (var resource in resources)
            {
                // URIs are matched by exact string equality, so the same resource written in a
                // different form (escaped, or absolute instead of relative) won't match.
                if (resource.Uri == uri.ToString())
                {
                    return resource.LastModifiedDate;
                }
            }
            return null;
        }

        /// <summary>
        /// An empty prefix accepts every resource, whatever its extension. Otherwise both the
        /// prefix and the extension must match.
        /// </summary>
        public async Task<(bool, Uri)> GetNewestFile(string folder, string fileExtension, string filePrefix)
        {
            var list = await ListResources(folder);

            var filteredList = new List<WebDavResource>();

            foreach (var item in list)
            {
                if (string.IsNullOrEmpty(filePrefix) || (item.Name().StartsWith(filePrefix) && item.Name().EndsWith(fileExtension)))
                {
                    filteredList.Add(item);
                }
            }

            if (filteredList.Count > 0)
            {
                // "Newest" means the greatest name in default string order, not the latest
                // modified date. So file names must sort by time for this to pick the latest file.
                Uri uri = new Uri(filteredList.OrderByDescending(item => item.Name())?.FirstOrDefault()?.Uri);

                return (true, uri);
            }

            return (false, null);
        }

        public async Task<IStorageFileWrapper> DownloadFile(StorageFolderType storageFolderType, string folder, Uri sourcefile, string destfile, CancellationTokenSource cancellationTokenSource)
        {
            // Only the last segment of sourcefile is used, resolved under folder. For folder "x"
            // and a source ending in "/y/f.z", the path fetched is "x/f.z".
            var sourceFileName = folder + "/" + sourcefile.ToString().LastSeparatedPart('/');

            var response = await _webDavClient.GetProcessedFile(sourceFileName);

            if (!response.IsSuccessful)
            {
                throw new Exception($"{response.StatusCode}: {response.Description}");
            }

            // The local file is created, replacing any existing one, only after the server
            // response has succeeded.
            var storageFile = await (await _storageService.GetFolder(storageFolderType)).CreateFileAsync(destfile, CreationCollisionOption.ReplaceExisting);

            using (var destfileStream = await storageFile.OpenStreamForWriteAsync())
            {
                await response.Stream.CopyToAsync(destfileStream);
            }

            return storageFile;
        }

        Task<JToken> ICloudDriveService.CreateFolder(string name)
        {
            throw new NotImplementedException();
        }

        public Task<JToken> CreateFolder(string name, string parentFolder)
        {
            throw new NotImplementedException();
        }

        public Task<string> UploadFile(string name, IStorageFileWrapper storageFile, string folder, CancellationTokenSource cancellationTokenSource = null)
        {
            throw new NotImplementedException();
        }

        public Task<string> UploadFile(string name, IStorageFileWrapper storageFile, CancellationTokenSource cancellationTokenSource = null)
        {
            throw new NotImplementedException();
        }

        public Task<IStorageFileWrapper> DownloadFile(StorageFolderType folderType, string id, string name, string folder, CancellationTokenSource cancellationTokenSource = null)
        {
            throw new NotImplementedException();
        }

        public Task<IStorageFileWrapper> DownloadFile(StorageFolderType folderType, string id, string name, CancellationTokenSource cancellationTokenSource = null)
        {
            throw new NotImplementedException();
        }

        public Task<JToken> GetFolder(string name, string parentFolder)
        {
            throw new NotImplementedException();
        }

        public Task<JToken> GetFolder(string name)
        {
            throw new NotImplementedException();
        }

        public Task<List<JToken>> GetFolders(string parentFolder)
        {
            throw new NotImplementedException();
        }

        public Task<List<JToken>> GetFiles(string parentFolder)
        {
            throw new NotImplementedException();
        }

        public Task<JToken> GetFileByName(string id)
        {
            throw new NotImplementedException();
        }

        public Task<JToken> GetFileByName(string name, string parentFolder)
        {
            throw new NotImplementedException();
        }

        public Task<JToken> GetFileById(string name)
        {
            throw new NotImplementedException();
        }

        Task<Tuple<bool, JToken>> ICloudDriveService.GetNewestFile(string parentFolder, string fileExtension, string filePrefix)
        {
            throw new NotImplementedException();
        }

        public Task<(bool, bool, DateTime?)> HasNewerFile(string parentFolder, string fileExtension, DateTime dateTime, string filePrefix = "")
        {
            throw new NotImplementedException();
        }

        public Task<Tuple<bool, DateTime>> GetModifiedDate(JToken file)
        {
            throw new NotImplementedException();
        }

        public Task<Tuple<bool, DateTime>> GetModifiedDate(JObject file)
        {
            throw new NotImplementedException();
        }

        public Task<bool> PerformLogout()
        {
            throw new NotImplementedException();
        }

        public WebAuthenticationResponse ContinueLogin(Uri uri, string state, string codeVerifier)
        {
            throw new NotImplementedException();
        }

        public Task<ulong> GetQuotaBytesLeft()
        {
            throw new NotImplementedException();
        }

        public Task<string> GetUserName()
        {
            throw new NotImplementedException();
        }

        public Task DeleteFile(string fileId)
        {
            throw new NotImplementedException();
        }

        public Task<Tuple<bool, JToken>> GetNewestEventFile(string parentFolder, string fileExtension)
        {
            throw new NotImplementedException();
        }

        public Task<(int, List<string>)> LoadEventFiles(string parentFolder, string fileExtension, int beginningWithEventIndex)
        {
            throw new NotImplementedException();
        }

        public Task RenameFile(string id, string name)
        {
            throw new NotImplementedException();
        }
    }
}
