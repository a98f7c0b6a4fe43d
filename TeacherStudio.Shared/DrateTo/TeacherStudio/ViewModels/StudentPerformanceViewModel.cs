using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A student's row in the course performance table; the cells follow the header items from index 6.
/// </summary>
public class StudentPerformanceViewModel : ObservableRecipient
{
    private readonly Course _course;
    private readonly Student _student;
    private List<StudentPerformanceCellViewModel> _cells;
    private RelayCommand _showCommand;

    public StudentPerformanceViewModel(Course course, Student student, StudentAvatarViewModel studentAvatar)
    {
        _course = course;
        _student = student;
        Student = studentAvatar;
    }

    public StudentAvatarViewModel Student { get; }

    internal Student StudentModel => _student;

    public string DisplayFirstName => _student.firstName;

    public string DisplayLastName => _student.lastName;

    public string MissingNoExcuseCountString { get; private set; }
    public string MissingWithExcuseCountString { get; private set; }
    public string LateCountString { get; private set; }
    public string LateExcusedCountString { get; private set; }
    public string NoHomeworkCountString { get; private set; }
    public string NoMaterialCountString { get; private set; }

    /// <summary>
    /// Cells skip the six attendance headers, so Cells[i] belongs to HeaderItems[i + 6].
    /// </summary>
    public List<StudentPerformanceCellViewModel> Cells
    {
        get => _cells;
        set => SetProperty(ref _cells, value);
    }

    public void SetCounts(int missingNoExcuse, int missingWithExcuse, int late, int lateExcused, int noHomework, int noMaterial)
    {
        MissingNoExcuseCountString = missingNoExcuse.ToString();
        MissingWithExcuseCountString = missingWithExcuse.ToString();
        LateCountString = late.ToString();
        LateExcusedCountString = lateExcused.ToString();
        NoHomeworkCountString = noHomework.ToString();
        NoMaterialCountString = noMaterial.ToString();
        // An empty property name tells bindings that every property changed, since the count
        // setters raise nothing themselves.
        OnPropertyChanged(string.Empty);
    }

    /// <summary>
    /// Uses this row's Messenger; the message carries the student and course entities, not the row.
    /// </summary>
    public RelayCommand ShowCommand => _showCommand ??= new RelayCommand(() => Messenger.Send(new SelectStudentMessage(_student, _course)));
}
