using System.Globalization;
using DrateTo.Common;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using V1 = DrateTo.TeacherStudio.ServiceInterfaces.V1;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Lessons and appointments, the week schedule, cancellations and holidays. Every lesson of a
/// series is a row of its own (Appointment) under the series' AppointmentRule. An all-day
/// appointment ends at the start of its lastDay.
/// </summary>
public partial class DataService
{
    private void ApplyLessonEvents(Event @event)
    {
        if (IsEvent<V1.AddLessons>(@event, out var addLessons))
            AddLessons(addLessons.CourseId, addLessons.Room, addLessons.StartsAt, addLessons.LastDay, addLessons.StartsAtTime, addLessons.EndsAtTime, addLessons.Repeat, addLessons.IsDouble);
        if (IsEvent<V1.ChangeAppointment>(@event, out var change))
            ChangeAppointment(change.AppointmentId, change.Day, change.StartTime, change.EndTime, change.Location);
        if (IsEvent<V1.ChangeAppointments>(@event, out var changes))
            ChangeAppointments(changes.AppointmentRuleId, changes.FirstDay, changes.DayOfWeek, changes.StartTime, changes.EndTime, changes.Location);
        if (IsEvent<V1.CancelAppointment>(@event, out var cancel))
            SetCancelled(_connection.Get<Appointment>(cancel.AppointmentId), cancel.IsCancelled, cancel.Cancellation);
        if (IsEvent<V1.CancelDays>(@event, out var days))
        {
            foreach (var appointment in _appointments.Where(appointment => appointment.firstDay.Date >= days.FirstDay.Date && appointment.firstDay.Date <= days.LastDay.Date).ToList())
            {
                SetCancelled(appointment, days.IsCancelled, days.Cancellation);
            }
        }
        if (IsEvent<V1.HolidaysChanged>(@event, out var holidays))
            HolidaysChanged(holidays.Holiday);
    }

    /// <summary>
    /// The appointments on the days shown, each with its rule and course (null for an appointment
    /// without one).
    /// </summary>
    public List<CourseAppointmentAppointmentRuleAggregate> GetCourseAppointmentAppointmentRules(List<DateTime> dates)
    {
        var start = dates.Min().Date;
        var end = dates.Max().Date.AddDays(1);
        var appointmentRules = GetAppointmentRulesFromDb().ToDictionary(appointmentRule => appointmentRule.id);
        return _appointments.Where(appointment => appointment.FirstDayWithTime < end && appointment.LastDayWithTime > start)
            .Select(appointment => new CourseAppointmentAppointmentRuleAggregate
            {
                Course = _coursesWithTerms.FirstOrDefault(course => course.id == appointment.courseFK),
                Appointment = appointment,
                AppointmentRule = appointmentRules.GetValueOrDefault(appointment.appointmentruleFK),
                LoadingDate = dates.First(),
            }).ToList();
    }

    public List<Appointment> GetAppointments(Course course, bool fromCache)
    {
        IEnumerable<Appointment> appointments = fromCache ? _appointments : GetAppointmentsFromDb();
        return appointments.Where(appointment => appointment.courseFK == course.id).ToList();
    }

    /// <summary>
    /// The day after date in a series of the frequency; a single appointment goes on the next day.
    /// </summary>
    public DateTime CalculateNextDateTime(AppointmentRuleRepetitionEnum frequency, DateTime date)
    {
        return frequency switch
        {
            AppointmentRuleRepetitionEnum.EveryWorkDay => date.AddDays(date.DayOfWeek switch { DayOfWeek.Friday => 3, DayOfWeek.Saturday => 2, _ => 1 }),
            AppointmentRuleRepetitionEnum.EveryWeek or AppointmentRuleRepetitionEnum.WeeklyBlocker => date.AddDays(7),
            AppointmentRuleRepetitionEnum.EveryTwoWeeks => date.AddDays(14),
            AppointmentRuleRepetitionEnum.EveryThreeWeeks => date.AddDays(21),
            AppointmentRuleRepetitionEnum.EveryFourWeeks => date.AddDays(28),
            AppointmentRuleRepetitionEnum.EveryMonth => date.AddMonths(1),
            AppointmentRuleRepetitionEnum.EveryYear => date.AddYears(1),
            _ => date.AddDays(1),
        };
    }

