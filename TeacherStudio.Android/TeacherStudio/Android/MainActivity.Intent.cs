using Android.Content;

using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Android;

public partial class MainActivity
{
    /// <summary>
    /// A file opened with the app from another app ("open with"): it is copied to the temporary
    /// folder and handed to the platform service, which loads a backup or reads the students of a
    /// CSV file; the import page then shows them.
    /// </summary>
    protected override async void OnNewIntent(Intent? intent)
    {
        base.OnNewIntent(intent);
        if (intent?.Data == null)
        {
            return;
        }

        var name = ActivityHelper.Instance.GetContentName(ContentResolver, intent.Data) ?? intent.Data.LastPathSegment;
        var type = name.GetImportFileTypeFromFilename();
        if (type == ImportFileType.Unknown)
        {
            return;
        }

        ActivityHelper.Instance.OpenFile = ActivityHelper.Instance.CopyFileToTemp(this, intent.Data, type.GetExtension());
        ActivityHelper.Instance.OpenFileType = type;
        await IoC.GetService<IPlatformSpecificService>().AndroidOpenFile();

        if (type == ImportFileType.Csv)
        {
            IoC.GetService<INavigationService>().NavigateTo(ViewConstants.ImportStudentsView);
        }
    }
}
