using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Helpers;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrateTo.TeacherStudio.ViewModels;

public class CourseViewModel : CourseViewModelBase
{
    public CourseViewModel(IDataService dataService, INavigationService navigationService, IDispatcherService dispatcherService, ITeacherStudioSettingsService settingsService, ILauncherService launcherService, IStorageService storageService, IContentDialogService contentDialogService, IFlyoutService flyoutService, IPlatformService platformService, ITileService tileService, ILoggingService loggingService, IExcelService excelService, IEmailService emailService, IMessageBoxService messageBoxService, IRequestScopeFactory requestScopeFactory, ICommandService commandService, IAssetsService assetsService) : base(dataService, navigationService, dispatcherService, settingsService, launcherService, storageService, contentDialogService, flyoutService, platformService, tileService, loggingService, excelService, emailService, messageBoxService, requestScopeFactory, commandService, assetsService)
    {

        // Token "EditGradingSystem" scopes this registration: only EditFinalScoreViewModel
        // messages sent with that token refresh the grading tree.
        this.Messenger.Register<CourseViewModel, EditFinalScoreViewModel, string>(this, "EditGradingSystem", (r, m) => EditGradingSystemMessageReceived(m));

    }

    private List<MenuItemViewModel> _addMenuItems;
    public List<MenuItemViewModel> AddStudentMenuItems
    {
        get
        {
            return _addMenuItems ?? (_addMenuItems = new List<MenuItemViewModel>() {
                    new MenuItemViewModel(Resources.AddStudentHeader, AddStudentCommand),
                    new MenuItemViewModel(Resources.AddExistingStudent, ShowImportStudentDialogCommand),
                });
        }
    }

    /// <summary>
    /// A new list is built on every read, so ShowHideText is picked up fresh each time the menu
    /// binds, unlike AddStudentMenuItems, which is cached.
    /// </summary>
    public List<MenuItemViewModel> MenuItems
    {
        get
        {

            return new List<MenuItemViewModel>() {
                new MenuItemViewModel(Resources.Show, ShowCommand),
                new MenuItemSeparatorViewModel(),
                new MenuItemViewModel(Resources.Edit, EditCourseCommand),
                new MenuItemViewModel(ShowHideText, ShowHideCommand),
                new MenuItemSeparatorViewModel(),
                new MenuItemViewModel(Resources.Delete, ShowDeleteFlyoutCommand),
            };
        }
    }

    /// <summary>
    /// Not cached: each read asks the factory for a new edit view model, which is why raising a
    /// change for this property yields a fresh tree.
    /// </summary>
    public GradingTreeViewModel EditGradingTree
    {
        get
        {
            return RequestScopeFactory.CreateGradingTreeEdit(Course, !HasGradeTree);
        }
    }

  StudentsPerformanceViewModel _studentsPerformance;
    public StudentsPerformanceViewModel StudentsPerformance
    {
        get
        {
            // Created once per course view model; it is not rebuilt if Course later changes.
            return _studentsPerformance ?? (_studentsPerformance = RequestScopeFactory.CreateStudentsPerformance(Course));
        }
    }

    RelayCommand<StudentViewModel>? _showNextStudentCommand;
    public RelayCommand<StudentViewModel> ShowNextStudentCommand
    {
        get
        {
            return _showNextStudentCommand ?? (_showNextStudentCommand = new RelayCommand<StudentViewModel>(ShowNextStudentCommandExecute, CanShowNextStudentCommand));
        }
    }

    /// <summary>
    /// Relies on CanShowNextStudentCommand having passed; an unknown student gives index -1 and
    /// selects the first entry, and the last student would throw.
    /// </summary>
    private void ShowNextStudentCommandExecute(StudentViewModel student)
    {
        var students = Students;
        // Students are matched by id, not by reference, so a rebuilt StudentViewModel for the same
        // student still matches.
        var index = students.FindIndex(student_ => student_.Student.id == student.Student.id);
        index += 1;
        var nextStudent = students.ElementAt(index);
        // A null course is sent here, whereas SwitchStudentCommand sends the current Course.
        Messenger.Send(new SelectStudentMessage(nextStudent.Student, null));
    }

