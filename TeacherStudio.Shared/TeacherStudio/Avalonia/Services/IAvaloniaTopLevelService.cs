using Avalonia.Controls;

namespace TeacherStudio.Avalonia.Services;

/// <summary>
/// Gives shared code access to the main window's Avalonia TopLevel; settable so the host can assign
/// it once the window exists.
/// </summary>
public interface IAvaloniaTopLevelService
{
    TopLevel TopLevel { get; set; }
}
