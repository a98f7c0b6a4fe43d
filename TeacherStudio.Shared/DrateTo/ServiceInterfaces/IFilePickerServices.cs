using Avalonia.Platform.Storage;

namespace DrateTo.ServiceInterfaces;

public interface IFileSavePickerService
{
    IFileSavePicker CreateFileSavePicker();
}

public interface IFileSavePicker
{
    /// <summary>
    /// Display name to the extensions (with dot) offered for it.
    /// </summary>
    IDictionary<string, IList<string>> FileTypeChoices { get; }
    string DefaultFileExtension { get; set; }
    string SuggestedFileName { get; set; }
    string SettingsIdentifier { get; set; }

    /// <summary>
    /// Null when the user cancelled.
    /// </summary>
    Task<IStorageFileWrapper?> PickSaveFileAsync();
}

public interface IFileOpenPickerService
{
    IFileOpenPicker CreateFileOpenPicker();
}

public interface IFileOpenPicker
{
    IList<FilePickerFileType> FileTypeFilters { get; }

    /// <summary>
    /// Null when the user cancelled.
    /// </summary>
    Task<IStorageFileWrapper?> PickSingleFileAsync(Dictionary<string, object> parameters);
}
