using Avalonia.Controls;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

/// <summary>
/// The legend reads the statuses itself; its DataContext is the course or lesson that opened it.
/// </summary>
public partial class AttendanceLegendView : UserControl
{
    public AttendanceLegendView()
    {
        InitializeComponent();
        // As the attendance dialog offers them, without the untitled Skip status.
        AttendanceStatuses.ItemsSource = Enum.GetValues<AttendanceStatusEnum>().Where(status => status != AttendanceStatusEnum.Skip)
            .Select(status => new AttendanceStatusViewModel(status, status.GetTitle(), status.GetIcon(), status.GetModifierIcon())).ToList();
        var attendancesDataService = IoC.GetService<IAttendancesDataService>();
        RemarkStatuses.ItemsSource = attendancesDataService.GetVisibleRemarkStatuus()
            .Select(remarkStatus => new StudentRemarkStatusAggregate { RemarkStatus = remarkStatus, Icon = attendancesDataService.GetRemarkStatusIcon(remarkStatus) }).ToList();
    }
}
