using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Avalonia.Services;

/// <summary>
/// A file at a path on the device's file system. Platforms derive from it to hand out their own
/// wrappers for the files it creates.
/// </summary>
public class MobileStorageFileWrapper : IStorageFileWrapper
{
    public MobileStorageFileWrapper(string path)
    {
        Path = path;
    }

    /// <summary>
    /// Changes only through Rename.
    /// </summary>
    public string Path { get; private set; }
    public string Name => System.IO.Path.GetFileName(Path);
    public string DisplayName => System.IO.Path.GetFileNameWithoutExtension(Path);
    /// <summary>
    /// For this platform the underlying storage object is the path string itself.
    /// </summary>
    public object StorageFile => Path;

    protected virtual IStorageFileWrapper CreateFileWrapper(string path)
    {
        return new MobileStorageFileWrapper(path);
    }

    /// <summary>
    /// Checks only that a path is set, not that the file exists.
    /// </summary>
    public bool IsValid() => !string.IsNullOrEmpty(Path);

    /// <summary>
    /// Throws FileNotFoundException when the file is missing.
    /// </summary>
    public Task<ulong> GetSizeAsync() => Task.FromResult((ulong)new FileInfo(Path).Length);

    /// <summary>
    /// For a missing file this returns a fixed placeholder time instead of throwing.
    /// </summary>
    public Task<DateTime> GetLastWriteTime() => Task.FromResult(File.GetLastWriteTime(Path));

    public Task<Stream> OpenStreamForReadAsync() => Task.FromResult<Stream>(File.OpenRead(Path));

    /// <summary>
    /// Makes the file's folder if it is missing (Android's storage service names a downloads
    /// folder without making it).
    /// </summary>
    public Task<Stream> OpenStreamForWriteAsync()
    {
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
        // FileMode.Create empties an existing file.
        return Task.FromResult<Stream>(new FileStream(Path, FileMode.Create));
    }

    public Task<string> ReadTextAsync() => File.ReadAllTextAsync(Path);

    public Task<string> GetString(Encoding encoding) => File.ReadAllTextAsync(Path, encoding);

    /// <summary>
    /// Awaited because Task&lt;string[]&gt; does not convert to Task&lt;IList&lt;string&gt;&gt;;
    /// Task is not covariant.
    /// </summary>
    public async Task<IList<string>> ReadLinesAsync() => await File.ReadAllLinesAsync(Path);

    public Task WriteTextAsync(string text) => File.WriteAllTextAsync(Path, text);

    public Task WriteTextAsync(IEnumerable<string> lines) => File.WriteAllLinesAsync(Path, lines);

    public Task<IStorageFileWrapper> CopyAsync(IStorageFolderWrapper destinationFolder, string desiredNewName, bool replaceExisting = true)
    {
        var path = System.IO.Path.Combine(destinationFolder.FullPath, desiredNewName);
        // Without replaceExisting, an existing target throws an IOException.
        File.Copy(Path, path, replaceExisting);
        return Task.FromResult(CreateFileWrapper(path));
    }

    public Task CopyAndReplaceAsync(IStorageFileWrapper fileToReplace)
    {
        File.Copy(Path, fileToReplace.Path, true);
        return Task.CompletedTask;
    }

    public Task Rename(string desiredName)
    {
        // The file stays in its folder. File.Move throws if the target name is taken, and Path
        // changes only after the move succeeds.
        var path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), desiredName);
        File.Move(Path, path);
        Path = path;
        return Task.CompletedTask;
    }

    public Task DeleteAsync()
    {
        File.Delete(Path);
        return Task.CompletedTask;
    }

    public Task UnzipToFolder(IStorageFolderWrapper destinationFolder)
    {
        // Files already in the destination are overwritten.
        ZipFile.ExtractToDirectory(Path, destinationFolder.FullPath, true);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Only iOS backs app files up on its own; there is nothing to exclude here.
    /// </summary>
    public void ExcludeFromAutomaticBackup()
    {
    }

    /// <summary>
    /// Holds no handles; callers own and dispose the streams they open.
    /// </summary>
    public void Dispose()
    {
    }
}

/// <summary>
/// A folder at a path on the device's file system.
/// </summary>
public class MobileStorageFolderWrapper : IStorageFolderWrapper
{
    public MobileStorageFolderWrapper(string path)
    {
        FullPath = path;
    }

