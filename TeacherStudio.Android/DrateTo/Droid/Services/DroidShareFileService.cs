using System.Collections.Generic;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace DrateTo.Droid.Services
{
    public class DroidShareFileService : IShareFileService
    {
        /// <summary>
        /// Uses the file name as the share title; title and description arguments are ignored.
        /// </summary>
        public async Task ShareFile(IStorageFileWrapper storageFile, string title = "", string description = "")
        {
            var file = new ShareFileRequest()
            {
                Title = storageFile.Name,
                File = new ShareFile(storageFile.Path)
            };
            await Share.RequestAsync(file);
        }

        /// <summary>
        /// Multi-file and HTML sharing always throw on Android.
        /// </summary>
        public void ShareFilesAndHtml(List<IStorageFileWrapper> storageFiles, string html, string title = "", string description = "",
            string webLink = "")
        {
            throw new System.NotImplementedException();
        }

        public void ShareHtml(string html, string title = "", string description = "", string webLink = "")
        {
            throw new System.NotImplementedException();
        }
    }
}
