using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ViewModels;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Builds appointment context menus; the order of additions fixes the order of entries shown.
    /// </summary>
    public class AgendaMenuItemsCreator
    {
        private readonly ScheduleViewModel _schedule;

        public AgendaMenuItemsCreator(ScheduleViewModel schedule)
        {
            _schedule = schedule;
        }

        /// <summary>
        /// The title header always comes first, so the list is never empty.
        /// </summary>
        public List<MenuItemViewModel> GetMenuItems(AppointmentViewModel appointment)
        {
            var menuItems = new List<MenuItemViewModel> { new MenuItemHeaderViewModel(appointment.ContextMenuTitle) };

            // Show and its separator are only for course appointments; the accept-or-cancel entry
            // follows for every appointment.
            if (appointment.IsCourseAppointment)
            {
                menuItems.Add(new MenuItemViewModel(Resources.Show, appointment.ShowAppointmentCommand));
                menuItems.Add(new MenuItemSeparatorViewModel());
            }

            menuItems.Add(new MenuItemViewModel(appointment.AcceptCancelHeader, appointment.AcceptCancelCommand));

            if (appointment.IsCourseAppointment)
            {
                menuItems.Add(new MenuItemViewModel(Resources.LessonPlaning)
                {
                    Items = new List<MenuItemViewModel>
                    {
                        new MenuItemViewModel(Resources.EditLessonPlanQuick, appointment.ChangeLessonPlanQuickCommand),
                        new MenuItemSeparatorViewModel(),
                        new MenuItemViewModel(Resources.MoveLessonPlanToPreviousLesson, appointment.MoveLessonPlanToPreviousLessonCommand),
                        new MenuItemViewModel(Resources.MoveLessonPlanToNextLesson, appointment.MoveLessonPlanToNextLessonCommand)
                    }
                });
            }

            // Single appointments get flat entries; appointments in a series get submenus with
            // three choices: this one, the whole series, or the series from here on.
            if (appointment.IsSingleAppointment)
            {
                menuItems.Add(new MenuItemViewModel(Resources.AppointmentEdit, appointment.ChangeAppointmentTitleNotesCommand));
            }

            if (appointment.IsSingle)
            {
                menuItems.Add(new MenuItemViewModel(Resources.AppointmentChangeLocation, appointment.ChangeAppointmentLocationCommand));
                menuItems.Add(new MenuItemViewModel(Resources.AppointmentChangeDay, appointment.ChangeAppointmentDayCommand));
                menuItems.Add(new MenuItemViewModel(Resources.AppointmentChangeTime, appointment.ChangeAppointmentTimeCommand));
            }

            if (appointment.IsSingleAppointment)
            {
                menuItems.Add(new MenuItemViewModel(appointment.IsBlockingText, appointment.ToggleIsBlockingLessonsCommand));
            }

            // For single appointments the separator and Delete come before the double-lesson
            // toggle, so Delete is not always last.
            if (appointment.IsSingle)
            {
                menuItems.Add(new MenuItemSeparatorViewModel());
                menuItems.Add(new MenuItemViewModel(Resources.Delete, appointment.DeleteAppointmentCommand) { IsDestructive = true });
            }

            if (appointment.IsSingleLesson)
            {
                menuItems.Add(new MenuItemViewModel(appointment.IsDoubleText, appointment.ToggleIsDoubleCommand));
            }

            if (appointment.IsAppointmentSeries)
            {
                menuItems.Add(new MenuItemViewModel(Resources.AppointmentEdit)
                {
                    Items = new List<MenuItemViewModel>
                    {
                        new MenuItemViewModel(appointment.AppointmentChangeString, appointment.ChangeAppointmentTitleNotesCommand),
                        new MenuItemViewModel(appointment.AppointmentChangeSeriesString, appointment.ChangeAppointmentRuleTitleNotesCommand),
                        new MenuItemViewModel(appointment.AppointmentChangeSeriesBeginningHereString, appointment.ChangeAppointmentsTitleNotesCommand)
                    }
                });
            }

            if (appointment.IsPartOfSeries)
            {
                menuItems.Add(new MenuItemViewModel(Resources.AppointmentChangeLocation)
                {
                    Items = new List<MenuItemViewModel>
                    {
                        new MenuItemViewModel(appointment.AppointmentChangeString, appointment.ChangeAppointmentLocationCommand),
                        new MenuItemViewModel(appointment.AppointmentChangeSeriesString, appointment.ChangeAppointmentRuleLocationCommand),
                        new MenuItemViewModel(appointment.AppointmentChangeSeriesBeginningHereString, appointment.ChangeAppointmentsLocationCommand)
                    }
                });
                menuItems.Add(new MenuItemViewModel(Resources.AppointmentChangeDay)
                {
                    Items = new List<MenuItemViewModel>
                    {
                        new MenuItemViewModel(appointment.AppointmentChangeString, appointment.ChangeAppointmentDayCommand),
                        new MenuItemViewModel(appointment.AppointmentChangeSeriesString, appointment.ChangeAppointmentRuleDayCommand),
                        new MenuItemViewModel(appointment.AppointmentChangeSeriesBeginningHereString, appointment.ChangeAppointmentsDayCommand)
                    }
                });
                menuItems.Add(new MenuItemViewModel(Resources.AppointmentChangeTime)
                {
                    Items = new List<MenuItemViewModel>
                    {
                        new MenuItemViewModel(appointment.AppointmentChangeString, appointment.ChangeAppointmentTimeCommand),
                        new MenuItemViewModel(appointment.AppointmentChangeSeriesString, appointment.ChangeAppointmentRuleTimeCommand),
                        new MenuItemViewModel(appointment.AppointmentChangeSeriesBeginningHereString, appointment.ChangeAppointmentsTimeCommand)
                    }
                });
                // The series is extended through the schedule's command, with the appointment
                // passed as the parameter because the command belongs to the schedule, not to the
                // appointment.
                menuItems.Add(new MenuItemViewModel(Resources.ExtendAppointmentRule, _schedule.ExtendAppointmentRuleCommand)
                {
                    CommandParameter = appointment
                });
            }

            // The double-lesson submenu offers this appointment or its rule, without the
            // from-here-on choice.
            if (appointment.IsCourseAppointmentWithMultipleLessons)
            {
                menuItems.Add(new MenuItemViewModel(Resources.IsDoubleLesson)
                {
                    Items = new List<MenuItemViewModel>
                    {
                        new MenuItemViewModel(appointment.IsThisDoubleText, appointment.ToggleIsDoubleCommand),
                        new MenuItemViewModel(appointment.IsThisRuleDoubleText, appointment.ToggleIsDoubleRuleCommand)
                    }
                });
            }

            if (appointment.IsAppointmentSeries)
            {
                menuItems.Add(new MenuItemViewModel(Resources.IsBlockingLessons)
                {
                    Items = new List<MenuItemViewModel>
                    {
                        new MenuItemViewModel(appointment.IsThisBlockingLessonsText, appointment.ToggleIsBlockingLessonsCommand),
                        new MenuItemViewModel(appointment.IsThisRuleBlockingLessonsText, appointment.ToggleIsBlockingLessonsRuleCommand)
                    }
                });
            }

            // IsDestructive is set on the submenu header; its children are plain entries.
            if (appointment.IsPartOfSeries)
            {
                menuItems.Add(new MenuItemViewModel(Resources.Delete)
                {
                    IsDestructive = true,
                    Items = new List<MenuItemViewModel>
                    {
                        new MenuItemViewModel(appointment.AppointmentChangeString, appointment.DeleteAppointmentCommand),
                        new MenuItemViewModel(appointment.AppointmentChangeSeriesString, appointment.DeleteAppointmentRuleCommand),
                        new MenuItemViewModel(appointment.AppointmentChangeSeriesBeginningHereString, appointment.DeleteAppointmentsCommand)
                    }
                });
            }

            return menuItems;
        }
    }
}
