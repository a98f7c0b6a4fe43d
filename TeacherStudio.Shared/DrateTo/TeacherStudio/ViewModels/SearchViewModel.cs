using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels
{
	/// <summary>
	/// Searches students, courses and appointments by a lowercased query; the Filtered collections
	/// and Has flags are what the view binds to.
	/// </summary>
	public class SearchViewModel : ObservableObject
	{
		private readonly IDataService _dataService;
		private readonly INavigationService _navigationService;
		private readonly IRequestScopeFactory _requestScopeFactory;
		private string _query;
		private ObservableCollection<StudentViewModel> _filteredStudents;
		private ObservableCollection<CourseViewModel> _filteredCourses;
		private ObservableCollection<AppointmentViewModel> _filteredAppointments;

		public SearchViewModel(IDataService dataService, INavigationService navigationService, IRequestScopeFactory requestScopeFactory)
		{
			_dataService = dataService;
			_navigationService = navigationService;
			_requestScopeFactory = requestScopeFactory;

			Students = new ObservableCollection<StudentViewModel>();
			Courses = new ObservableCollection<CourseViewModel>();
			Appointments = new ObservableCollection<AppointmentViewModel>();

			FilteredStudents = new ObservableCollection<StudentViewModel>();
			FilteredCourses = new ObservableCollection<CourseViewModel>();
			FilteredAppointments = new ObservableCollection<AppointmentViewModel>();
		}

		public ObservableCollection<StudentViewModel> Students { get; private set; }
		public ObservableCollection<CourseViewModel> Courses { get; private set; }
		public ObservableCollection<AppointmentViewModel> Appointments { get; private set; }

		public string Query
		{
			get { return _query; }
			set 
			{ 
				// The query is stored lowercased, so a change only in letter case counts as no
				// change and does not search again.
				bool hasChanged = _query != value.ToLower();

				SetProperty(ref _query, value.ToLower());

				if(hasChanged)
				{
					PerformSearch();
				}
			}
		}

		public bool HasResults
		{
			get
			{
				return HasStudents || HasCourses || HasAppointments;
			}
		}

		public ObservableCollection<StudentViewModel> FilteredStudents
		{
			get { return _filteredStudents; }
			set { SetProperty(ref _filteredStudents, value); }
		}

		public ObservableCollection<CourseViewModel> FilteredCourses
		{
			get { return _filteredCourses; }
			set { SetProperty(ref _filteredCourses, value); }
		}

		public ObservableCollection<AppointmentViewModel> FilteredAppointments
		{
			get { return _filteredAppointments; }
			set { SetProperty(ref _filteredAppointments, value); }
		}

		public bool HasStudents
		{
			get 
			{
				return _filteredStudents.Count > 0;
			}
		}

		public bool HasCourses
		{
			get
			{
				return _filteredCourses.Count > 0;
			}
		}

		public bool HasAppointments
		{
			get 
			{
				return _filteredAppointments.Count > 0;
			}
		}

		private void PerformSearch()
		{
			// An empty query clears the results instead of searching, so every item does not end
			// up matching the empty string.
			if (!string.IsNullOrEmpty(_query))
			{
				// Each search reloads all students, courses and appointments from the data
				// service, so results always reflect current data.
				Students.Clear();
				foreach (var student in _dataService.GetStudents(""))
				{
					Students.Add(_requestScopeFactory.CreateStudent(student));
				}

				Courses.Clear();
				foreach (var course in _dataService.GetCourses(false, false))
				{
					Courses.Add(_requestScopeFactory.CreateCourse(course));
				}

				Appointments.Clear();
				foreach (var appointment in _dataService.GetAppointments())
				{
					Appointments.Add(_requestScopeFactory.CreateAppointment(appointment));
				}

				// Assigning the backing field skips change notification; the OnPropertyChanged
				// calls at the end raise it once for all results.
				_filteredStudents = new ObservableCollection<StudentViewModel>(Students.Where(student =>
				{
					return student.DisplayName.ToLower().Contains(_query, StringComparison.OrdinalIgnoreCase);
				
				}));

				_filteredCourses = new ObservableCollection<CourseViewModel>(Courses.Where(course =>
				{ 
					return course.Title.Contains(_query, StringComparison.OrdinalIgnoreCase);
				}));
				
				_filteredAppointments = FilteredAppointments ?? (FilteredAppointments = new ObservableCollection<AppointmentViewModel>());
				// An appointment whose title and descriptions all match is added once per matching
				// field, so it can appear up to three times.
				var filtered = new List<AppointmentViewModel>();
				filtered.AddRange(Appointments.Where(appointment =>
				{
					return !string.IsNullOrEmpty(appointment.Title) && appointment.Title.Contains(_query, StringComparison.OrdinalIgnoreCase);
				}));
				filtered.AddRange(Appointments.Where(appointment =>
				{ 
					return !string.IsNullOrEmpty(appointment.DescriptionShort) && appointment.DescriptionShort.Contains(_query, StringComparison.OrdinalIgnoreCase);
				}));
				filtered.AddRange(Appointments.Where(appointment =>
				{
					return !string.IsNullOrEmpty(appointment.DescriptionLong) && appointment.DescriptionLong.Contains(_query, StringComparison.OrdinalIgnoreCase);
				}));

				FilteredAppointments = new ObservableCollection<AppointmentViewModel>(filtered.ToList());		
			}
			else
			{
				_filteredStudents.Clear();
				_filteredCourses.Clear();
				_filteredAppointments.Clear();
			}

			// Has flags are raised before the collections; HasResults depends on all three Has
			// flags.
			OnPropertyChanged(nameof(HasStudents));
			OnPropertyChanged(nameof(HasCourses));
			OnPropertyChanged(nameof(HasAppointments));
			OnPropertyChanged(nameof(HasResults));
			OnPropertyChanged(nameof(FilteredStudents));
			OnPropertyChanged(nameof(FilteredCourses));
			OnPropertyChanged(nameof(FilteredAppointments));
		}

		/// <summary>
		/// Sets Query as a side effect, which runs the search and replaces the bound results.
		/// </summary>
		public IList<string> GetSearchSuggestions(string query)
		{
			var suggestions = new List<string>();

			Query = query;

			// Students are shown as first and last name here, though the filter matched on
			// DisplayName.
			suggestions.AddRange(FilteredStudents.Select(student => $"{student.FirstName} {student.LastName}"));
			suggestions.AddRange(FilteredCourses.Select(course => course.Title));
			// Uses the first non-empty text of title, short description, long description, in that
			// order.
			suggestions.AddRange(FilteredAppointments.Select(appointment => 
			{ 
				if(!string.IsNullOrEmpty(appointment.Title))
				{
					return appointment.Title;
				}
				else if(!string.IsNullOrEmpty(appointment.DescriptionShort))
				{
					return appointment.DescriptionShort;
				}
				else
				{
					return appointment.DescriptionLong;
				}
			}));

			return suggestions;
		}
	}
}
