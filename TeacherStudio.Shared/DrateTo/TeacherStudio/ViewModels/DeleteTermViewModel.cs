using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Confirmation dialog for deleting one course term; call Init with the term's course before any
/// display property or command is used.
/// </summary>
public class DeleteTermViewModel : ObservableRecipient
{
    private readonly IDataService _dataService;
    private readonly IFlyoutService _flyoutService;
    private readonly ICommandService _commandService;

    private Course _course;
    
    public DeleteTermViewModel(IDataService dataService, IFlyoutService flyoutService, ICommandService commandService)
    {
        _dataService = dataService;
        _flyoutService = flyoutService;
        _commandService = commandService;
    }

    public void Init(Course course)
    {
        _course = course;
    }

    public string DisplayPeriod 
    { 
        get
        {
            // Missing ends are left out: only a start gives just that date, only an end gives just
            // that date without the dash, neither gives an empty string.
            var displayPeriod = string.Empty;

            _dataService.GetPeriod(_course, out var from, out var till);

            if (from.HasValue)
            {
                displayPeriod = from.Value.ToDayStringLong();
            }

            if (till.HasValue)
            {
                if (!string.IsNullOrEmpty(displayPeriod))
                {
                    displayPeriod += " - ";
                }
                
                displayPeriod += till.Value.ToDayStringLong();
            }

            return displayPeriod;
        }
    }

    /// <summary>
    /// When the data service reports this as the last term it shows the "current" label instead of
    /// its dates.
    /// </summary>
    public string DisplayTermTitle =>
        _dataService.IsLastTerm(_course) ? Resources.CourseTermCurrent : DisplayPeriod;

    public string DisplayCourseTermTitle => _course.title + " - " + DisplayTermTitle;
    
    public string DeleteTermDescription => string.Format(Resources.DeleteTermDescription, DisplayCourseTermTitle); 

    private RelayCommand _deleteCommand;
    public RelayCommand DeleteCommand =>
        _deleteCommand ?? (_deleteCommand = new RelayCommand(DeleteCommandExecute));

    private void DeleteCommandExecute()
    {
        // The root course is fetched before deletion so the remaining terms can still be listed
        // after this term is gone.
        var rootCourse = _dataService.GetRootCourse(_course);
        
        _commandService.DeleteTerm(_course.id);

        var terms = _dataService.GetTerms(rootCourse);

        _flyoutService.CloseFlyout(DialogResult.OK);
        
        // Last() throws if the root course has no terms left after the deletion.
        Messenger.Send(new SelectCourseTermMessage(_course, terms.Last()));

        Messenger.Send(new TermsChangedMessage());
    }
}
