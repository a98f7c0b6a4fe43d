using DrateTo.Common;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Agenda header row for one day; call Init with the day before display.
    /// </summary>
    public class AgendaItemDayViewModel : AgendaItemViewModel
    {
        private DateTime _day;

        public void Init(DateTime day)
        {
            _day = day;
        }
        public string DisplayDay => _day.DayOfWeekToString(true) + ", " + _day.ToDayString(true);
    }
}
