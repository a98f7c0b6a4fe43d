/*
 * A view-model for one student's attendance cell in a lesson-detail list. Init stores the course,
 * student, appointment and attendance record, and caches a status that defaults to Present when
 * there is no record. A click builds an attendance edit through the request scope factory. When
 * that edit finishes, the cell fetches a missing record, recomputes the cached status and raises
 * change notifications for its display properties.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

public class AttendanceStatusCellViewModel : LessonDetailStudentCellViewModel
{
    #region Services

    private readonly IDataService _dataService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly IPlatformService _platformService;

    #endregion

    #region private properties

    private Course _course;
    private Student _student;
    private Appointment _appointment;
    private Attendance _attendance;
    /// <summary>
    /// Cached status that Icon, ModifierIcon, IsLate and IsPresent read; it changes only in Init
    /// and EditAttendanceFinished.
    /// </summary>
    private AttendanceStatusEnum _attendanceStatus;
    private EditAttendanceViewModel _editAttendance;

    #endregion

    #region .ctor: init services

    public AttendanceStatusCellViewModel(IDataService dataService, IRequestScopeFactory requestScopeFactory, IPlatformService platformService)
    {
        _dataService = dataService;
        _requestScopeFactory = requestScopeFactory;
        _platformService = platformService;
    }

    #endregion

    public void Init(Course course, Student student, Appointment appointment, Attendance attendance)
    {
        _course = course;
        _student = student;
        _appointment = appointment;
        _attendance = attendance;

        // A null record means nothing is stored yet, so the cell shows Present.
        if (_attendance != null)
            _attendanceStatus = _attendance.attendancestatusFK.GetAttendanceStatus();
        else
            _attendanceStatus = AttendanceStatusEnum.Present;
    }

    public string Icon => IsLate ? "\uE823" : "\uE2AF";

    public string ModifierIcon => _attendanceStatus.GetModifierIcon();

    /// <summary>
    /// Late and Skip both count as late and so share the same Icon.
    /// </summary>
    public bool IsLate => _attendanceStatus == AttendanceStatusEnum.Late ||
                          _attendanceStatus == AttendanceStatusEnum.Skip;

    public bool IsPresent => _attendanceStatus == AttendanceStatusEnum.Present;

    public ResourcesInstance Resources => LocalizedStrings.LocalizedResourcesInstance;

    /// <summary>
    /// Reads the record on every call, unlike the cached field, which is why EditAttendanceFinished
    /// uses it to refresh that cache.
    /// </summary>
    public AttendanceStatusEnum AttendanceStatus
    {
        get
        {
            if (_attendance == null)
                return AttendanceStatusEnum.Present;

            return _attendance.attendancestatusFK.GetAttendanceStatus();
        }
    }

    /// <summary>
    /// Only the properties derived from the cached status are notified; AttendanceStatus itself is
    /// not.
    /// </summary>
    private void UpdateUiStates()
    {
        OnPropertyChanged(nameof(Icon));
        OnPropertyChanged(nameof(ModifierIcon));
        OnPropertyChanged(nameof(IsLate));
        OnPropertyChanged(nameof(IsPresent));
    }

    protected override void ClickedCommandExecute(object sender) => ChangeAttendance(sender);

    private async void ChangeAttendance(object sender)
    {
        var membership = _dataService.GetCourseMembership(_course, _student);

        _editAttendance = _requestScopeFactory.CreateNewAttendanceEdit(_course, _student, _appointment, _attendance, membership);
        // Subscribing before awaiting the edit means a Finished event raised during the edit still
        // reaches this cell.
        _editAttendance.Finished += EditAttendanceFinished;

        // After the edit, UWP waits for the Finished event to refresh; other platforms refresh here.
        await _editAttendance.EditAttendance(sender);

        if (!_platformService.IsUWP)
        {
            EditAttendanceFinished(this, EventArgs.Empty);
        }
    }

    private void EditAttendanceFinished(object sender, EventArgs e)
    {
        // Unsubscribing stops this edit instance from triggering the refresh again, since each
        // click creates and subscribes a new edit.
        _editAttendance.Finished -= EditAttendanceFinished;
        // A student without a record before the edit gets one from the edit.
        _attendance ??= _dataService.GetAttendance(_course, _student, _appointment, false);
        _attendanceStatus = AttendanceStatus;
        UpdateUiStates();
    }
}
