using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A student with contacts and general remark; Init must run before any member is read.
/// </summary>
public class StudentViewModel : ObservableRecipient
{
    private readonly IDataService _dataService;
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private Student _student;
    private List<PhoneContactViewModel>? _phoneContacts;
    private List<EmailContactViewModel>? _emailContacts;

    public StudentViewModel(IDataService dataService, ITeacherStudioSettingsService settingsService, IRequestScopeFactory requestScopeFactory)
    {
        _dataService = dataService;
        _settingsService = settingsService;
        _requestScopeFactory = requestScopeFactory;
    }

    public void Init(Student student)
    {
        _student = student;
    }

    protected IDataService DataService => _dataService;

    protected IRequestScopeFactory RequestScopeFactory => _requestScopeFactory;

    public Student Student => _student;

    public string FirstName => _student.firstName;

    public string LastName => _student.lastName;

    public string DisplayName => _student.GetDisplayName(_settingsService);

    public string Address => _student.address;

    public string DisplayBirthday => _student.GetBirthday()?.ToString("d") ?? string.Empty;

    public IList<PhoneContactViewModel> PhoneContacts =>
        _phoneContacts ??= _dataService.GetPhoneContacts(_student).Select(contact => _requestScopeFactory.CreatePhone(contact, false)).ToList();

    public IList<EmailContactViewModel> EmailContacts =>
        _emailContacts ??= _dataService.GetEmailContacts(_student).Select(contact => _requestScopeFactory.CreateEmail(contact, false)).ToList();

    /// <summary>
    /// True where the student is shown in one of its courses (StudentInCourseViewModel).
    /// </summary>
    public virtual bool HasCourse => false;

    /// <summary>
    /// The general remark; a change is written to the database at once.
    /// </summary>
    public string Remark
    {
        get => _student.remark;
        set
        {
            if (_student.remark == value) return;
            _student.remark = value;
            _dataService.UpdateObject(_student);
            OnPropertyChanged();
        }
    }
}
