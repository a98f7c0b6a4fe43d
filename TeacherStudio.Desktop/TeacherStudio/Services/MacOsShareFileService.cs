/*
 * ShareFile returns at once without sharing anything, whatever file is passed, while both HTML
 * sharing methods throw NotSupportedException.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Services
{
    public class MacOsShareFileService : IShareFileService
    {
        /// <summary>
        /// With no awaits, the returned task is already complete, so awaiting callers resume
        /// immediately.
        /// </summary>
        public async Task ShareFile(IStorageFileWrapper storageFile, string title = "", string description = "")
        {
        }

        public void ShareFilesAndHtml(List<IStorageFileWrapper> storageFiles, string html, string title = "", string description = "",
            string webLink = "")
        {
            throw new System.NotSupportedException();
        }

        public void ShareHtml(string html, string title = "", string description = "", string webLink = "")
        {
            throw new System.NotSupportedException();
        }
    }
}
