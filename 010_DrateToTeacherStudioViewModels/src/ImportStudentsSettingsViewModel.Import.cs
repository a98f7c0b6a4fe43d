using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

public partial class ImportStudentsSettingsViewModel
{
    private readonly ICSVParserService _csvParserService;
    private readonly IDataService _dataService;
    private readonly ICommandService _commandService;
    private readonly IContentDialogService _contentDialogService;

    public ImportStudentsSettingsViewModel(ICSVParserService csvParserService, IDataService dataService,
        ICommandService commandService, IContentDialogService contentDialogService)
    {
        _csvParserService = csvParserService;
        _dataService = dataService;
        _commandService = commandService;
        _contentDialogService = contentDialogService;
    }

    /// <summary>
    /// Imports the students of a CSV file opened with the app into the course the user chooses.
    /// </summary>
    public async Task ImportFile(IStorageFileWrapper file)
    {
        var students = await _csvParserService.ParseStudents(file);
        var courses = _dataService.GetCourses(false, false);
        var index = await _contentDialogService.ShowSelectionDialog(Resources.ImportStudents, Resources.Choose, courses.Select(c => c.title).ToList());
        if (index < 0)
        {
            return;
        }

        var course = courses[index];
        foreach (var s in students)
        {
            await _commandService.ImportStudentFromCsv(course.id, s.FirstName, s.LastName, s.StudentId, s.Birthday, s.Address, s.Phone, s.Email, s.Gender);
        }
        WeakReferenceMessenger.Default.Send(new CourseChangedMessage(course));
    }
}
