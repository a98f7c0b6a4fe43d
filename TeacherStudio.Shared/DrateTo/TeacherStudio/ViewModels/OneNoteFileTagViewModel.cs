using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using System;
using System.IO;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Name is used both as the display name and as the suggested file name. Its extension becomes
    /// the default extension.
    /// </summary>
    public class OneNoteFileTag
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }

    public class OneNoteFileTagViewModel : ObservableObject
    {
        ILauncherService _launcherService;
        IFileSavePickerService _fileSavePickerService;

        public OneNoteFileTagViewModel(ILauncherService launcherService, IFileSavePickerService fileSavePickerService)
        {
            _launcherService = launcherService;
            _fileSavePickerService = fileSavePickerService;
        }

        private OneNoteFileTag _fileTag;

        public void Init(OneNoteFileTag fileTag)
        {
            _fileTag = fileTag;
        }

        public string DisplayName => _fileTag.Name;

        private RelayCommand _openOneNoteFileCommand;
        public RelayCommand OpenOneNoteFileCommand =>
        _openOneNoteFileCommand ?? (_openOneNoteFileCommand = new RelayCommand(OpenOneNoteFileCommandExecute));

        /// <summary>
        /// This opens a save picker pre-filled from the tag's name. The picker's result is not used
        /// here.
        /// </summary>
        private async void OpenOneNoteFileCommandExecute()
        {
            var savePicker = _fileSavePickerService.CreateFileSavePicker();

            savePicker.DefaultFileExtension = Path.GetExtension(_fileTag.Name);
            savePicker.SuggestedFileName = _fileTag.Name;

            await savePicker.PickSaveFileAsync();
        }
    }
}
