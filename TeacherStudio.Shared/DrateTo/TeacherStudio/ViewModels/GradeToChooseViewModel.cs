using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A grade offered in the "ChooseGradeTemplate": its text and the value a record stores for it.
/// </summary>
public class GradeToChooseViewModel : ObservableObject
{
    public string Title { get; init; }

    public int Grade { get; init; }
}
