using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Picks a student's attendance status in one lesson; on UWP Finished is raised once the status is saved.
/// </summary>
public class EditAttendanceViewModel : ObservableRecipient
{
    private readonly ICommandService _commandService;
    private readonly IContentDialogService _contentDialogService;
    private readonly IFlyoutService _flyoutService;
    private readonly IPlatformService _platformService;

    private Student _student;
    private Appointment _appointment;
    private Attendance _attendance;
    private CourseMembership _courseMembership;
    private RelayCommand<AttendanceStatusViewModel> _changeAttendanceStatusCommand;

    public EditAttendanceViewModel(ICommandService commandService, IContentDialogService contentDialogService, IFlyoutService flyoutService, IPlatformService platformService)
    {
        _commandService = commandService;
        _contentDialogService = contentDialogService;
        _flyoutService = flyoutService;
        _platformService = platformService;
    }

    /// <summary>
    /// attendance is null while the student has no record for the lesson.
    /// </summary>
    public void Init(Course course, Student student, Appointment appointment, Attendance attendance, CourseMembership courseMembership)
    {
        _student = student;
        _appointment = appointment;
        _attendance = attendance;
        _courseMembership = courseMembership;
    }

    public event EventHandler Finished;

    // Skip has no title and is not offered.
    public List<AttendanceStatusViewModel> AttendanceStatuses => Enum.GetValues<AttendanceStatusEnum>().Where(status => status != AttendanceStatusEnum.Skip)
        .Select(status => new AttendanceStatusViewModel(status, status.GetTitle(), status.GetIcon(), status.GetModifierIcon())).ToList();

    public RelayCommand<AttendanceStatusViewModel> ChangeAttendanceStatusCommand =>
        _changeAttendanceStatusCommand ??= new RelayCommand<AttendanceStatusViewModel>(ChangeAttendanceStatusCommandExecute);

    /// <summary>
    /// The caller's record is updated too, since the cell reads its status from it after Finished.
    /// </summary>
    private async void ChangeAttendanceStatusCommandExecute(AttendanceStatusViewModel attendanceStatus)
    {
        await _commandService.UpdateAttendance(_courseMembership.id, _appointment.id, _attendance?.id ?? 0, attendanceStatus.Status);
        if (_attendance != null)
        {
            _attendance.attendancestatusFK = attendanceStatus.Status.GetDBId();
        }
        _contentDialogService.Cancel();
        Messenger.Send(new AttendanceChangedMessage(_attendance?.id ?? 0, _student.id));
        // Only the flyout (UWP) is not awaited by the caller, so only there it waits for Finished.
        if (_platformService.IsUWP)
        {
            Finished?.Invoke(this, EventArgs.Empty);
        }
    }

    public async Task EditAttendance(object sender)
    {
        if (_platformService.IsUWP)
        {
            await _flyoutService.ShowFlyoutAsync(sender, this, "EditAttendanceTemplate");
        }
        else
        {
            await _contentDialogService.ShowAsync(this, Resources.Attendance, "EditAttendanceTemplate", string.Empty, null, Resources.Cancel, null);
        }
    }
}
