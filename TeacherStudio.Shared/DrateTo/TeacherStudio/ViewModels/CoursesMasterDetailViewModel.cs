using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Master list of courses with search, a hide filter and multiselection, plus the detail view for
/// the selected course.
/// </summary>
public class CoursesMasterDetailViewModel : MasterDetailViewModel<Course, CourseItemViewModel, CourseDetailViewModel, CourseSortingViewModel>
{
    #region Services

    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly ICourseDataService _courseDataService;
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IContentDialogService _contentDialogService;
    private readonly ICommandService _commandService;

    #endregion

    #region private properties

    private CourseSortingViewModel _courseSorting;
    private CourseTreeAggregate _courseTree;

    #endregion

    #region .ctor: init services

    public CoursesMasterDetailViewModel(IRequestScopeFactory requestScopeFactory, ICourseDataService courseDataService, ITeacherStudioSettingsService settingsService,
        IContentDialogService contentDialogService, ICommandService commandService)
    {
        _requestScopeFactory = requestScopeFactory;
        _courseDataService = courseDataService;
        _settingsService = settingsService;
        _contentDialogService = contentDialogService;
        _commandService = commandService;
    }

    #endregion

    public override bool IsSortingAvailable => true;

    public override bool IsSearchingAvailable => true;

    public override bool IsMultiselectionAvailable => true;

    public CourseSortingViewModel CourseSorting => _courseSorting ?? (_courseSorting = _requestScopeFactory.CreateCourseSorting(this));

    protected override async void AddItemCommandExecute()
    {
        var addCourse = _requestScopeFactory.CreateAddCourse();
        await _contentDialogService.ShowAsync(addCourse, Resources.AddCourse, template: "AddCourseTemplate", primaryButtonText: Resources.Add, primaryButtonCommand: addCourse.SaveCommand,
            secondaryButtonText: Resources.Cancel, secondaryButtonCommand: addCourse.CancelSaveCommand);
    }

    protected override async void DeleteSelectedItemsCommandExecute()
    {
        if (await _contentDialogService.ShowConfirmationDialog(Resources.DeleteCourseHeader, string.Format(Resources.DeleteCoursesMessage, MultiSelectedItems.Count), Resources.Delete, Resources.Cancel) ==
            DialogResult.Primary)
        {
            // All selected ids are deleted in one call before any per-course "CourseDeleted"
            // message is sent.
            await _commandService.DeleteCourses(MultiSelectedItems.Cast<CourseItemViewModel>().Select(vm => vm.Course.id).ToList());
            foreach (CourseItemViewModel vm in MultiSelectedItems)
            {
                Messenger.Send<Course, string>(vm.Course, "CourseDeleted");
            }
            Messenger.Send(new UpdateScheduleMessage());
            Messenger.Send(new ReloadCourseMasterDetailMessage());
            // Reloading clears MultiSelectedItems and rebuilds Items, so it must come after the
            // loop that reads the selection.
            await LoadItems();
            ToggleSelection();
        }
    }

    protected override bool Filter(CourseItemViewModel item) => FilterForHiddenState(item) && FilterForSearchQuery(Query, item);

    /// <summary>
    /// Hidden courses pass only when the HideCourses setting is off.
    /// </summary>
    private bool FilterForHiddenState(CourseItemViewModel item) => !_settingsService.HideCourses || !item.IsHidden;

    private bool FilterForSearchQuery(string queryText, CourseItemViewModel item)
    {
        // An empty or null query matches every course.
        if (string.IsNullOrEmpty(queryText))
            return true;
        // Matching ignores case by comparing invariant upper-case text; a missing course id only
        // skips the id check. For example, "ma" matches the title "Math".
        return item.Title.ToUpperInvariant().Contains(queryText.ToUpperInvariant()) ||
               !string.IsNullOrEmpty(item.DisplayId) && item.DisplayId.ToUpperInvariant().Contains(queryText.ToUpperInvariant());
    }

    protected override List<CourseItemViewModel> SortItems(List<CourseItemViewModel> items) => items.OrderBy(item => item.Course.title).ToList();

    protected override CourseSortingViewModel CreateSorting() => _requestScopeFactory.CreateCourseSorting(this);

    #region LoadItems

    public override Task LoadItems()
    {
        // The cache is invalidated first so the course tree is read fresh, not from a stale
        // snapshot.
        _courseDataService.Invalidate();
        Filters.Clear();
        _courseTree = _courseDataService.GetCourseTree();
        
        // The list always starts with one "All courses" filter, which is selected below.
        Filters.Insert(0, _requestScopeFactory.CreateItemFilter(Resources.AllCourses));

        Items?.Clear();
        MultiSelectedItems?.Clear();
        
        // Only running courses from the tree become list items.
        Items = _courseTree.RunningCourses.Select(course => CreateItemViewModel(course.RunningCourse)).ToList();

        Items = SortItems(Items);
        SelectedFilter = Filters.First();

        return Task.CompletedTask;
    }

    #endregion

    protected override CourseItemViewModel CreateItemViewModel(Course model) => _requestScopeFactory.CreateCourseItem(model);

    protected override CourseDetailViewModel CreateDetail(CourseItemViewModel itemViewModel)
    {
        if (itemViewModel == null)
            throw new ArgumentNullException(nameof(itemViewModel));

        return _requestScopeFactory.CreateCourseDetail(this, itemViewModel.Course);
    }

    public void UpdateCourse(Course course)
    {
        // SingleOrDefault throws if two items share the course id; no match just skips the item
        // update.
        var itemViewModel = Items.SingleOrDefault(student_ => student_.Course.id == course.id);
        itemViewModel?.Update(course);

        Detail?.Update();
    }
}