    public bool CanShowNextStudentCommand(StudentViewModel student)
    {
        if (student == null)
        {
            return false;
        }
        var students = Students;
        var index = students.FindIndex(student_ => student_.Student.id == student.Student.id);

        // An id not found gives -1, which is below Count - 1, so this returns true unless the list
        // is empty.
        return index < students.Count - 1;
    }

    RelayCommand<StudentViewModel>? _showPreviousStudentCommand;
    public RelayCommand<StudentViewModel> ShowPreviousStudentCommand
    {
        get
        {
            return _showPreviousStudentCommand ?? (_showPreviousStudentCommand = new RelayCommand<StudentViewModel>(ShowPreviousStudentCommandExecute, CanShowPreviousStudentCommand));
        }
    }

    /// <summary>
    /// Index 0 or a missing student would make ElementAt throw; the CanExecute guard below keeps
    /// index above 0.
    /// </summary>
    private void ShowPreviousStudentCommandExecute(StudentViewModel student)
    {
        var students = Students;
        var index = students.FindIndex(student_ => student_.Student.id == student.Student.id);
        index -= 1;
        var nextStudent = students.ElementAt(index);
        Messenger.Send(new SelectStudentMessage(nextStudent.Student, null));
    }

    public bool CanShowPreviousStudentCommand(StudentViewModel student)
    {
        if (student == null)
        {
            return false;
        }
        var students = Students;
        var index = students.FindIndex(student_ => student_.Student.id == student.Student.id);

        // Also false for a student not in the list, since FindIndex returns -1.
        return index > 0;
    }

    RelayCommand<StudentViewModel>? _switchStudentCommand;
    public RelayCommand<StudentViewModel> SwitchStudentCommand
    {
        get
        {
            return _switchStudentCommand ?? (_switchStudentCommand = new RelayCommand<StudentViewModel>(SwitchStudentCommandExecute));
        }
    }

    private void SwitchStudentCommandExecute(StudentViewModel student)
    {
        Messenger.Send(new SelectStudentMessage(student.Student, Course));
    }

    RelayCommand<object>? _editCourseCommand;
    public RelayCommand<object> EditCourseCommand
    {
        get
        {
            return _editCourseCommand ?? (_editCourseCommand = new RelayCommand<object>(EditCourseCommandExecute));
        }
    }


    /// <summary>
    /// Not cached: every read creates a new grading keys view model from the factory.
    /// </summary>
    public GradingKeysViewModel GradingKeys
    {
        get
        {
            return RequestScopeFactory.CreateGradingKeys(Course);
        }
    }

    private EditReusableRemarksViewModel EditReusableRemarks
    {
        get
        {
            return RequestScopeFactory.CreateEditReusableRemarks();
        }
    }

    private async Task ShowEditCourseDialog()
    {
        var editCourseViewModel = RequestScopeFactory.CreateCourseEdit(Course);

        await ContentDialogService.ShowAsync(editCourseViewModel, Resources.EditCourse, "EditCourseTemplate", Resources.Save, editCourseViewModel.SaveCommand, Resources.Cancel);
    }

    /// <summary>
    /// async void because it is a command handler; exceptions from the dialog are not observed by
    /// the caller.
    /// </summary>
    private async void EditCourseCommandExecute(object? frameworkElement)
    {
        await ShowEditCourseDialog();
    }

    /// <summary>
    /// The message content is ignored; its only effect is to make bindings re-read EditGradingTree.
    /// </summary>
    private void EditGradingSystemMessageReceived(EditFinalScoreViewModel msg)
    {
        OnPropertyChanged("EditGradingTree");
    }

}
