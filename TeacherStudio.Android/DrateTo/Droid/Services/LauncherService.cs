/*
 * Opens files and URIs by handing Android a view intent started from the application context.
 * LaunchFileAsync treats the wrapper's StorageFile as a path string and picks a MIME type from its
 * extension. The System.Uri overload of LaunchUriAsync re-parses the URI text as an Android URI
 * and delegates.
 */
using Android.Webkit;
using Android.Content;
using Android.Net;
using System;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;
using DrateTo.Droid.Services;

namespace DrateTo.Droid.Services
{
    public class LauncherService : ILauncherService
    {
        public Task<bool> LaunchApplicationFileAsync(System.Uri uri)
        {
            throw new NotImplementedException();
        }

        public async Task<bool> LaunchFileAsync(IStorageFileWrapper file)
        {
            var path = file.StorageFile as string;
            var mimeTypeMap = MimeTypeMap.Singleton;
            // The extension comes back without its dot, so "notes/report.pdf" yields "pdf", which
            // maps to "application/pdf".
            var fileExtensionFromUrl = MimeTypeMap.GetFileExtensionFromUrl(path);
            var mimeType = mimeTypeMap.GetMimeTypeFromExtension(fileExtensionFromUrl);

            if (mimeType == null)
                mimeType = "*/*";

            var activityIntent = new Intent(Intent.ActionView);
            var uri = Android.Net.Uri.Parse(path.ToString());

            activityIntent.SetDataAndType(uri, mimeType);
            activityIntent.AddFlags(ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(activityIntent);

            // True only means the activity was started, not that the file opened.
            return true;
        }

        public Task<bool> LaunchFolderAsync(IStorageFolderWrapper folder)
        {
            throw new NotImplementedException();
        }

        public async Task<bool> LaunchUriAsync(System.Uri uri)
        {
            var launchuri = Android.Net.Uri.Parse(uri.ToString());
            return await LaunchUriAsync(launchuri);
        }

        /// <summary>
        /// NewTask is added because the activity is started from the application context rather
        /// than from an activity.
        /// </summary>
        public async Task<bool> LaunchUriAsync(Android.Net.Uri uri)
        {
            try
            {
                var activityIntent = new Intent(Intent.ActionView, uri);
                activityIntent.AddFlags(ActivityFlags.NewTask);

                global::Android.App.Application.Context.StartActivity(activityIntent);

                return true;
            }
            catch (Exception ex)
            {
                // Any failure to start the activity is reported as this exception, carrying the
                // URI text.
                throw new LauncherServiceNotInstalledException(uri.ToString());
            }
        }
    }
}
