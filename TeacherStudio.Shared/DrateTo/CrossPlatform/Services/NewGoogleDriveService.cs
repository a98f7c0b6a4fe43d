using DrateTo.TeacherStudio.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using TeacherStudio.Core.Services;
using TeacherStudio.Core.Services.Events;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;

namespace DrateTo.CrossPlatform.Services
{
    public class JTokenId
    {
        public string id { get; set; }
    }
    /// <summary>
    /// Keeps all app files in the Drive appDataFolder space; folder arguments are accepted for the
    /// interface but every folder resolves to appDataFolder.
    /// </summary>
    public class NewGoogleDriveService : NewGoogleCloudService, INewGoogleDriveService
    {

        public event EventHandler<BackgroundTransferProgressChangedEventArgs> UploadBackgroundProgressChanged;
        public event EventHandler<BackgroundTransferProgressChangedEventArgs> DownloadBackgroundProgressChanged;

        public event EventHandler<TransferProgressChangedEventArgs> UploadProgressChanged;
        protected void CallUploadProgressChanged(ulong bytesSend, ulong totalBytesToSend, int progress, TransferStage stage)
        {
            UploadProgressChanged?.Invoke(this, new TransferProgressChangedEventArgs(bytesSend, totalBytesToSend, progress, stage));
        }
        public event EventHandler<TransferProgressChangedEventArgs> DownloadProgressChanged;
        protected void CallDownloadProgressChanged(ulong bytesReceived, ulong totalBytesToReceive, int progress,
            TransferStage stage)
        {
            DownloadProgressChanged?.Invoke(this,
                new TransferProgressChangedEventArgs(bytesReceived, totalBytesToReceive, progress, stage));
        }

        private readonly IStorageService _storageService;
        private readonly IWebAuthenticationService _webAuthenticationService;
        private readonly IPlatformService _platformService;

        public NewGoogleDriveService(IStorageService storageService, IWebAuthenticationService webAuthenticationService, IPlatformService platformService
           ) : base(webAuthenticationService, platformService)
        {
            _storageService = storageService;
            _webAuthenticationService = webAuthenticationService;
            _platformService = platformService;
        }

        public string DefaultParentFolder => "appDataFolder";
        private const string _googleDriveAboutUri = "https://www.googleapis.com/drive/v3/about/";
        private const string _googleDriveUri = "https://www.googleapis.com/drive/v3/files/";
        private const string _googleUploadUri = "https://www.googleapis.com/upload/drive/v3/files/";
        public override string DisplayName => Resources.NewGoogleAccount;

        public override CloudProvider CloudProvider => CloudProvider.NewGoogle;

        public WebAuthenticationResponse ContinueLogin(Uri uri, string state, string codeVerifier)
        {
            return _webAuthenticationService.ParseResponse(uri, state, codeVerifier);
        }
        public async Task<JToken> CreateFolder(string name)
        {
            // Folders are not created; the fixed appDataFolder id stands in for any requested
            // folder.
            return Newtonsoft.Json.Linq.JToken.FromObject(new JTokenId { id = "appDataFolder" });
        }
        public async Task<JToken> CreateFolder(string name, string parentFolder)
        {
            return Newtonsoft.Json.Linq.JToken.FromObject(new JTokenId { id = "appDataFolder" });
        }

        public virtual async Task<IStorageFileWrapper> 
            DownloadFile(StorageFolderType folderType, string id, string name, string folder, CancellationTokenSource cancellationTokenSource)
        {
            // Create destination file
            var storageFile =
                await (await _storageService.GetFolder(folderType)).CreateFileAsync(name, CreationCollisionOption
                    .ReplaceExisting);

            // Get URI from Google
            string fileUri = _googleDriveUri + id + "?alt=media";
            // The first request already downloads the content with alt=media; the second request
            // below repeats it against the final request URI after any redirect.
            var response = await Get(fileUri);
            response.EnsureSuccessStatusCode();

            // Get the download link and start downloading of file
            var downloadUrlResult = response.RequestMessage.RequestUri.ToString();
            var result = await Get(downloadUrlResult);
            result.EnsureSuccessStatusCode();

            using (Stream inputStream = await result.Content.ReadAsStreamAsync())
            {
                using (Stream outputStream = await storageFile.OpenStreamForWriteAsync())
                {
                    await _storageService.CopyStream(inputStream, outputStream, (totalBytesRead) =>
                    {
                        // Total size is not known here, so total and percent are reported as zero
                        // and only the byte count moves.
                        CallDownloadProgressChanged(totalBytesRead, 0, 0, TransferStage.GoogleGet);
                    });
                }
            }

            return storageFile;
        }

