/*
 * Adapts the shared Avalonia storage service for iOS. "Download" locations resolve to the
 * documents folder. Files and folders made through the base class are flagged for exclusion from
 * device backup before they are returned. Local and temporary data live under a TeacherStudio
 * folder in application data, which is created on demand.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;
using Foundation;
using TeacherStudio.Avalonia.Services;

namespace DrateTo.iOS.Services
{
    public class AppleStorageService : AvaloniaStorageService
    {
        public AppleStorageService(IApplicationInfoService applicationInfoService, IAvaloniaTopLevelService avaloniaTopLevelService) : base(applicationInfoService, avaloniaTopLevelService)
        {
        }

        /// <summary>
        /// A null or empty subFolder returns the documents root itself; otherwise the subfolder is
        /// created if absent, so "Reports" yields documents/Reports, which exists on return.
        /// </summary>
        public override async Task<string> GetFolderInDownloads(string subFolder)
        {
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            if (!string.IsNullOrEmpty(subFolder))
            {
                string subFolderPath = Path.Combine(documentsPath, subFolder);
                if (!Directory.Exists(subFolderPath))
                    Directory.CreateDirectory(subFolderPath);
                return subFolderPath;
            }
            return documentsPath;
        }

        protected override string GetUniqueFilename(string desiredName)
        {
            string filename = base.GetUniqueFilename(desiredName);
            // The backup exclusion is applied to whatever path the base class picks, before the
            // caller receives it.
            NSFileManager.SetSkipBackupAttribute(filename, true);
            return filename;
        }

        public override async Task<IStorageFileWrapper> CreateFileInDownloads(string subFolder, string desiredName, CreationCollisionOption creationCollisionOption = CreationCollisionOption.FailIfExists)
        {
            IStorageFileWrapper storageFile = await base.CreateFileInDownloads(subFolder, desiredName, creationCollisionOption);
            NSFileManager.SetSkipBackupAttribute(storageFile.Path, true);
            return storageFile;
        }

        public override async Task<IStorageFolderWrapper> CreateFolderInDownloads(string desiredName)
        {
            IStorageFolderWrapper folder = await base.CreateFolderInDownloads(desiredName);
            NSFileManager.SetSkipBackupAttribute(folder.FullPath, true);
            return folder;
        }

        public override string GetLocalFolderPath()
        {
            var folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TeacherStudio");
            // CreateDirectory does nothing when the folder already exists, so calling it on every
            // access is harmless and guarantees the path exists.
            Directory.CreateDirectory(folderPath);
            return folderPath;
        }

        protected override string GetTemporaryFolderPath()
        {
            // The temp folder sits inside the same TeacherStudio folder as GetLocalFolderPath, and
            // CreateDirectory builds both levels if neither exists yet.
            var folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TeacherStudio", "temp");
            Directory.CreateDirectory(folderPath);
            return folderPath;
        }
    }
}
