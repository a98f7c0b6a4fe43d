using Avalonia.Platform.Storage;
using TeacherStudio.Avalonia.Services;

namespace TeacherStudio;

/// <summary>
/// A file Avalonia hands over (file activation, pickers), reached through its local path.
/// </summary>
public class AvaloniaStorageFileWrapper : MobileStorageFileWrapper
{
    public AvaloniaStorageFileWrapper(IStorageFile file) : base(file.TryGetLocalPath())
    {
    }
}

/// <summary>
/// A folder Avalonia hands over (pickers), reached through its local path.
/// </summary>
public class AvaloniaStorageFolderWrapper : MobileStorageFolderWrapper
{
    public AvaloniaStorageFolderWrapper(IStorageFolder folder) : base(folder.TryGetLocalPath())
    {
    }
}