        public async Task<IStorageFileWrapper> DownloadFile(StorageFolderType folderType, string id, string name, CancellationTokenSource cancellationTokenSource = null)
        {
            return await DownloadFile(folderType, id, name, DefaultParentFolder, cancellationTokenSource);
        }

        public async Task<JToken> GetFileById(string id)
        {
            string fileUri = _googleDriveUri + id + "?fields=id,name,modifiedTime";
            var response = await Get(fileUri);
            response.EnsureSuccessStatusCode();
            return JToken.Parse(await response.Content.ReadAsStringAsync());
        }

        private static string EscapeQueryValue(string value)
        {
            // Backslash is doubled first, then quotes escaped, so the added backslashes are not
            // escaped again; the result is then URL-encoded for the q parameter.
            return Uri.EscapeDataString(value.Replace("\\", "\\\\").Replace("'", "\\'"));
        }

        /// <summary>
        /// parentFolder is not used in the query; the search is always limited to the appDataFolder
        /// space and excludes trashed files.
        /// </summary>
        private async Task<string> GetResources(string name, string mimeType, string parentFolder = "root", string fulltext = "")
        {
            string uri = _googleDriveUri;
            uri += "?q=trashed=false";
            if (!string.IsNullOrEmpty(name))
            {
                // Drive query terms are joined with "+and+", which the server reads as spaces
                // between terms.
                uri += "+and+name='" + EscapeQueryValue(name) + "'";
            }
            if (!string.IsNullOrEmpty(mimeType))
            {
                uri += "+and+mimeType='" + EscapeQueryValue(mimeType) + "'";
            }
            if (!string.IsNullOrEmpty(fulltext))
            {
                uri += "+and+fullText+contains+'" + EscapeQueryValue(fulltext) + "'";
            }
            uri += "&spaces=appDataFolder";

            HttpResponseMessage response = await Get(uri);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        public async Task<JObject> GetFiles(string name, string parentFolder = "root", string fulltext = "")
        {
            return JObject.Parse(await GetResources(name, null, parentFolder, fulltext));
        }

        public async Task<JToken> GetFolder(string name, string parentFolder)
        {
            return await GetFolder(name);
        }

        public async Task<JToken> GetFolder(string name)
        {
            return Newtonsoft.Json.Linq.JToken.FromObject(new JTokenId { id = "appDataFolder" });
        }

        /// <summary>
        /// No quota check is done; the largest value means callers never see a size limit.
        /// </summary>
        public async Task<ulong> GetQuotaBytesLeft()
        {
            return ulong.MaxValue;
        }

        public async Task<JToken> GetNewestFile(JToken[] ids)
        {
            Tuple<DateTime, JToken> newestFile = null;

            // One metadata request per id; with an empty array no request is made and null is
            // returned.
            for (int i = 0; i < ids.Length; i++)
            {
                JToken id = ids[i];
                string fileUri = _googleDriveUri + id["id"].ToString() + "?fields=id,name,mimeType,modifiedTime";
                var response = await Get(fileUri);
                response.EnsureSuccessStatusCode();
                JToken file = JObject.Parse(await response.Content.ReadAsStringAsync());
                // Parsed with the current culture; the first entry seeds the newest, and on equal
                // times the earlier entry is kept.
                DateTime newTime = DateTime.Parse(file["modifiedTime"].ToString());
                if (i == 0)
                {
                    newestFile = new Tuple<DateTime, JToken>(newTime, id);
                }
                else
                {
                    if (newTime > newestFile.Item1)
                    {
                        newestFile = new Tuple<DateTime, JToken>(newTime, id);
                    }
                }
            }
            if (newestFile != null)
            {
                return newestFile.Item2;
            }
            return null;
        }

        public async Task<(bool exists, bool newerFile, DateTime? responseDate)> HasNewerFile(string filename, string parentFolder, DateTime dateTime)
        {
            var file = await GetFiles(filename, parentFolder);
            // Throws if the response has no files array, since Count needs a token to iterate.
            bool foundFile = file[GoogleDriveStrings.files].Count() > 0;

            if (foundFile)
            {
                var temp = await GetNewestFile(file[GoogleDriveStrings.files].ToArray()!);
                // Fetches modifiedTime again for the chosen file even though GetNewestFile already
                // read it.
                var newTime = (await GetFileById(temp[GoogleDriveStrings.id].ToString()))[GoogleDriveStrings.modifiedTime].ToString();


                if (DateTime.TryParse(newTime, out DateTime newDate))
                {
                    // Only a strictly later time counts as newer; an equal time returns newerFile
                    // false and no responseDate.
                    if (newDate > dateTime)
                    {
                        return (true, true, newDate);
                    }
                }
            }
            return (foundFile, false, null);
        }

        public async Task<(bool exists, bool newerFile, DateTime? responseDate)> HasNewerFile(string parentFolder, string fileExtension, DateTime dateTime, string filePrefix = "")
        {
            // fileExtension is passed as the full-text search term, so any file whose content or
            // name contains it can match; filePrefix is not used.
            Tuple<bool, JToken> result = await GetNewestFile(parentFolder, fileExtension, filePrefix);

            if (result.Item1)
            {
                var newTime = (await GetFileById(result.Item2[GoogleDriveStrings.id].ToString()))[GoogleDriveStrings.modifiedTime].ToString();

                if (DateTime.TryParse(newTime, out DateTime newDate))
                {
                    if (newDate > dateTime)
                    {
                        return (true, true, newDate);
                    }
                    // Unlike the name-based overload, this one returns the found time even when it
                    // is not newer.
                    return (true, false, newDate);
                }
            }

            return (result.Item1, false, null);
        }

        public async Task<Tuple<bool, JToken>> GetNewestFile(string parentFolder, string fileExtension, string filePrefix = "")
        {
            JObject json = await GetFiles(string.Empty, parentFolder, fileExtension);
            if (json[GoogleDriveStrings.files].Count() == 0)
            {
                return new Tuple<bool, JToken>(false, null);
            }

            JToken newestFile = await GetNewestFile(json[GoogleDriveStrings.files].ToArray()!);
            return new Tuple<bool, Newtonsoft.Json.Linq.JToken>(true, newestFile);
        }

        public static byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public async Task<JToken?> GetFile(string name, string parentFolder = "root", string fulltext = "")
        {
            // When several files share the name, whichever the server lists first is used.
            return (await GetFiles(name, parentFolder, fulltext))[GoogleDriveStrings.files].FirstOrDefault();
        }

        public virtual async Task<string> UploadFile(string name,
                                                     IStorageFileWrapper storageFile,
                                                     string folder,
                                                     CancellationTokenSource cancellationTokenSource = null)
        {
            // We only want the name, not the path, as we are using appDataFolder instead
            if (name.Contains("/"))
            {
                name = name.LastSeparatedPart('/');
            }

            // find out which method we're using
            JToken? file = await GetFile(name, folder);

            var fileExists = file != null;
            var query = _googleUploadUri;
            // An existing file is overwritten in place by id, keeping a single copy per name;
            // otherwise a new file is created with multipart metadata.
            if (fileExists)
            {
                query += file[GoogleDriveStrings.id].ToString();
            }
            else
            {
                query += "?uploadType=multipart";
            }

            // The read stream and wrappers are not disposed here.
            var stream = await storageFile.OpenStreamForReadAsync();
            var fileContent = await _storageService.GetProgressStreamContent(stream, (totalBytesRead) =>
            {
                CallUploadProgressChanged(totalBytesRead, 0, 0, TransferStage.GooglePost);
            }).ReadAsStreamAsync();

            var mimeType = "application/octet-stream";

            // The whole file is buffered into memory before sending, so progress reports fire
            // while reading into the buffer, not while bytes go over the network.
            var content1 = new ByteArrayContent(ReadFully(fileContent));
            content1.Headers.ContentType = new MediaTypeHeaderValue(mimeType);
            HttpResponseMessage response = null;
            if (fileExists)
            {
                response = await Patch(query, content1, HttpCompletionOption.ResponseHeadersRead);
            }
            else
            {
                var data = new JObject()
                {
                    { GoogleDriveStrings.name, name },
                    { GoogleDriveStrings.parents, new JArray() { "appDataFolder" } }
                };

                var content2 = new StringContent(data.ToString());
                content2.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                // Metadata must come before the file body in a Drive multipart upload; the parents
                // entry places the new file in appDataFolder.
                var content3 = new MultipartFormDataContent { { content2, "metadata" }, { content1, "file" } };
                response = await Send(HttpMethod.Post,
                                               query, content3, HttpCompletionOption.ResponseHeadersRead, true);
            }
            response.EnsureSuccessStatusCode();
            var result2 = await response.Content.ReadAsStringAsync();
            // Parsed only to throw if the reply is not JSON; the raw text is what is returned.
            JObject.Parse(result2);

            return result2;
        }

        public virtual async Task<string> UploadFile(string name, IStorageFileWrapper storageFile, CancellationTokenSource cancellationTokenSource = null)
        {
            return await UploadFile(name, storageFile, DefaultParentFolder, cancellationTokenSource);
        }
    }
}
