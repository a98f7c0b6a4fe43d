using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using DrateTo.ServiceInterfaces;
using TeacherStudio;
using TeacherStudio.Avalonia.Services;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Save dialogs of the main window's storage provider.
/// </summary>
public class AvaloniaFileSavePickerService : IFileSavePickerService
{
    private readonly IAvaloniaTopLevelService _topLevelService;

    public AvaloniaFileSavePickerService(IAvaloniaTopLevelService topLevelService)
    {
        _topLevelService = topLevelService;
    }

    /// <summary>
    /// Each call gives a fresh picker, so settings made on one do not carry over to the next.
    /// </summary>
    public IFileSavePicker CreateFileSavePicker() => new AvaloniaFileSavePicker(_topLevelService);
}

public class AvaloniaFileSavePicker : IFileSavePicker
{
    private readonly IAvaloniaTopLevelService _topLevelService;

    public AvaloniaFileSavePicker(IAvaloniaTopLevelService topLevelService)
    {
        _topLevelService = topLevelService;
    }

    /// <summary>
    /// Values are extensions with their dot, such as ".csv". Each becomes the pattern "*.csv" in
    /// the dialog.
    /// </summary>
    public IDictionary<string, IList<string>> FileTypeChoices { get; } = new Dictionary<string, IList<string>>();
    public string DefaultFileExtension { get; set; }
    public string SuggestedFileName { get; set; }
    public string SettingsIdentifier { get; set; }

    public async Task<IStorageFileWrapper?> PickSaveFileAsync()
    {
        // TopLevel is read when the dialog opens, not when the picker is created.
        var file = await _topLevelService.TopLevel.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            SuggestedFileName = SuggestedFileName,
            DefaultExtension = DefaultFileExtension,
            FileTypeChoices = FileTypeChoices.Select(c => new FilePickerFileType(c.Key) { Patterns = c.Value.Select(e => "*" + e).ToList() }).ToList(),
        });
        // A cancelled dialog gives null, and that passes on as null.
        return file == null ? null : new AvaloniaStorageFileWrapper(file);
    }
}

/// <summary>
/// Open dialogs of the main window's storage provider.
/// </summary>
public class AvaloniaFileOpenPickerService : IFileOpenPickerService
{
    private readonly IAvaloniaTopLevelService _topLevelService;

    public AvaloniaFileOpenPickerService(IAvaloniaTopLevelService topLevelService)
    {
        _topLevelService = topLevelService;
    }

    public IFileOpenPicker CreateFileOpenPicker() => new AvaloniaFileOpenPicker(_topLevelService);
}

public class AvaloniaFileOpenPicker : IFileOpenPicker
{
    private readonly IAvaloniaTopLevelService _topLevelService;

    public AvaloniaFileOpenPicker(IAvaloniaTopLevelService topLevelService)
    {
        _topLevelService = topLevelService;
    }

    public IList<FilePickerFileType> FileTypeFilters { get; } = new List<FilePickerFileType>();

    public async Task<IStorageFileWrapper?> PickSingleFileAsync(Dictionary<string, object> parameters)
    {
        // The filters are copied into the options when the dialog opens.
        var files = await _topLevelService.TopLevel.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = false,
            FileTypeFilter = FileTypeFilters.ToList(),
        });
        // Only one file can be chosen. An empty list means nothing was picked, which gives null.
        return files.Count == 0 ? null : new AvaloniaStorageFileWrapper(files[0]);
    }
}
