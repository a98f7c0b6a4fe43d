using DrateTo.TeacherStudio.ViewModels;

namespace DrateTo.Messaging;

/// <summary>
/// Asks the shell to open the options on the given tab.
/// </summary>
public record OpenOptionsMessage(OptionsType OptionsType);
