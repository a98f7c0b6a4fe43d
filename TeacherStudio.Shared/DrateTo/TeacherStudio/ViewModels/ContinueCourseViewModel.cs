using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Holds the services and a confirm command; confirming currently performs no action.
    /// </summary>
    public class ContinueCourseViewModel : ObservableObject
    {

        private Course _course;
        private IDataService _dataService;
        private IDispatcherService _dispatcherService;

        public ContinueCourseViewModel(IDataService dataService, IDispatcherService dispatcherService)
        {
            _dataService = dataService;
            _dispatcherService = dispatcherService;
        }

        public void Init(Course course)
        {
            _course = course;
        }

        private RelayCommand? _confirmCommand;
        public RelayCommand ConfirmCommand
        {
            get
            {
                // Built once on first access so bindings keep one command instance.
                return _confirmCommand ?? (_confirmCommand = new RelayCommand(ConfirmCommandExecute));
            }
        }

        private void ConfirmCommandExecute()
        {

        }

    }
}
