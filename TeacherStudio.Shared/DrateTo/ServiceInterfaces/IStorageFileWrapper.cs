using System.Text;

namespace DrateTo.ServiceInterfaces;

public interface IStorageFileWrapper : IDisposable
{
    string Name { get; }

    /// <summary>
    /// The name without its extension.
    /// </summary>
    string DisplayName { get; }
    string Path { get; }

    /// <summary>
    /// The platform's handle of the file; null when there is none.
    /// </summary>
    object StorageFile { get; }
    bool IsValid();

    Task<ulong> GetSizeAsync();
    Task<DateTime> GetLastWriteTime();
    Task<Stream> OpenStreamForReadAsync();

    /// <summary>
    /// Whatever the file held before is dropped.
    /// </summary>
    Task<Stream> OpenStreamForWriteAsync();
    Task<string> ReadTextAsync();
    Task<string> GetString(Encoding encoding);
    Task<IList<string>> ReadLinesAsync();
    Task WriteTextAsync(string text);
    Task WriteTextAsync(IEnumerable<string> lines);
    Task<IStorageFileWrapper> CopyAsync(IStorageFolderWrapper destinationFolder, string desiredNewName, bool replaceExisting = true);
    Task CopyAndReplaceAsync(IStorageFileWrapper fileToReplace);
    Task Rename(string desiredName);
    Task DeleteAsync();
    Task UnzipToFolder(IStorageFolderWrapper destinationFolder);

    /// <summary>
    /// Keeps the file out of the platform's automatic cloud backup.
    /// </summary>
    void ExcludeFromAutomaticBackup();
}
