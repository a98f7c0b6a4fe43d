using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Common base of agenda rows, so days and appointments can share one list.
    /// </summary>
    public class AgendaItemViewModel : ObservableObject
    {
    }
}
