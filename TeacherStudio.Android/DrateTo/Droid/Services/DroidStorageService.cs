using System;
using System.Threading.Tasks;
using Android.App;
using Microsoft.Maui.ApplicationModel;
using DrateTo.ServiceInterfaces;
using Environment = Android.OS.Environment;
using System.IO;
using global::TeacherStudio.Avalonia.Services;

namespace DrateTo.Droid.Services
{
    public class DroidStorageFileWrapper : MobileStorageFileWrapper
    {
        public DroidStorageFileWrapper(string path) : base(path)
        {
        }

        protected override IStorageFileWrapper CreateFileWrapper(string path)
        {
            return new DroidStorageFileWrapper(path);
        }
    }

    public class DroidStorageFolderWrapper : MobileStorageFolderWrapper
    {
        public DroidStorageFolderWrapper(string path) : base(path)
        {
        }

        protected override IStorageFileWrapper CreateFileWrapper(string path)
        {
            return new DroidStorageFileWrapper(path);
        }

        protected override IStorageFolderWrapper CreateFolderWrapper(string path)
        {
            return new DroidStorageFolderWrapper(path);
        }
    }

    public class DroidStorageService : AvaloniaStorageService
    {
        private readonly IDispatcherService _dispatcherService;

        public DroidStorageService(IApplicationInfoService applicationInfoService,
                                   IAvaloniaTopLevelService avaloniaTopLevelService, IDispatcherService dispatcherService) :
                            base(applicationInfoService, avaloniaTopLevelService)
        {
            _dispatcherService = dispatcherService;
        }

        public async Task<bool> CheckPermission()
        {
            try
            {
                // Android versions above S (API 31) return true before any check, so on those
                // devices the Downloads path is used without asking.
                if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.S)
                {
                    return true; // storage permission is no longer needed after Android 12
                }

                // On S and below, write permission is checked first and a prompt is shown only
                // when it isn't already granted.
                var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

                if (status != PermissionStatus.Granted)
                {
                    Permissions.ShouldShowRationale<Permissions.StorageWrite>();

                    // The request goes through the dispatcher because the permission dialog has to
                    // be raised on the UI thread.
                    status = await _dispatcherService.Invoke(() => Permissions.RequestAsync<Permissions.StorageWrite>());
                    return status == PermissionStatus.Granted;
                }
                else if (status == PermissionStatus.Granted)
                {
                    return true;
                }
                else if (status != PermissionStatus.Unknown)
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns an empty string when permission is denied, and callers must check for it.
        /// Otherwise the path is Downloads/&lt;app name&gt;[/subFolder], and the folder is not
        /// created here.
        /// </summary>
        public override async Task<string> GetFolderInDownloads(string subFolder = "")
        {
            bool permitted = await CheckPermission();

            if (!permitted)
                return string.Empty;

            var path = System.IO.Path.Combine(Environment.ExternalStorageDirectory.AbsolutePath, Environment.DirectoryDownloads, ApplicationInfoService.GetAppName());

            if (!string.IsNullOrEmpty(subFolder))
                path = System.IO.Path.Combine(path, subFolder);

            return path;
        }

        public override async Task<IStorageFolderWrapper> GetLocalFolder()
        {
            return new DroidStorageFolderWrapper(GetLocalFolderPath());
        }

        public override async Task<IStorageFolderWrapper> GetTemporaryFolder()
        {
            return new DroidStorageFolderWrapper(GetTemporaryFolderPath());
        }

        /// <summary>
        /// The path always ends up under ".local/share". If the platform folder already contains
        /// that segment it is kept, otherwise the segment is appended.
        /// </summary>
        public override string GetLocalFolderPath()
        {
            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            if (!documentsPath.Contains(".local/share"))
            {
                documentsPath = Path.Combine(documentsPath, ".local/share");
            }
            return documentsPath;
        }

        /// <summary>
        /// Unlike the local folder, this creates the directory on every call, and an existing one
        /// is left as it is.
        /// </summary>
        protected override string GetTemporaryFolderPath()
        {
            string temporaryFolderPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "temp");
            Directory.CreateDirectory(temporaryFolderPath);
            return temporaryFolderPath;
        }

        /// <summary>
        /// If permission is denied, the wrapper is built around an empty path.
        /// </summary>
        public override async Task<IStorageFolderWrapper> GetDownloadsFolder(string subFolder)
        {
            return new DroidStorageFolderWrapper(await GetFolderInDownloads(subFolder));
        }

        /// <summary>
        /// Returns null when permission is denied. The collision option decides the final name
        /// within the resolved folder.
        /// </summary>
        public override async Task<IStorageFileWrapper> CreateFileInDownloads(string subFolder, string desiredName,
                                                                  CreationCollisionOption creationCollisionOption = CreationCollisionOption.FailIfExists)
        {
            string folder = await GetFolderInDownloads(subFolder);

            if (string.IsNullOrEmpty(folder))
                return null;

            desiredName = CreateUniqueFilenameInDownloads(desiredName, creationCollisionOption, folder);
            return new DroidStorageFileWrapper(Path.Combine(folder, desiredName));
        }
    }
}
