using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels
{
    public class AddChecklistViewModel : AddCoreChecklistViewModel
    {
        public AddChecklistViewModel(IDataService dataService, IDispatcherService dispatcherService, IRequestScopeFactory requestScopeFactory, ICommandService commandService)
			: base(dataService, dispatcherService, requestScopeFactory, commandService)
		{
		}

		/// <summary>
		/// Casts SelectedCourse to CourseViewModel; CanSaveCommand only ensures a course is
		/// selected and a title is set.
		/// </summary>
		protected override async void SaveCommandExecute()
		{
			await CommandService.AddChecklist(((CourseViewModel)SelectedCourse).Course.id, Title, SelectedDate);
		}
	}
}
