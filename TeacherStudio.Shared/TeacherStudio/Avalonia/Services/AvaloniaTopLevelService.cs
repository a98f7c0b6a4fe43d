using Avalonia.Controls;

namespace TeacherStudio.Avalonia.Services;

/// <summary>
/// Holds the main window's TopLevel, which the window assigns once it exists.
/// </summary>
public class AvaloniaTopLevelService : IAvaloniaTopLevelService
{
    public TopLevel TopLevel { get; set; }
}