    public string FullPath { get; }
    public string Name => Path.GetFileName(FullPath);

    protected virtual IStorageFileWrapper CreateFileWrapper(string path)
    {
        return new MobileStorageFileWrapper(path);
    }

    protected virtual IStorageFolderWrapper CreateFolderWrapper(string path)
    {
        return new MobileStorageFolderWrapper(path);
    }

    public bool Exists() => Directory.Exists(FullPath);

    public Task<bool> FileExists(string name) => Task.FromResult(File.Exists(Path.Combine(FullPath, name)));

    public Task<IStorageFileWrapper> GetFileAsync(string name)
    {
        var path = Path.Combine(FullPath, name);
        if (!File.Exists(path))
            throw new FileNotFoundException("No such file", path);
        return Task.FromResult(CreateFileWrapper(path));
    }

    public Task<IReadOnlyList<IStorageFileWrapper>> GetFilesAsync(string pattern)
    {
        // An empty or null pattern matches every file. Only the top folder is searched, and a
        // missing folder throws DirectoryNotFoundException.
        IReadOnlyList<IStorageFileWrapper> files = Directory.GetFiles(FullPath, string.IsNullOrEmpty(pattern) ? "*" : pattern)
            .Select(CreateFileWrapper).ToList();
        return Task.FromResult(files);
    }

    /// <summary>
    /// FailIfExists throws an IOException when the file exists; OpenIfExists keeps its content and
    /// ReplaceExisting empties it. GenerateUniqueName adds " (2)", " (3)"... before the extension.
    /// </summary>
    public Task<IStorageFileWrapper> CreateFileAsync(string name, CreationCollisionOption option)
    {
        var path = Path.Combine(FullPath, name);
        if (option == CreationCollisionOption.GenerateUniqueName)
            path = GetUniquePath(path);
        var mode = option switch
        {
            CreationCollisionOption.ReplaceExisting => FileMode.Create,
            CreationCollisionOption.OpenIfExists => FileMode.OpenOrCreate,
            _ => FileMode.CreateNew,
        };
        // Opened only to create or empty the file, then closed so later opens of the file are not
        // blocked.
        new FileStream(path, mode).Dispose();
        return Task.FromResult(CreateFileWrapper(path));
    }

    public Task<IStorageFolderWrapper> GetFolder(string name)
    {
        var path = Path.Combine(FullPath, name);
        if (!Directory.Exists(path))
            throw new FileNotFoundException("No such folder", path);
        return Task.FromResult(CreateFolderWrapper(path));
    }

    public Task<IStorageFolderWrapper> CreateFolderAsync(string name)
    {
        var path = Path.Combine(FullPath, name);
        // Does nothing if the folder exists, so this also returns an existing folder.
        Directory.CreateDirectory(path);
        return Task.FromResult(CreateFolderWrapper(path));
    }

    public Task WriteTextAsync(string name, string text) => File.WriteAllTextAsync(Path.Combine(FullPath, name), text);

    public Task ZipToFile(IStorageFolderWrapper destinationFolder, string name)
    {
        // Throws an IOException if the zip file already exists.
        ZipFile.CreateFromDirectory(FullPath, Path.Combine(destinationFolder.FullPath, name));
        return Task.CompletedTask;
    }

    public Task DeleteAsync()
    {
        // Recursive: everything inside is deleted too.
        Directory.Delete(FullPath, true);
        return Task.CompletedTask;
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// The path itself when nothing is there; otherwise "name (2).ext", "name (3).ext"... in the
    /// same folder, the first that is free.
    /// </summary>
    internal static string GetUniquePath(string path)
    {
        var folder = Path.GetDirectoryName(path);
        var name = Path.GetFileNameWithoutExtension(path);
        var extension = Path.GetExtension(path);
        // Folders count as taken too. Numbering starts from the original name, so "notes.txt",
        // with "notes.txt" and "notes (2).txt" present, gives "notes (3).txt", never "notes (2)
        // (2).txt".
        for (int i = 2; File.Exists(path) || Directory.Exists(path); i++)
            path = Path.Combine(folder, $"{name} ({i}){extension}");
        return path;
    }
}
