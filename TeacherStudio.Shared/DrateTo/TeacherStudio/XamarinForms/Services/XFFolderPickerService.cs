using DrateTo.ServiceInterfaces;
using System;
using System.Threading.Tasks;

namespace DrateTo.TeacherStudio.XamarinForms.Services
{
    public class XFFolderPickerService : IFolderPickerService
    {
        /// <summary>
        /// This always throws NotImplementedException, so folder picking must not be reached on
        /// this platform.
        /// </summary>
        public Task<IStorageFolderWrapper> OpenFolder()
        {
            throw new NotImplementedException();
        }
    }
}
