using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Base for the add-list dialogs: course selection, title, date and the save command with its
    /// enable rule.
    /// </summary>
    public abstract class AddCoreChecklistViewModel : ObservableObject
    {
        private readonly IDataService _dataService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IRequestScopeFactory _requestScopeFactory;
        private readonly ICommandService _commandService;
        private string _title;
		private DateTime _selectedDate;
		private ObservableCollection<ObservableObject> _courses;
        private ObservableObject _selectedCourse;
        private bool _showCourseSelection;
		private bool _showDateSelection = true;
		private bool _showTitle = true;
		private RelayCommand _saveCommand;

        public AddCoreChecklistViewModel(IDataService dataService, IDispatcherService dispatcherService, IRequestScopeFactory requestScopeFactory, ICommandService commandService)
        {
            _dataService = dataService;
            _dispatcherService = dispatcherService;
            _requestScopeFactory = requestScopeFactory;
		    _commandService = commandService;
			_selectedDate = DateTime.Today;
		}

        /// <summary>
        /// Without a course the dialog shows the course picker and preselects the first course;
        /// with a course it preselects that one.
        /// </summary>
        public virtual void Init(Course course)
        {
            if (course == null)
            {
                ShowCourseSelection = true;
                SelectedCourse = Courses.FirstOrDefault(); 
			}
            else
            {
                SelectedCourse = _requestScopeFactory.CreateCourse(course);
			}
		}

		public ICommandService CommandService
        { 
            get
            {
                return _commandService;
            }
        }

        public IDataService DataService
        {
            get
            {
                return _dataService;
            }
        }

        public IRequestScopeFactory RequestScopeFactory
        {
            get
            {
                return _requestScopeFactory;
            }
        }

		public bool ShowCourseSelection
		{
			get
			{
				return _showCourseSelection;
			}
			set
			{
				SetProperty(ref _showCourseSelection, value);
			}
		}

		public bool ShowDateSelection
		{
			get
			{
				return _showDateSelection;
			}
			set
			{
				SetProperty(ref _showDateSelection, value);
			}
		}

		public bool ShowTitle
		{
			get
			{
				return _showTitle;
			}
			set
			{
				SetProperty(ref _showTitle, value);
			}
		}

		public ObservableObject SelectedCourse
        {
            get 
            {
                // Falls back to the first course when nothing is selected, so reading this can
                // load Courses.
                return _selectedCourse ?? (_selectedCourse = Courses.FirstOrDefault());
            }
            set 
            {
                // Skips notifying the save command when the same course is set again.
                if(_selectedCourse != value)
                {
                    SetProperty(ref _selectedCourse, value);
                    
                    // The save command's enable state depends on the course, so it is notified
                    // after every change.
                    SaveCommand.NotifyCanExecuteChanged();
                }
            }
        }

        public string Title
        {
            get 
            {
                return _title;
            }
            set 
            {
                SetProperty(ref _title, value);

                SaveCommand.NotifyCanExecuteChanged();
            }
        }

		public DateTime SelectedDate
		{
			get
			{
				// Only the date part is kept; the time of day is dropped both on set and on get.
				return _selectedDate.Date;
			}
			set
			{
				SetProperty(ref _selectedDate, value.Date);
			}
		}

		/// <summary>
		/// Built once on first read and sorted by title with a natural comparer, so "Class 2" comes
		/// before "Class 10".
		/// </summary>
		public virtual ObservableCollection<ObservableObject> Courses
        {
            get
            {
                if(_courses == null)
                {
                    _courses = new ObservableCollection<ObservableObject>();
                    foreach (var course in _dataService.GetCourses(false, false).OrderBy(course => course.title, new NaturalSortComparer<string>(true)))
                    {
                        _courses.Add(_requestScopeFactory.CreateCourse(course));
                    }
                }
                return _courses;
            }
        }

        public RelayCommand SaveCommand
        {
			get
			{
				return _saveCommand ?? (_saveCommand = new RelayCommand(SaveCommandExecute, CanSaveCommand));
			}
		}

		/// <summary>
		/// Reads the fields directly, so the SelectedCourse fallback to the first course does not
		/// count here.
		/// </summary>
		protected virtual bool CanSaveCommand()
		{
			return _selectedCourse != null && !string.IsNullOrEmpty(_title);
		}

		protected abstract void SaveCommandExecute();

		private async Task<ObservableCollection<CourseViewModel>> GetCourses()
        {
            List<Course> courses = null;
            await Task.Run(() =>
                {
                    courses = _dataService.GetCourses(false, false).ToList();
                });

            return new ObservableCollection<CourseViewModel>(courses.OrderBy(course => course.title, new NaturalSortComparer<string>(true)).Select(course => _requestScopeFactory.CreateCourse(course)).ToList());
        }
    }
}
