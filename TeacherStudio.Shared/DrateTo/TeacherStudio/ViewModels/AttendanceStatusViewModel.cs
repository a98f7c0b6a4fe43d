using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

public class AttendanceStatusViewModel : ObservableObject
{
    public AttendanceStatusViewModel(AttendanceStatusEnum status, string name, string icon, string modifier)
    {
        Status = status;
        Name = name;
        Icon = icon;
        Modifier = modifier;
    }

    /// <summary>
    /// Used for statuses without a modifier; the modifier becomes an empty string, not null.
    /// </summary>
    public AttendanceStatusViewModel(AttendanceStatusEnum status, string name, string icon) : this(status, name, icon, string.Empty)
    {
    }


    public string Name { get; set; }

    public string Icon { get; set; }

    public string Modifier { get; set; }

    public AttendanceStatusEnum Status { get; set; }
}
