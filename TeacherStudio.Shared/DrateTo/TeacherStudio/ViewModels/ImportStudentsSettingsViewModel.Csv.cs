using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The import page: a CSV file is read first and its students shown, then imported into the course
/// the user chooses.
/// </summary>
public partial class ImportStudentsSettingsViewModel
{
    private IList<CsvStudent> _students = [];
    private AsyncRelayCommand? _openFileCommand;
    private AsyncRelayCommand? _importCommand;

    public IList<CsvStudent> Students
    {
        get => _students;
        private set
        {
            SetProperty(ref _students, value);
            // Runs on every assignment, even of an equal list, so Import's enabled state is always
            // re-evaluated.
            ImportCommand.NotifyCanExecuteChanged();
        }
    }

    public AsyncRelayCommand OpenFileCommand => _openFileCommand ??= new AsyncRelayCommand(OpenFile);

    /// <summary>
    /// Enabled only while parsed students are waiting; clearing the list disables it again.
    /// </summary>
    public AsyncRelayCommand ImportCommand => _importCommand ??= new AsyncRelayCommand(Import, () => Students.Count > 0);

    private async Task OpenFile()
    {
        var picker = _fileOpenPickerService.CreateFileOpenPicker();
        picker.FileTypeFilters.Add(new FilePickerFileType("CSV") { Patterns = ["*.csv"] });
        var file = await picker.PickSingleFileAsync(new Dictionary<string, object>());
        // A null file leaves the current list untouched.
        if (file != null)
        {
            await ContinueImport(file);
        }
    }

    /// <summary>
    /// Reads the students of the file; a file without the name columns is reported.
    /// </summary>
    public async Task ContinueImport(IStorageFileWrapper file)
    {
        try
        {
            Students = await _csvParserService.ParseStudents(file);
        }
        catch (FormatException e)
        {
            // Clears students from an earlier file, so Import is disabled after a bad file. Only
            // FormatException is caught here.
            Students = [];
            await _contentDialogService.ShowInformationDialog(Resources.CsvImportError, e.Message, Resources.Close);
        }
    }

    private async Task Import()
    {
        var courses = _dataService.GetCourses(false, false);
        var index = await _contentDialogService.ShowSelectionDialog(Resources.ImportStudents, Resources.Choose, courses.Select(c => c.title).ToList());
        // A negative index means the selection was cancelled; nothing is imported.
        if (index < 0)
        {
            return;
        }

        // Indexes the same list the titles were built from, so index and course line up.
        var course = courses[index];
        foreach (var s in Students)
        {
            // Students are imported one at a time in file order, each awaited before the next.
            await _commandService.ImportStudentFromCsv(course.id, s.FirstName, s.LastName, s.StudentId, s.Birthday, s.Address, s.Phone, s.Email, s.Gender);
        }
        Messenger.Send(new CourseChangedMessage(course));
        // The count is read before the list is cleared below.
        await _contentDialogService.ShowInformationDialog(Resources.ImportStudents, string.Format(Resources.CSVImportStudentSuccessfull, Students.Count, course.title), Resources.Close);
        Students = [];
    }
}
