using System.Globalization;
using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Appends each entry to log.txt in the app's folder under the user's application data at once,
/// so an entry is kept even when the app ends right after it (Program.Main logs a crash this way).
/// </summary>
public class LoggingService : ILoggingService
{
    private static readonly object _writeLock = new();
    private readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "TeacherStudio", "log.txt");

    public void LogException(Exception e)
    {
        Write("Exception", e.ToString());
    }

    public void LogException(string reason, Exception e)
    {
        Write("Exception", reason + ": " + e);
    }

    public void LogMessage(string message, LoggingLevel loggingLevel)
    {
        Write(loggingLevel.ToString(), message);
    }

    /// <summary>
    /// Entries are written as they are logged, so there is nothing left to save.
    /// </summary>
    public Task SaveLog()
    {
        return Task.CompletedTask;
    }

    private void Write(string level, string text)
    {
        lock (_writeLock)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.AppendAllText(_path, $"{DateTime.Now.ToString("s", CultureInfo.InvariantCulture)} {level} {text}{Environment.NewLine}");
        }
    }
}
