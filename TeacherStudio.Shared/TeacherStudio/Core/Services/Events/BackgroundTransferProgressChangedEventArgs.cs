namespace TeacherStudio.Core.Services.Events;

/// <summary>
/// Progress of a transfer the system runs in the background; the drives declare the events but
/// transfer in the foreground.
/// </summary>
public class BackgroundTransferProgressChangedEventArgs : EventArgs
{
}
