using Avalonia.Controls;
using Avalonia.Platform.Storage;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using System;
using System.Linq;
namespace TeacherStudio.Services;

/// <summary>
/// TopLevel must be set before OpenFolder is called, because the picker is reached through its
/// StorageProvider.
/// </summary>
public class AvaloniaFolderPickerService : IFolderPickerService
{
    public TopLevel TopLevel { get; set; }
    
    public async System.Threading.Tasks.Task<IStorageFolderWrapper> OpenFolder()
    {
        var folderPickerOpenOptions = new FolderPickerOpenOptions
        {
            AllowMultiple = false,
        };
        // With AllowMultiple off there is at most one folder, and SingleOrDefault gives null when
        // the user cancels, so a cancel returns null.
        var folder = (await TopLevel.StorageProvider.OpenFolderPickerAsync(
                folderPickerOpenOptions)).SingleOrDefault();

        if (folder != null)
            return new AvaloniaStorageFolderWrapper(folder);
        return null;
    }
}
