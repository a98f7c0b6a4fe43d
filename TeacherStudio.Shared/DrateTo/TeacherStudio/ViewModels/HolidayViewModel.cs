using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// One region offered in the holiday picker; Init with null gives the "no holidays" entry.
/// </summary>
public class HolidayViewModel
{
    private Holiday? _holiday;

    public void Init(Holiday? holiday)
    {
        _holiday = holiday;
    }

    public string RegionCode => _holiday?.regionCode ?? string.Empty;
    public string DisplayName => _holiday?.GetDisplayName() ?? Resources.NoHolidays;
}
