// Stands in for NetSparkleUpdater.UI.Avalonia's UIFactory (the update windows), under the name 008
// uses. No window is shown: a found update only shows in the check's status.
using Avalonia.Controls;

namespace NetSparkleUpdater.Interfaces
{
    public interface IUIFactory;
}

namespace NetSparkleUpdater
{
    public class AvaloniaUiFactory(WindowIcon? applicationIcon, string additionalReleaseNotesHeaderHTML, string releaseNotesHTMLTemplate)
        : Interfaces.IUIFactory;
}
