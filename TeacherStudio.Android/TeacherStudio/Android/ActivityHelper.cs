using System;
using System.IO;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;

using DrateTo.TeacherStudio;

using DrateTo.ServiceInterfaces;

using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.Services;
using DrateTo.TeacherStudio.ViewModels;

using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Localization;

using static Android.Provider.DocumentsContract;

using Uri = Android.Net.Uri;


namespace TeacherStudio.Android;

public class ActivityHelper
{
    public string OpenFile { get; internal set; }
    public ImportFileType OpenFileType { get; internal set; }

    private bool _formsInitialized = false;

    public static readonly ActivityHelper Instance = new ActivityHelper();

    /// <summary>
    /// Returns null when there is no display-name column, and an empty string after logging and
    /// showing a failure.
    /// </summary>
    public string GetContentName(ContentResolver resolver, Uri uri)
    {
        try
        {
            var cursor = resolver.Query(uri, new[] { OpenableColumns.DisplayName }, null, null, null);
            cursor.MoveToFirst();

            var columnIndex = cursor.GetColumnIndex(OpenableColumns.DisplayName);

            if (columnIndex >= 0)
            {
                return cursor.GetString(columnIndex);
            }
            else
            {
                return null;
            }
        }
        catch (Exception ex)
        {
            IoC.GetService<ILoggingService>().LogException("GetContentName", ex);
            IoC.GetService<IMessageBoxService>().ShowAsync(ex.Message, Resources.RestoreFailed);
            return string.Empty;
        }
    }

    public static bool IsGooglePhotosUri(Uri uri)
    {
        return "com.google.android.apps.photos.content".Equals(uri.Authority);
    }

    /// <summary>
    /// Scheme comparison ignores case. Any scheme other than content or file yields null.
    /// </summary>
    public string GetPath(Context context, Uri uri)
    {
        if ("content".Equals(uri.Scheme.ToLowerInvariant()))
        {
            // For these URIs the last path segment is returned as the path.
            if (IsGooglePhotosUri(uri))
            {
                return uri.LastPathSegment;
            }
            return GetDataColumn(context, uri, null, null);
        }
        // File
        else if ("file".Equals(uri.Scheme.ToLowerInvariant()))
        {
            return uri.Path;
        }
        return null;
    }

    /// <summary>
    /// Reads the "_data" column and may return null. The cursor is closed on every path.
    /// </summary>
    public static string GetDataColumn(Context context, Uri uri, string selection, string[] selectionArgs)
    {
        ICursor cursor = null;
        var column = "_data";
        string[] projection = {
                column
            };

        try
        {
            cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
            if (cursor != null && cursor.MoveToFirst())
            {
                var index = cursor.GetColumnIndexOrThrow(column);
                return cursor.GetString(index);
            }
        }
        finally
        {
            if (cursor != null)
            {
                cursor.Close();
            }
        }
        return null;
    }

    public string CopyFileToTemp(Activity activity, Uri uri, string extension)
    {
        var tempPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "temp");
        Directory.CreateDirectory(tempPath);
        // The random name has its dot removed before the extension is added, e.g. "k3j2h1g0f9a" +
        // ".csv". Files stay in the temp folder after the copy.
        var path = Path.Combine(tempPath, Path.GetRandomFileName().Replace(".", "") + extension);

        try
        {
            using (var stream = activity.ContentResolver.OpenInputStream(uri))
            {
                using (var streamToWrite = System.IO.File.Create(path))
                {
                    var buffer = new byte[1024];
                    while (true)
                    {
                        var len = stream.Read(buffer, 0, buffer.Length);
                        if (len <= 0)
                        {
                            break;
                        }
                        streamToWrite.Write(buffer, 0, len);
                    }
                    streamToWrite.Flush();
                    streamToWrite.Close();
                }
                stream.Close();
            }
        }
        catch (Exception ex)
        {
            // Logs and rethrows, so callers must handle the failure.
            IoC.GetService<ILoggingService>().LogException($"CopyFileToTemp: {uri}", ex);
            throw;
        }
        return path;
    }

    public void StartMainActivityForFile(AndroidX.AppCompat.App.AppCompatActivity activity, Bundle bundle)
    {
        Intent newIntent;
        if (MainActivity.IsRunning)
        {
            // ReorderToFront brings an existing MainActivity forward instead of stacking a new
            // one.
            newIntent = new Intent(activity, typeof(MainActivity)).SetFlags(ActivityFlags.ReorderToFront);
            activity.StartActivity(newIntent);
        }
        else
        {
            newIntent = new Intent(activity, typeof(MainActivity));
            activity.StartActivity(newIntent);
        }
    }

    public async Task ContinueLogin(System.Uri uri)
    {
        var settings = IoC.GetService<ITeacherStudioSettingsService>();
        if (settings != null)
        {
            // The stored cause decides which screen resumes the browser login. Unknown causes do
            // nothing.
            switch ((OAuthLoginCause)settings.OAuthLoginCause)
            {
                case OAuthLoginCause.AddAccount:
                    var syncSettingsViewModel = IoC.GetService<SyncSettingsViewModel>();
                    if (syncSettingsViewModel != null)
                    {
                        await syncSettingsViewModel.ContinueBrowserLogin(uri);
                    }
                    break;

                case OAuthLoginCause.Import:
                    var navigationService = IoC.GetService<INavigationService>();
                    // The import message is sent only while LessonView is the current page, and
                    // only after a 1000 ms wait on the dispatcher.
                    if (navigationService != null && navigationService.IsCurrentPage("Views.LessonView"))
                    {
                        var dispatcherService = IoC.GetService<IDispatcherService>();
                        if (dispatcherService != null)
                        {
                            dispatcherService.BeginInvoke(async () =>
                            {

                                await Task.Delay(1000);
                                WeakReferenceMessenger.Default.Send(new ContinueOneNoteLoginMessage(uri));
                            }, true);
                        }
                    }

                    break;

                case OAuthLoginCause.Schedule:
                    var scheduleViewModel = IoC.GetService<ScheduleViewModel>();
                    if (scheduleViewModel != null)
                    {
                        await scheduleViewModel.ContinueBrowserLogin(uri);
                    }
                    break;
            }
        }
    }
    public string GetIapKey()
    {
        return "YOUR_GOOGLE_PLAY_LICENSE_KEY";
    }
}
