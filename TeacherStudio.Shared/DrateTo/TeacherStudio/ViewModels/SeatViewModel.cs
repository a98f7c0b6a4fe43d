using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// One place of a seating plan: the student seated there while the plan is edited, or the
/// student's row of the lesson the plan is shown in; empty when nobody sits there.
/// </summary>
public class SeatViewModel : ObservableObject
{
    private StudentViewModel? _student;

    public int Column { get; init; }
    public int Row { get; init; }

    public StudentViewModel? Student
    {
        get => _student;
        set
        {
            if (SetProperty(ref _student, value))
            {
                OnPropertyChanged(nameof(IsEmpty));
            }
        }
    }

    public LessonDetailStudentRowViewModel? Lesson { get; init; }

    public bool IsEmpty => Student == null && Lesson == null;

    public string Initials => Lesson?.Lesson.Student.Initials() ?? string.Empty;
}
