using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

public partial class ImportStudentsSettingsViewModel : ObservableRecipient
{
    private readonly ICSVParserService _csvParserService;
    private readonly IDataService _dataService;
    private readonly ICommandService _commandService;
    private readonly IContentDialogService _contentDialogService;
    private readonly IFileOpenPickerService _fileOpenPickerService;

    /// <summary>
    /// These dependencies serve both partial files of this class.
    /// </summary>
    public ImportStudentsSettingsViewModel(ICSVParserService csvParserService, IDataService dataService,
        ICommandService commandService, IContentDialogService contentDialogService, IFileOpenPickerService fileOpenPickerService)
    {
        _csvParserService = csvParserService;
        _dataService = dataService;
        _commandService = commandService;
        _contentDialogService = contentDialogService;
        _fileOpenPickerService = fileOpenPickerService;
    }

    /// <summary>
    /// Imports the students of a CSV file opened with the app into the course the user chooses.
    /// </summary>
    public async Task ImportFile(IStorageFileWrapper file)
    {
        // Parsing must finish first, because Import reads Students.
        await ContinueImport(file);
        await Import();
    }
}
