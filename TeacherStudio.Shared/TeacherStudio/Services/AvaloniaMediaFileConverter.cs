using DrateTo.ServiceInterfaces;
using Microsoft.Maui.Storage;

namespace TeacherStudio.Services;

/// <summary>
/// Copies a picture the media picker returned into the temporary folder; null when none was picked.
/// </summary>
public class AvaloniaMediaFileConverter
{
    private readonly IStorageService _storageService;

    public AvaloniaMediaFileConverter(IStorageService storageService)
    {
        _storageService = storageService;
    }

    public async Task<IStorageFileWrapper> GetFileFromMediaFile(FileResult mediaFile)
    {
        if (mediaFile == null)
        {
            return null;
        }

        var folder = await _storageService.GetFolder(StorageFolderType.Temp);
        var file = await folder.CreateFileAsync(mediaFile.FileName, CreationCollisionOption.ReplaceExisting);
        using (var source = await mediaFile.OpenReadAsync())
        using (var target = await file.OpenStreamForWriteAsync())
        {
            await source.CopyToAsync(target);
        }
        return file;
    }
}
