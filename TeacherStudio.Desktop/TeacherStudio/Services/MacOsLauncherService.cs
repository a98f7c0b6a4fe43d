/*
 * Opens URIs, files and folders through NSWorkspace.SharedWorkspace.OpenUrl. Each method returns
 * false only when building or opening the URL throws, because OpenUrl's own result is not read. No
 * method awaits anything, so each task is already complete when it is returned.
 * LaunchApplicationFileAsync throws NotSupportedException.
 */
using AppKit;
using DrateTo.ServiceInterfaces;
using Foundation;
using System;
using System.Threading.Tasks;

namespace TeacherStudio.Services
{
    public class MacOsLauncherService : ILauncherService
    {
        public async Task<bool> LaunchUriAsync(Uri uri)
        {
            try
            {
                NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(uri.AbsoluteUri));
            }
            catch (System.Exception e)
            {
                return false;
            }

            return true;
        }

        public Task<bool> LaunchApplicationFileAsync(Uri uri)
        {
            throw new NotSupportedException();
        }

        public async Task<bool> LaunchFileAsync(IStorageFileWrapper file)
        {
            try
            {
                // An absolute path such as /Users/a/b.pdf becomes a file URI; a string that Uri
                // cannot parse throws UriFormatException, which the catch turns into false.
                NSWorkspace.SharedWorkspace.OpenUrl(new Uri(file.Path));
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        public async Task<bool> LaunchFolderAsync(IStorageFolderWrapper folder)
        {
            try
            {
                NSWorkspace.SharedWorkspace.OpenUrl(new Uri(folder.FullPath));
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }
    }
}
