using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.XamarinForms.Services;

/// <summary>
/// Folder picking is not provided here, and OpenFolder always throws.
/// </summary>
public class XFFolderPickerService : IFolderPickerService
{
    public Task<IStorageFolderWrapper> OpenFolder()
    {
        throw new NotImplementedException();
    }
}
