using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog that edits title (Topic) and notes (Description) of one appointment: they are stored as
/// a lesson's plan is.
/// </summary>
public class EditAppointmentTitleNotesViewModel(ICommandService commandService) : ChangeLessonPlanQuickViewModel(commandService)
{
    public override string Title => Resources.AppointmentEdit;
}