    /// <summary>
    /// The first appointment between start and end that cancels the lessons it covers; a cancelled
    /// one blocks nothing.
    /// </summary>
    public BlockerEvents? GetBlockerEvent(DateTime start, DateTime end)
    {
        var blocker = _appointments.FirstOrDefault(appointment => !appointment.isCancelled
            && appointment.FirstDayWithTime < end && appointment.LastDayWithTime > start && IsBlockingLessons(appointment));
        return blocker == null ? null : new BlockerEvents
        {
            appointmentId = blocker.id,
            appointmentRuleId = blocker.appointmentruleFK,
            firstDay = blocker.firstDay,
            lastDay = blocker.lastDay,
            startTime = blocker.startTime,
            endTime = blocker.endTime,
            title = blocker.descriptionShort ?? GetAppointmentRule(blocker).title,
        };
    }

    /// <summary>
    /// The grades given in the lesson: the titles of their criteria, joined by commas.
    /// </summary>
    public bool HasGrades(Appointment appointment, out string grades)
    {
        var exams = _connection.Query<ExamsDueInAppointment>(
            "SELECT DISTINCT Attendance.appointmentFK AS appointmentId, GradingCriteria.title AS criteriaTitle FROM GradingRecord"
            + " JOIN Attendance ON Attendance.id = GradingRecord.attendanceFK JOIN GradingCriteria ON GradingCriteria.id = GradingRecord.gradingcriteriaFK"
            + " WHERE Attendance.appointmentFK = ?", appointment.id);
        grades = string.Join(", ", exams.Select(exam => exam.criteriaTitle));
        return exams.Count > 0;
    }

    /// <summary>
    /// A lesson on every day of the series from startsAt to lastDay; the lessons a blocking
    /// appointment covers are cancelled with its title.
    /// </summary>
    private void AddLessons(int courseId, string room, DateTime startsAt, DateTime lastDay, TimeSpan startsAtTime, TimeSpan endsAtTime, AppointmentRuleRepetitionEnum repeat, bool isDouble)
    {
        var appointmentRule = new AppointmentRule
        {
            courseFK = courseId, room = room, firstDay = startsAt.Date, lastDay = lastDay.Date,
            startTime = startsAtTime, endTime = endsAtTime, frequency = (int)repeat, isDouble = isDouble,
        };
        InsertObject(appointmentRule);
        var lessons = new List<Appointment>();
        for (var day = startsAt.Date; day <= lastDay.Date; day = CalculateNextDateTime(repeat, day))
        {
            var lesson = new Appointment
            {
                appointmentruleFK = appointmentRule.id, courseFK = courseId, firstDay = day, lastDay = day,
                startTime = startsAtTime, endTime = endsAtTime, room = room,
            };
            InsertObject(lesson);
            lessons.Add(lesson);
        }
        CancelBlockedLessons(lessons);
    }

    /// <summary>
    /// Changes one appointment; a later change of its series passes it by. What is null stays.
    /// </summary>
    private void ChangeAppointment(int appointmentId, DateTime? day, TimeSpan? startTime, TimeSpan? endTime, string location)
    {
        var appointment = _connection.Get<Appointment>(appointmentId);
        Change(appointment, day?.Date - appointment.firstDay ?? TimeSpan.Zero, startTime, endTime, location);
        appointment.isDisconnected = true;
        UpdateObject(appointment);
    }

    /// <summary>
    /// Changes the series and its appointments from firstDay on, except those changed on their own;
    /// dayOfWeek moves each within its week (Monday to Sunday). When firstDay lies within the
    /// series, the appointments from it on go to a new rule, and the old one ends the day before.
    /// </summary>
    private void ChangeAppointments(int appointmentRuleId, DateTime firstDay, DayOfWeek? dayOfWeek, TimeSpan? startTime, TimeSpan? endTime, string location)
    {
        var appointmentRule = _connection.Get<AppointmentRule>(appointmentRuleId);
        var appointments = _connection.Table<Appointment>().Where(appointment => appointment.appointmentruleFK == appointmentRuleId).ToList()
            .Where(appointment => appointment.firstDay >= firstDay.Date).ToList();
        if (firstDay.Date > appointmentRule.firstDay)
        {
            var lastDay = appointmentRule.lastDay;
            appointmentRule.lastDay = firstDay.Date.AddDays(-1);
            UpdateObject(appointmentRule);
            appointmentRule.id = 0;
            appointmentRule.firstDay = firstDay.Date;
            appointmentRule.lastDay = lastDay;
            InsertObject(appointmentRule);
        }
        TimeSpan Shift(DateTime day) => dayOfWeek is DayOfWeek weekday ? day.StartOfWeek(DayOfWeek.Monday).AddDays(((int)weekday + 6) % 7) - day : TimeSpan.Zero;
        appointmentRule.firstDay += Shift(appointmentRule.firstDay);
        appointmentRule.lastDay += Shift(appointmentRule.lastDay);
        appointmentRule.startTime = startTime ?? appointmentRule.startTime;
        appointmentRule.endTime = endTime ?? appointmentRule.endTime;
        appointmentRule.room = location ?? appointmentRule.room;
        UpdateObject(appointmentRule);
        foreach (var appointment in appointments)
        {
            appointment.appointmentruleFK = appointmentRule.id;
            if (!appointment.isDisconnected)
            {
                Change(appointment, Shift(appointment.firstDay), startTime, endTime, location);
            }
            UpdateObject(appointment);
        }
    }

