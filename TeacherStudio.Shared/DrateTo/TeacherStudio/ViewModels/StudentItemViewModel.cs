using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System;
using System.Collections.ObjectModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// List row for one student in a course aggregate; Init must run before any property is read.
/// </summary>
public class StudentItemViewModel : ObservableRecipient
{
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly IContentDialogService _contentDialogService;
    private readonly IDataService _dataService;
    private readonly ICommandService _commandService;

    private StudentCourseAggregate _studentCourse;
    private StudentAvatarViewModel _studentAvatar;
    private ObservableCollection<MenuItemViewModel> _menuItems;
    private RelayCommand _deleteStudentCommand;

    public StudentItemViewModel(
        ITeacherStudioSettingsService settingsService,
        IRequestScopeFactory requestScopeFactory,
        IContentDialogService contentDialogService,
        IDataService dataService,
        ICommandService commandService)
    {
        _settingsService = settingsService;
        _requestScopeFactory = requestScopeFactory;
        _contentDialogService = contentDialogService;
        _dataService = dataService;
        _commandService = commandService;
    }

    public void Init(StudentCourseAggregate studentCourse)
    {
        _studentCourse = studentCourse ?? throw new ArgumentNullException("studentCourse");
    }

    public StudentCourseAggregate StudentCourse => _studentCourse;

    public Student Student => _studentCourse.Student;

    /// <summary>
    /// With last-name-first enabled, FirstName and LastName swap, so bound columns follow the
    /// display order.
    /// </summary>
    public string FirstName => _settingsService.ShowStudentsLastNameFirst
        ? Student.lastName
        : Student.firstName;

    public string LastName => _settingsService.ShowStudentsLastNameFirst
        ? Student.firstName
        : Student.lastName;

    public string DisplayName => StudentViewModelHelper.GetDisplayName(Student, _settingsService);

    public string Initials => _studentCourse.Student.Initials();

    /// <summary>
    /// Created on first access only, so rows that are never shown do not build an avatar.
    /// </summary>
    public StudentAvatarViewModel StudentAvatar => _studentAvatar ??= _requestScopeFactory.CreateStudentAvatar(Student);

    /// <summary>
    /// A new collection is built on every read, so binding identity changes each time.
    /// </summary>
    public ObservableCollection<MenuItemViewModel> MenuItems => new ObservableCollection<MenuItemViewModel>
    {
        new MenuItemViewModel(Resources.Delete, DeleteStudentCommend)
    };

    protected override void OnDeactivated()
    {
        if (_studentAvatar != null)
        {
            // Deactivating the avatar disposes its mutex, so its photo loads stop working
            // afterwards.
            _studentAvatar.IsActive = false;
        }
        base.OnDeactivated();
    }

    public override string ToString()
    {
        return DisplayName;
    }

    public void UpdateDisplayName(Student student)
    {
        if (student != null)
        {
            // Copies into the existing Student instance, so anything else holding that instance
            // also sees the new name.
            Student.firstName = student.firstName;
            Student.lastName = student.lastName;
            OnPropertyChanged(nameof(FirstName));
            OnPropertyChanged(nameof(LastName));
            OnPropertyChanged(nameof(DisplayName));
        }
    }

    public void UpdateImage()
    {
        StudentAvatar.InvalidateImage();
    }

    #region RelayCommands

    public RelayCommand DeleteStudentCommend => _deleteStudentCommand
        ?? (_deleteStudentCommand = new RelayCommand(DeleteStudentCommandExecute));

    private async void DeleteStudentCommandExecute()
    {
        DialogResult result = await _contentDialogService.ShowConfirmationDialog(
            Resources.DeleteStudentHeader,
            string.Format(Resources.DeleteStudentMessage, _studentCourse.Student.FullName()),
            Resources.Delete,
            Resources.Cancel);
        if (result == DialogResult.Primary)
        {
            await _commandService.DeleteStudent(_studentCourse.Student.id);

            // The list reloads through the message rather than removing this row directly.
            Messenger.Send(new ReloadStudentMasterDetailMessage());
        }
    }

    #endregion RelayCommands
}
