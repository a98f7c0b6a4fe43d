using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using System;
using System.Threading.Tasks;

namespace DrateTo.TeacherStudio.Droid.Services
{


	public class DroidPlatformSpecificService : IPlatformSpecificService
	{
        private readonly IStorageService _storageService;
        private readonly IApplicationInfoService _applicationInfoService;
        private readonly IBackupService _backupService;

        SettingsViewModel _settings;
				
        public DroidPlatformSpecificService(IStorageService storageService, IApplicationInfoService applicationInfoService,
																				SettingsViewModel settingsViewModel, IBackupService backupService)
        {
            _storageService = storageService;
            _applicationInfoService = applicationInfoService;
			_settings = settingsViewModel;
			_backupService = backupService;
		}

        /// <summary>
        /// Consumes the file handed over by the activity and clears it afterwards, so the same file
        /// is not imported twice.
        /// </summary>
        public async Task AndroidOpenFile()
        {
            var file = global::TeacherStudio.Android.ActivityHelper.Instance.OpenFile;
            if (file != null)
            {
                var f = await _storageService.GetFileFromPathAsync(file);
                if (f != null)
                {
                    switch (global::TeacherStudio.Android.ActivityHelper.Instance.OpenFileType)
                    {
                        // CSV files continue the student-list import, and both backup formats go
                        // to the backup loader.
                        case global::TeacherStudio.Android.ImportFileType.Csv:
                            _settings.ImportStudentsSettings.ContinueImport(f);
                            break;
                        case global::TeacherStudio.Android.ImportFileType.Tssync:
                        case global::TeacherStudio.Android.ImportFileType.TeacherStudio:
                            _backupService.LoadBackupFromFile(f);
                            break;

                    }
                }

                // The pending file is cleared even when it could not be resolved or its type
                // matched no case.
                global::TeacherStudio.Android.ActivityHelper.Instance.OpenFile = null;
            }
        }
    }


}
