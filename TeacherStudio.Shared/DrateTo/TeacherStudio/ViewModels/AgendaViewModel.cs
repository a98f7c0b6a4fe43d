using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The agenda page; the agenda itself is loaded by ScheduleViewModel (AgendaDays).
/// </summary>
public class AgendaViewModel : ObservableRecipient
{
}
