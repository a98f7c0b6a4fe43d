using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog for renaming a student; the caller saves with SaveChanges after the primary button.
/// </summary>
public class EditStudentNameViewModel : ContentDialogViewModelBase
{
    private readonly ICommandService _commandService;
    private Student _student;
    private string _firstName;
    private string _lastName;

    public EditStudentNameViewModel(ICommandService commandService)
    {
        _commandService = commandService;
    }

    public void Init(Student student)
    {
        _student = student;
        _firstName = student.firstName;
        _lastName = student.lastName;
    }

    public override string Title => Resources.EditName;

    public override string PrimaryButtonText => Resources.Save;

    public string FirstName
    {
        get => _firstName;
        set
        {
            // Re-queries the primary button only when the value really changed.
            if (SetProperty(ref _firstName, value)) RaisePrimaryButtonCanExecuteChanged();
        }
    }

    public string LastName
    {
        get => _lastName;
        set
        {
            if (SetProperty(ref _lastName, value)) RaisePrimaryButtonCanExecuteChanged();
        }
    }

    /// <summary>
    /// Save stays disabled while either name is null or empty.
    /// </summary>
    protected override bool CanPrimaryButtonExecute() => !string.IsNullOrEmpty(FirstName) && !string.IsNullOrEmpty(LastName);

    /// <summary>
    /// Does nothing; the names are written only when the caller calls SaveChanges.
    /// </summary>
    protected override void PrimaryButtonCommandExecute()
    {
    }

    /// <summary>
    /// Writes the names and keeps every other value of the student.
    /// </summary>
    public async Task SaveChanges()
    {
        var birthday = _student.GetBirthday();
        // Passes the student's current id, birthday, address, picture and gender back so only the
        // names change; the flag is true only when a birthday exists.
        await _commandService.UpdateStudent(_student.id, FirstName, LastName, _student.studentId, birthday.HasValue, birthday, _student.address, _student.picture, (Gender)_student.gender);
        // The local copy is updated after the awaited update, so a thrown update leaves the old
        // names in place.
        _student.firstName = FirstName;
        _student.lastName = LastName;
    }
}
