using Avalonia.Collections;
using Avalonia.Controls;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Licensing;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using TeacherStudio.Views;

namespace TeacherStudio.Services;

/// <summary>
/// The pages form a stack of children in one Panel. The last child is the visible page, and the
/// ones below it are kept but disabled.
/// </summary>
public class AvaloniaNavigationService : INavigationService
{
    ILoggingService _loggingService;
    IApplicationInfoService _applicationInfoService;
    ITeacherStudioLicenseService _licenseService;
    
    public AvaloniaNavigationService(ILoggingService _loggingService, 
        IApplicationInfoService _applicationInfoService, 
        ITeacherStudioLicenseService _licenseService)
    {
        this._loggingService = _loggingService;
        this._applicationInfoService = _applicationInfoService;
        this._licenseService = _licenseService;
    }
    
    public object Frame { get; set; }
    
    /// <summary>
    /// Null when Frame is not a Panel, in which case navigating throws while the read-only members
    /// report nothing.
    /// </summary>
    public Panel NavigationHost => Frame as Panel;

    public int? NavigationStackCount => NavigationHost?.Children.Count;
    
    public event EventHandler<NavigationEventArgs> OnNavigation;
    public event EventHandler<NavigationEventArgs> OnBeforeNavigation;

    private string FullName(string sourcePageTypeName)
    {
        return $"TeacherStudio.{sourcePageTypeName}";
    }
    
    private async Task InternalNavigate(string sourcePageTypeName, object parameter = null)
    {
        // A course detail request opens the lesson view, with the original view name prefixed to
        // the parameter. For example, parameter 7 becomes "Views.CourseDetailView___7".
        if (sourcePageTypeName == "Views.CourseDetailView")
        {
            sourcePageTypeName = "Views.LessonView";
            parameter = $"Views.CourseDetailView___{parameter}";            
        }

        // Names are resolved relative to the TeacherStudio namespace, so "Views.HomeView" must
        // match the type TeacherStudio.Views.HomeView.
        Type t = Type.GetType(FullName(sourcePageTypeName));

        if (t != null)
            await InternalNavigate(t, parameter);
        else
            throw new Exception($"Navigation aborted: {sourcePageTypeName} not found.");
    }

    private async Task InternalNavigate(Type sourcePageType, object parameter)
    {
        // The page type needs a public parameterless constructor. Init finishes before the page is
        // added, so it is never seen half set up.
        UserControl page = Activator.CreateInstance(sourcePageType) as UserControl;
        if (page is IPage pg)
            await pg.Init(parameter);

        var c = NavigationHost.Children.LastOrDefault();
        if (c != null)
        {
            // The previous page is disabled rather than removed so that GoBack can enable it again
            // and keep its state.
            c.IsEnabled = false;
        }
        
        // Invoke OnBeforeNavigation event
        OnBeforeNavigation?.Invoke(this, new NavigationEventArgs(NavigationDirection.Forward));
        
        NavigationHost.Children.Add(page);
        
        // Invoke OnNavigation event
        OnNavigation?.Invoke(this, new NavigationEventArgs(NavigationDirection.Forward));
    }

    public INavigationViewModel CurrentViewModel
    {
        get
        {
            var page = NavigationHost?.Children.LastOrDefault() as UserControl;
            return page?.DataContext as INavigationViewModel;
        }
    }

    public async Task GoBack()
    {
        try
        {
            var src = NavigationHost.Children.LastOrDefault();
            if (src != null)
            {
                // The bottom page and the home view are never popped, so there is always a page to
                // return to.
                if (this.NavigationStackCount > 1 && !(src is HomeView))
                {
                    OnBeforeNavigation?.Invoke(this, new NavigationEventArgs(NavigationDirection.Backward));
                    NavigationHost.Children.Remove(src);
                    OnNavigation?.Invoke(this, new NavigationEventArgs(NavigationDirection.Backward));

                    var n = NavigationHost.Children.LastOrDefault();
                    if (n != null)
                    {
                        n.IsEnabled = true;
                    }
                    // Reinit lets the revealed page refresh data that may have changed while it
                    // was covered.
                    if (n is IPage n1)
                        await n1.Reinit();
                }
            }
        }
        catch (Exception exception)
        {
            // On any failure the stack is cleared and the app restarts at the home view.
            _loggingService.LogException(exception);
            // fallback :-( (i.e. null or unknown history count)
            this.NavigateTo("Views.HomeView");
        }
    }
    
