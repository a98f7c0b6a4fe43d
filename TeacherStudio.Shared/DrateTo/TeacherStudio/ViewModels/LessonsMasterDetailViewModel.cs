using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The lessons master-detail page; no caller uses members yet.
/// </summary>
public class LessonsMasterDetailViewModel : ObservableRecipient
{
}
