using System.Globalization;
using DrateTo.Common;
using DrateTo.TeacherStudio.Models;
using Xunit;

namespace TeacherStudio.Tests;

public class ModelRulesTests
{
    [Fact]
    public void DateRules_WeeksAndDaysAsWorkedByHand()
    {
        // The expected German texts and the week numbers depend on the current culture, so it is
        // set here rather than taken from the machine.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // 1 Jan 2024 is a Monday, so Thursday 14 Mar is in week 11; 30 Dec 2024 opens ISO week 1 of 2025.
        Assert.Equal(11, DateTimeExtensions.WeekOfYear(new DateTime(2024, 3, 14)));
        Assert.Equal(1, new DateTime(2024, 12, 30).GetIso8601WeekOfYear());
        // 3 Jan 2021 is a Sunday whose Thursday is 31 Dec 2020, so it still counts as ISO week 53
        // of 2020.
        Assert.Equal(53, new DateTime(2021, 1, 3).GetIso8601WeekOfYear());
        // 17 Mar 2024 is a Sunday; with Monday as first day its week starts on 11 Mar.
        Assert.Equal(new DateTime(2024, 3, 11), new DateTime(2024, 3, 17).StartOfWeek(DayOfWeek.Monday));
        // The time of day is dropped, so a Monday at 10:30 maps to that Monday's midnight.
        Assert.Equal(new DateTime(2024, 3, 11), new DateTime(2024, 3, 11, 10, 30, 0).StartOfWeek(DayOfWeek.Monday));
        // 16 Mar 2024 is a Saturday and 15 Mar a Friday.
        Assert.True(new DateTime(2024, 3, 16).IsWeekEnd());
        Assert.False(new DateTime(2024, 3, 15).IsWeekEnd());
        Assert.Equal("5. März 2024", new DateTime(2024, 3, 5).ToDayStringLong());
        Assert.Equal("Dienstag", new DateTime(2024, 3, 5).DayOfWeekToString(false));
    }

    [Fact]
    public void AppointmentRules_AllDayAndRepetition()
    {
        // Midnight to the next midnight counts as all day; a zero-length span or hours within one
        // day do not.
        Assert.True(new DateTime(2024, 3, 11).LegacyIsAllDay(new DateTime(2024, 3, 12)));
        Assert.False(new DateTime(2024, 3, 11).LegacyIsAllDay(new DateTime(2024, 3, 11)));
        Assert.False(new DateTime(2024, 3, 11, 8, 0, 0).LegacyIsAllDay(new DateTime(2024, 3, 11, 9, 0, 0)));
        // All-lower-case stored text still maps to the enum value.
        Assert.Equal(AppointmentRuleRepetitionEnum.EveryTwoWeeks, "everytwoweeks".GetAppointmentRuleRepetition());
        Assert.False(AppointmentRuleRepetitionEnum.Once.IsRepeating());
        Assert.True(AppointmentRuleRepetitionEnum.EveryWeek.IsRepeating());
    }

    [Fact]
    public void StoredEnumValues_RoundTripAndDefault()
    {
        Assert.Equal(GradingSystemEnum.Germany15Points, GradingSystemEnum.Germany15Points.GetDBId().GetGradingSystem());
        Assert.Equal(GradingSystemEnum.Unknown, "".GetGradingSystem());
        Assert.Equal(AttendanceStatusEnum.Excused, "Excused".GetAttendanceStatus());
        // The fallbacks differ per enum: null attendance reads as Present, not as an unknown
        // value.
        Assert.Equal(AttendanceStatusEnum.Present, ((string)null).GetAttendanceStatus());
    }

    [Fact]
    public void GradeDisplay_ScalePositionAndGradingKey()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // The int is a position on the scale, not the grade: position 0 is the best value, and 15
        // is the last step, "6".
        Assert.Equal("1+", GradingSystemEnum.Germany1To6Tendency.GetDisplayValue(0));
        Assert.Equal("2", GradingSystemEnum.Germany1To6Tendency.GetDisplayValue(4));
        Assert.Equal("6", GradingSystemEnum.Germany1To6Tendency.GetDisplayValue(15));
        // Points count down from 15, so position 3 is 12; percent counts down from 100, so
        // position 13 is 87%.
        Assert.Equal("12", GradingSystemEnum.Germany15Points.GetDisplayValue(3));
        Assert.Equal("87%", GradingSystemEnum.Percent.GetDisplayValue(13));
        // Quarter grades step by 0.25 from 1: position 5 gives 2.25, written with the German
        // decimal comma.
        Assert.Equal("2,25", GradingSystemEnum.Germany1To6QuarterGrades.GetDisplayValue(5));

        var criteria = new GradingCriteria { gradingKeyMaxPoints = 20 };
        // 15 of 20 points: a quarter below the best, 0.25 * 5 steps rounds to position 1.
        Assert.Equal("2", GradingSystemEnum.Germany1To6.GetDisplayValue(criteria, new GradingKey { maxPoints = 10 }, new GradingRecord { grade = 15 }));
        // 50 %: 2.5 steps round away from zero to position 3.
        Assert.Equal("4", GradingSystemEnum.Germany1To6.GetDisplayValue(criteria, new GradingKey { usePercent = true }, new GradingRecord { grade = 50 }));
        // Without a grading key and a grade, a dash is shown.
        Assert.Equal("-", GradingSystemEnum.Germany1To6.GetDisplayValue(criteria, null, new GradingRecord()));
    }

    [Fact]
    public void ImportOrder_ReferencedTablesFirst()
    {
        // Referenced tables must be imported first: courses, then memberships, then grading
        // records.
        Assert.True(new Course().GetUpdateOrder() < new CourseMembership().GetUpdateOrder());
        Assert.True(new CourseMembership().GetUpdateOrder() < new GradingRecord().GetUpdateOrder());
        // Both appointment models are imported at the same step.
        Assert.Equal(new Appointment().GetUpdateOrder(), new AppointmentUntilDataModel15().GetUpdateOrder());
        // ChecklistEntry must stay first and Metadata last when model types are added.
        Assert.Equal(typeof(ChecklistEntry), ModelExtensions.GetModelTypes().First());
        Assert.Equal(typeof(Metadata), ModelExtensions.GetModelTypes().Last());
    }

    [Fact]
    public void StudentRules_InitialsAndBirthday()
    {
        // Initials are upper-cased whatever case the names are written in.
        Assert.Equal("JS", new Student { firstName = "jutta", lastName = "Schmidt" }.Initials());
        // Short German dates with a two-digit year and ISO dates are both read; other text gives
        // null rather than an exception.
        Assert.Equal(new DateTime(1992, 6, 3), new Student { birthday = "3.6.92" }.GetBirthday());
        Assert.Equal(new DateTime(1990, 4, 12), new Student { birthday = "1990-04-12" }.GetBirthday());
        Assert.Null(new Student { birthday = "soon" }.GetBirthday());
    }
}