    public void SwitchTo(string sourcePageTypeName, object parameter = null)
    {
        // Neither call is awaited. The pop may reach its Reinit await after the new page is
        // pushed, so the two steps are not strictly sequential.
        this.GoBack();
        this.Navigate(sourcePageTypeName, parameter);
    }
    
    public bool IsCurrentPage(string sourcePageTypeName)
    {
        if (NavigationHost == null || !NavigationHost.Children.Any())
        {
            return false;
        }

        var lastPage = NavigationHost.Children.Last();
        // This matches by substring on the short type name, so "StudentView" also matches a page
        // whose name contains it.
        return lastPage.GetType().Name.Contains(sourcePageTypeName.Replace("Views.", ""));
    }

    public void Log(LoggingLevel loggingLevel)
    { }    

    public void Navigate(string sourcePageTypeName, object parameter = null, bool forceDispatch = false)
    {
        // Fire-and-forget: an unknown page name surfaces as a faulted task, not as an exception to
        // the caller.
        InternalNavigate(sourcePageTypeName, parameter);
    }

    public void Navigate(Type sourcePageType, bool dispatch = false)
    {
        InternalNavigate(sourcePageType, null);
    }

    public void Navigate(Type sourcePageType, object parameter, bool forceDispatch = false)
    {
        throw new NotSupportedException();
    }

    public void NavigateTo(string sourcePageTypeName, bool forceDispatch = false)
    {
        NavigationHost.Children.Clear();
        InternalNavigate(sourcePageTypeName);
    }

    public void NavigateTo(string sourcePageTypeName, object parameter, bool forceDispatch = false)
    {
        NavigationHost.Children.Clear();
        InternalNavigate(sourcePageTypeName, parameter);
    }

    public void RemoveFromBackStack(string sourcePageTypeName)
    {
    }

    public async void NavigateToStudent(Student student)
    {
        NavigateToStudent(student.id);
    }

    public async void NavigateToStudent(int studentId)
    {
        // Unlike the course overload, this choice does not check the window width.
        string _studentPage = _licenseService.IsStudentsPlusFeatureAvailable
            ? "Views.NewStudentsPage" : "Views.StudentView";
        
        Navigate(_studentPage, studentId);
    }

    public async void NavigateToStudent(string courseId, string studentId, string view = null)
    {
        if (int.TryParse(courseId, out var courseNumber) && int.TryParse(studentId, out var studentNumber))
            NavigateToStudent(courseNumber, studentNumber, view);
    }
    
    public async void NavigateToStudent(int courseId, int studentId, string view = null)
    {
        // The new students page needs both the feature licence and a window at least 1100 wide.
        // Otherwise the classic view is used.
        string _studentPage = _licenseService.IsStudentsPlusFeatureAvailable
                              && _applicationInfoService.GetWidth() >= 1100
            ? "Views.NewStudentsPage" : "Views.StudentView";
        
        // Parts are joined with "___". For example, course 3, student 12 and view "notes" give
        // "3___12___notes".
        var parameter = String.Join("___", 
            [courseId.ToString(), studentId.ToString()]);

        if (!String.IsNullOrEmpty(view))
        {
            parameter = String.Join("___", 
                [parameter, view]);
        }

        Navigate(_studentPage, parameter);
    }

    public async void NavigateToStudent(Course course, Student student, string view = null)
    {
        // Without a course, only the student id is used. The student must not be null on either
        // path.
        if (course != null)
            NavigateToStudent(course.id, student.id, view);
        else
        {
            NavigateToStudent(student);
        }
    }

    public async void NavigateToCourse(Course course, string view = null, bool switchTo = false)
    {
        NavigateToCourse(course.id, view, switchTo);
    }
    
    public async void NavigateToCourse(int courseId, string view = null, bool switchTo = false)
    {
        var sourcePageTypeName = "Views.CourseView";

        // A plain id such as "5", or "5___grades" when a view is given.
        var parameter = courseId.ToString();
        if (!String.IsNullOrEmpty(view))
        {
            parameter = String.Join("___", 
                [courseId.ToString(), view]);
        }
        
        if (switchTo)
        {
            SwitchTo(sourcePageTypeName, parameter);
        }
        else
        {
            Navigate(sourcePageTypeName, parameter);
        }
    }
}
