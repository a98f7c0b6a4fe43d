namespace DrateTo.ServiceInterfaces;

public interface ILoggingService
{
    void LogException(Exception e);
    void LogException(string reason, Exception e);
    void LogMessage(string message, LoggingLevel loggingLevel);
    Task SaveLog();
}

/// <summary>
/// Error is the only level that LogMessage can be given.
/// </summary>
public enum LoggingLevel
{
    Error,
}
