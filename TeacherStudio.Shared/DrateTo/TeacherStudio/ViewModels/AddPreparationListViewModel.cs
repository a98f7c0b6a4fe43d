using System;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Preparation list for an appointment, always titled with the Preparations resource; only the
    /// to-do text must be set.
    /// </summary>
    public class AddPreparationListViewModel : AddTodoListViewModel
    {
        public AddPreparationListViewModel(IDataService dataService, IDispatcherService dispatcherService, IRequestScopeFactory requestScopeFactory, ICommandService commandService)
			: base(dataService, dispatcherService, requestScopeFactory, commandService)
		{
		}

		public event EventHandler Saved;

        protected override bool CanSaveCommand()
        {
			// Drops the base course and title rules; a preparation list may have no course.
			return !string.IsNullOrEmpty(Todos);
		}

		protected override async void SaveCommandExecute()
		{ 
			Course course = SelectedCourse is CourseViewModel && SelectedCourse != null ? ((CourseViewModel)SelectedCourse).Course : null;
			// Assumes Appointment is set; -1 marks no course.
			await CommandService.AddTodoList(course != null ? course.id : -1, Appointment.id, Resources.Preparations, SelectedDate, Todos);

			if (Saved != null)
			{
				Saved(this, new EventArgs());
			}
		}
	}
}
