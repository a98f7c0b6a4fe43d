using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Lists the calendars of the signed-in account; the stored calendar ids start selected.
/// </summary>
public class ChooseCalendarsViewModel : ObservableObject
{
    private readonly IOutlookService _outlookService;
    private readonly IGoogleCalendarService _googleCalendarService;
    private readonly INewGoogleCalendarService _newGoogleCalendarService;
    private readonly ITeacherStudioSettingsService _settingsService;

    public ChooseCalendarsViewModel(IOutlookService outlookService, IGoogleCalendarService googleCalendarService,
        INewGoogleCalendarService newGoogleCalendarService, ITeacherStudioSettingsService settingsService)
    {
        _outlookService = outlookService;
        _googleCalendarService = googleCalendarService;
        _newGoogleCalendarService = newGoogleCalendarService;
        _settingsService = settingsService;
    }

    public ObservableCollection<CalendarViewModel> Calendars { get; } = new();

    /// <summary>
    /// Appends to Calendars without clearing it.
    /// </summary>
    public async void Init(CloudProvider cloudProvider)
    {
        // With no stored ids, no calendar starts selected.
        var selectedIds = _settingsService.GetCalendarIds() ?? [];
        if (cloudProvider == CloudProvider.Microsoft)
        {
            foreach (var calendar in await _outlookService.GetCalendars())
            {
                // Microsoft calendars are named by Name, Google calendars by Summary.
                Calendars.Add(new CalendarViewModel(calendar.Name, calendar.Id, selectedIds.Contains(calendar.Id)));
            }
        }
        else
        {
            // Every provider but Microsoft uses a Google service; only CloudProvider.Google takes
            // the older one.
            var calendarService = cloudProvider == CloudProvider.Google ? _googleCalendarService : _newGoogleCalendarService;
            foreach (var calendar in await calendarService.GetCalendars())
            {
                Calendars.Add(new CalendarViewModel(calendar.Summary, calendar.Id, selectedIds.Contains(calendar.Id)));
            }
        }
    }

    /// <summary>
    /// The selected ids as the Calendars setting keeps them, separated by ';'.
    /// </summary>
    public string SelectedCalendarsToSettings()
        => string.Join(";", Calendars.Where(c => c.IsSelected).Select(c => c.Id));
}