    private static void Change(Appointment appointment, TimeSpan shift, TimeSpan? startTime, TimeSpan? endTime, string location)
    {
        appointment.firstDay += shift;
        appointment.lastDay += shift;
        appointment.startTime = startTime ?? appointment.startTime;
        appointment.endTime = endTime ?? appointment.endTime;
        appointment.room = location ?? appointment.room;
    }

    private void SetCancelled(Appointment appointment, bool isCancelled, string cancellation)
    {
        appointment.isCancelled = isCancelled;
        appointment.cancellation = cancellation;
        UpdateObject(appointment);
    }

    private void CancelBlockedLessons(IEnumerable<Appointment> lessons)
    {
        foreach (var lesson in lessons.Where(lesson => !lesson.isCancelled).ToList())
        {
            if (GetBlockerEvent(lesson.FirstDayWithTime, lesson.LastDayWithTime) is BlockerEvents blocker)
            {
                SetCancelled(lesson, true, blocker.title);
            }
        }
    }

    /// <summary>
    /// Stores the holidays of the region in place of the stored ones; each becomes an all-day
    /// appointment that cancels the lessons it covers, and the lessons the old ones cancelled take
    /// place again. A region without holidays (none chosen) stores none.
    /// </summary>
    private void HolidaysChanged(string region)
    {
        var oldHolidays = _connection.Table<Holiday>().ToList();
        foreach (var holidayAppointment in _appointments.Where(appointment => appointment.courseFK == null && oldHolidays.Any(holiday =>
                     holiday.title == appointment.descriptionShort && holiday.startsAt == appointment.firstDay && holiday.endsAt == appointment.lastDay)).ToList())
        {
            foreach (var lesson in _appointments.Where(lesson => lesson.courseFK != null && lesson.isCancelled && lesson.cancellation == holidayAppointment.descriptionShort
                         && lesson.FirstDayWithTime < holidayAppointment.LastDayWithTime && lesson.LastDayWithTime > holidayAppointment.FirstDayWithTime).ToList())
            {
                SetCancelled(lesson, false, null);
            }
            DeleteObject(GetAppointmentRule(holidayAppointment));
        }
        oldHolidays.ForEach(DeleteObject);
        foreach (var holiday in ReadHolidays(region))
        {
            InsertObject(holiday);
            var appointmentRule = new AppointmentRule
            {
                title = holiday.title, firstDay = holiday.startsAt, lastDay = holiday.endsAt,
                frequency = (int)AppointmentRuleRepetitionEnum.Once, isAllDay = true, cancelsLessons = holiday.cancelsLessons,
            };
            InsertObject(appointmentRule);
            InsertObject(new Appointment
            {
                appointmentruleFK = appointmentRule.id, firstDay = holiday.startsAt, lastDay = holiday.endsAt, isAllDay = true, descriptionShort = holiday.title,
            });
        }
        CancelBlockedLessons(_appointments.Where(appointment => appointment.courseFK != null));
    }

    /// <summary>
    /// The region's holidays from the shipped lists (country,region,title,first day[,last day],
    /// days as dd.MM.yyyy). holidays.csv gives as last day the day after the holiday; holidays2.csv
    /// gives the holiday's own last day, or none for a single day, and may name several regions
    /// joined by '|'.
    /// </summary>
    private List<Holiday> ReadHolidays(string region)
    {
        DateTime Parse(string day) => DateTime.ParseExact(day, "dd.MM.yyyy", CultureInfo.InvariantCulture);
        var holidays = new List<Holiday>();
        foreach (var (file, daysAfter) in new[] { ("Data/holidays.csv", 0), ("Data/holidays2.csv", 1) })
        {
            foreach (var columns in _assetsService.ReadLinesFromFileAsync(file).GetAwaiter().GetResult().Select(line => line.Split(',')))
            {
                if (columns[1].Split('|').Contains(region))
                {
                    var startsAt = Parse(columns[3]);
                    holidays.Add(new Holiday
                    {
                        countryCode = columns[0], regionCode = region, title = columns[2], startsAt = startsAt,
                        endsAt = columns.Length == 5 ? Parse(columns[4]).AddDays(daysAfter) : startsAt.AddDays(1), cancelsLessons = true,
                    });
                }
            }
        }
        return holidays;
    }
}
