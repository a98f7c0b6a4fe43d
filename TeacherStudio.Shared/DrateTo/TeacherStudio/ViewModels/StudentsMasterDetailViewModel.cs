using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrateTo.TeacherStudio.ViewModels
{
    public class StudentsMasterDetailViewModel : MasterDetailViewModel<StudentCourseAggregate, StudentItemViewModel, StudentDetailViewModel, StudentSortingViewModel>
    {
        private readonly IDataService _dataService;
        private readonly ICourseDataService _courseDataService;
        private readonly ICourseMembershipDataService _courseMembershipDataService;
        private readonly IRequestScopeFactory _requestScopeFactory;
        private readonly ITeacherStudioSettingsService _settingsService;
        private readonly IContentDialogService _contentDialogService;
        private readonly IAttendancesDataService _attendancesDataService;
        private readonly IGradingDataService _gradingDataService;
        private readonly ICommandService _commandService;

        private StudentSortingViewModel _studentSorting;

        public StudentsMasterDetailViewModel(
            IDataService dataService,
            IRequestScopeFactory requestScopeFactory,
            ITeacherStudioSettingsService settingsService,
            ICourseDataService courseDataService,
            IContentDialogService contentDialogService,
            ICourseMembershipDataService courseMembershipDataService,
            IAttendancesDataService attendancesDataService,
            IGradingDataService gradingDataService,
            ICommandService commandService)
        {
            _dataService = dataService;
            _courseDataService = courseDataService;
            _courseMembershipDataService = courseMembershipDataService;
            _requestScopeFactory = requestScopeFactory;
            _settingsService = settingsService;
            _contentDialogService = contentDialogService;
            _attendancesDataService = attendancesDataService;
            _gradingDataService = gradingDataService;
            _commandService = commandService;
        }

        public void UpdateStudentName(Student student)
        {
            // SingleOrDefault throws if two rows share a student id, so Items must hold each
            // student once.
            StudentItemViewModel item = Items.SingleOrDefault(student_ => student_.Student.id == student.id);
            if (item != null)
            {
                item.UpdateDisplayName(student);
            }
        }

        public void UpdateStudentImage(Student student)
        {
            StudentItemViewModel item = Items.SingleOrDefault(student_ => student_.Student.id == student.id);
            if (item != null)
            {
                item.UpdateImage();
            }
        }

        #region Abstract Overrides

        public override bool IsFilteringAvailable => true;

        public override bool IsSortingAvailable => true;

        public override bool IsSearchingAvailable => true;

        public override bool IsMultiselectionAvailable => true;

        public StudentSortingViewModel StudentSorting => _studentSorting ??= _requestScopeFactory.CreateStudentSorting(this);

        protected async override void DeleteSelectedItemsCommandExecute()
        {
            DialogResult result = await _contentDialogService.ShowConfirmationDialog(
                Resources.DeleteStudentsHeader,
                string.Format(Resources.DeleteStudentsMessage, MultiSelectedItems.Count),
                Resources.Delete,
                Resources.Cancel);
            if (result == DialogResult.Primary)
            {
                // The ids are collected before LoadItems, which clears MultiSelectedItems.
                await _commandService.DeleteStudents(MultiSelectedItems.Cast<StudentItemViewModel>().Select(vm => vm.Student.id).ToList());

                await LoadItems();
                ToggleSelection();
            }
        }

        private bool FilterForCourse(StudentItemViewModel item)
        {
            if (SelectedFilter == null || SelectedFilter.IsAll)
            {
                return true;
            }

            if (SelectedFilter is not ItemFilterCourseViewModel filterCourse)
            {
                return false;
            }

            // By this point IsAll is already false, so only course membership decides the result.
            return SelectedFilter.IsAll || item.StudentCourse.IsMember(filterCourse.Course);
        }

        public override void SelectNextItem()
        {
            base.SelectNextItem();
            SelectFilteredCourse();
        }

        private void SelectFilteredCourse()
        {
            // Keeps the detail view's course in line with the course filter, but only when the
            // selected student belongs to that course.
            if (SelectedFilter is ItemFilterCourseViewModel filterCourse
                && SelectedItem != null
                && SelectedItem.StudentCourse.IsMember(filterCourse.Course))
            {
                // Sends only when the course differs, so the detail is not reloaded for nothing.
                if (filterCourse.Course != Detail?.Header?.CourseSelection?.SelectedCourse?.Course)
                {
                    Messenger.Send(new StudentDetailSelectedCourseChangedMessage(filterCourse.Course));
                }
            }
        }

        public override void SelectPreviousItem()
        {
            base.SelectPreviousItem();
            SelectFilteredCourse();
        }

        protected override void SelectedItemChanged()
        {
            base.SelectedItemChanged();
            SelectFilteredCourse();
        }

        private bool FilterForSearchQuery(string queryText, StudentItemViewModel item)
        {
            if (string.IsNullOrEmpty(queryText))
            {
                return true;
            }

            // Case-insensitive substring match on either name field; for example "an" matches
            // "Anna" or "Jordan".
            return item.FirstName.ToUpperInvariant().Contains(queryText.ToUpperInvariant()) ||
                item.LastName.ToUpperInvariant().Contains(queryText.ToUpperInvariant());
        }

        private bool FilterForActiveStudent(StudentItemViewModel item)
        {
            // With the setting off every student passes; with it on, only active course
            // memberships pass.
            return !_settingsService.FilterForActiveStudents || item.StudentCourse.IsActive();
        }

        protected override List<StudentItemViewModel> SortItems(List<StudentItemViewModel> items)
        {
            return items.OrderBy(item => item.Student, new StudentComparer(
                _settingsService.SortByFirstName,
                _settingsService.SortByIdFirst,
                (Models.GenderSortingStrategy)_settingsService.GenderSortingStrategy)).ToList();
        }

        public override Task LoadItems()
        {
            // Caches are invalidated first so the courses and memberships below are read fresh.
            _courseMembershipDataService.Invalidate();
            _courseDataService.Invalidate();
            _attendancesDataService.Invalidate();
            _gradingDataService.Invalidate();

            Filters.Clear();
            foreach (Course course in _dataService.GetCourses(false, false).OrderBy(c => c.title))
            {
                Filters.Add(_requestScopeFactory.CreateItemFilterCourse(course));
            }
            // "All courses" is inserted at index 0 after the sorted courses, so Filters.First()
            // below selects it.
            Filters.Insert(0, _requestScopeFactory.CreateItemFilter(Resources.AllCourses));

            Items?.Clear();
            MultiSelectedItems?.Clear();

            // Load all students for all courses
            List<StudentCourseAggregate> studentsCourse = _courseMembershipDataService.GetAllStudents();

            Items = new List<StudentItemViewModel>(studentsCourse.Select(
                studentCourse => _requestScopeFactory.CreateStudentItem(studentCourse)));
            // Sorted once at load; a later change to the sort settings needs another SortItems or
            // LoadItems to take effect.
            Items = SortItems(Items);

            // Each reload resets the filter to all courses.
            SelectedFilter = Filters.First();

            Refresh(true);

            return Task.CompletedTask;
        }

        protected override StudentDetailViewModel CreateDetail(StudentItemViewModel itemViewModel)
        {
            if (itemViewModel == null)
            {
                throw new ArgumentNullException("itemViewModel");
            }

            return _requestScopeFactory.CreateStudentDetail(this, itemViewModel.StudentCourse);
        }

        protected override StudentSortingViewModel CreateSorting()
        {
            return _requestScopeFactory.CreateStudentSorting(this);
        }

        protected override bool Filter(StudentItemViewModel item)
        {
            // The course test runs after the cheap active check; the search query is applied last.
            return FilterForActiveStudent(item)
                && FilterForCourse(item)
                && FilterForSearchQuery(Query, item);
        }

        #endregion Abstract Overrides

        protected async override void AddItemCommandExecute()
        {
            var addStudentToCourse = _requestScopeFactory.CreateAddStudentToCourse();
            await Commands.AddStudentCommandExecute(addStudentToCourse, _contentDialogService);

            // NewStudent stays null when the dialog is cancelled, so the list is reloaded only
            // after a real add.
            if (addStudentToCourse.NewStudent != null)
            {
                // New student added, reload view model
                await LoadItems();

                // Re-Select new student
                SelectedItem = Items.FirstOrDefault(item => item.Student.id == addStudentToCourse.NewStudent.id);
            }
        }
    }
}
