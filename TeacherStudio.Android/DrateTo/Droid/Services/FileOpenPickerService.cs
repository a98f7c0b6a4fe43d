using DrateTo.ServiceInterfaces;

namespace DrateTo.Droid.Services
{
    /// <summary>
    /// Always throws; callers must handle NotSupportedException rather than expect a picker.
    /// </summary>
    public class FileOpenPickerService : IFileOpenPickerService
    {
        public IFileOpenPicker CreateFileOpenPicker()
        {
            throw new System.NotSupportedException("File pickers are not supported by Android");
        }
    }
}
