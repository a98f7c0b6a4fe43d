using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

public static partial class Commands
{
    /// <summary>
    /// Shows the add-student dialog and adds the student when it is confirmed. The dialog serves
    /// every platform, so the platform, flyout and anchor arguments are not needed.
    /// </summary>
    public static async Task AddStudentCommandExecute(AddStudentToCourseViewModel addStudentToCourse, IContentDialogService contentDialogService,
        IPlatformService? platformService = null, IFlyoutService? flyoutService = null, object? frameworkElement = null)
    {
        if (await contentDialogService.ShowAsync(addStudentToCourse) == DialogResult.Primary)
        {
            await addStudentToCourse.SaveChanges();
        }
    }
}
