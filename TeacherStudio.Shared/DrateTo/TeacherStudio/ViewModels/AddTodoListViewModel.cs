using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels
{
    public class AddTodoListViewModel : AddCoreChecklistViewModel
    {
        private Appointment _appointment;
		private string _todos;
        
        public AddTodoListViewModel(IDataService dataService, IDispatcherService dispatcherService, IRequestScopeFactory requestScopeFactory, ICommandService commandService)
			: base(dataService, dispatcherService, requestScopeFactory, commandService)
		{

		}

		/// <summary>
		/// With an appointment, the date is fixed to its first day and the date and title inputs
		/// are hidden.
		/// </summary>
		public void Init(Course course, Appointment appointment)
        {
            base.Init(course);
            
            _appointment = appointment;
            
            if(_appointment != null)
            {
                SelectedDate = _appointment.firstDay;
				ShowDateSelection = false;
				ShowTitle = false;
            }
        }

        protected Appointment Appointment
        {
            get
            {
                return _appointment;
            }
        }

        public override ObservableCollection<ObservableObject> Courses
        {
            get 
            {
                var courses = base.Courses;
				var firstC = courses.FirstOrDefault();
				// Inserts the no-course item once, since the base list is cached and the dummy
				// then stays first; an empty list gets no dummy.
				if (firstC != null && firstC is not DummySelectionItemViewModel)
				{
					courses.Insert(0, RequestScopeFactory.CreateDummySelectionItem(Resources.TodoListNoCourse));
				}
				return courses;
            }
        }

        public string Todos
        {
            get 
            {
                return _todos;
            }
            set 
            { 
                SetProperty(ref _todos, value);

                SaveCommand.NotifyCanExecuteChanged();
            }
        }

		protected override bool CanSaveCommand()
		{
			return base.CanSaveCommand() && !string.IsNullOrEmpty(_todos);
		}

		protected override async void SaveCommandExecute()
		{
			// A selected dummy no-course item is not a CourseViewModel, so it saves with course id
			// -1.
			Course course = SelectedCourse is CourseViewModel && SelectedCourse != null ? ((CourseViewModel)SelectedCourse).Course : null;
			// -1 marks no course or no appointment.
			await CommandService.AddTodoList(course != null? course.id : -1, _appointment != null? _appointment.id : -1, Title, SelectedDate, _todos);
		}
    }
}
