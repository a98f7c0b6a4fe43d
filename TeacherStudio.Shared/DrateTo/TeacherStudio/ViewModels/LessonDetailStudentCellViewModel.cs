using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A cell of one student in the lessons table; a click is handled by the kind of cell.
/// </summary>
public class LessonDetailStudentCellViewModel : ObservableObject
{
    private RelayCommand<object>? _clickedCommand;

    public RelayCommand<object> ClickedCommand => _clickedCommand ??= new RelayCommand<object>(ClickedCommandExecute);

    protected virtual void ClickedCommandExecute(object sender)
    {
    }
}
