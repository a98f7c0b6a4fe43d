using DrateTo.ServiceInterfaces;

namespace DrateTo.Droid.Services
{
    public class FileSavePickerService : IFileSavePickerService
    {
        public IFileSavePicker CreateFileSavePicker()
        {
            // Save pickers are not provided here; every call throws.
            throw new System.NotImplementedException();
        }
    }
}
