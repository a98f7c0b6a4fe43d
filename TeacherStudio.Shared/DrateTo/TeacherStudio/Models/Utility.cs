using System.Diagnostics.CodeAnalysis;
using DrateTo.TeacherStudio.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// Order matters: StudentHelper sorts by these numeric values for gender ordering.
/// </summary>
public enum Gender
{
    Undefined      = 0,
    Female    = 1,
    Male      = 2,
};

/// <summary>
/// Explicit values; keep them fixed if they are stored.
/// </summary>
public enum AttendanceStatusEnum
{
    Present = 0,
    Missing = 1,
    Excused = 2,
    Late = 3,
    ExcusedLate = 4,
    Skip = 5
};

public enum SeatingPlanLayout
{
    Horizontal,
    Vertical
};

public enum BirthdayType
{
    Unknown = 0,
    LastWeek = 1,
    ThisWeek = 2,
    NextWeek = 3,
    Today = 4,
};

public enum MoveLessonsState
{
    UnknownError = 0,
    Success = 1,
    NoEmptyLesson = 2,
}

/// <summary>
/// Explicit values; keep them fixed if they are stored.
/// </summary>
public enum AppointmentRuleRepetitionEnum
{
    Unknown = 0,
    Once = 1,
    EveryDay = 2,
    EveryWorkDay = 3,
    EveryWeek = 4,
    EveryTwoWeeks = 5,
    EveryThreeWeeks = 6,
    EveryFourWeeks = 7,
    EveryMonth = 8,
    EveryYear = 9,
    OneDay = 10,
    WeeklyBlocker = 11,
}

public enum AppointmentRuleDuration
{
    None = 0,
    ThirtyMinutes = 1,
    FourtyFiveMinutes = 2,
    OneHour = 3,
    NinetyMinutes = 4,
    TwoHours = 5,
    Day = 6,
    Custom = 7,
}

/// <summary>
/// Explicit numbering; new systems must take new numbers so stored values keep their meaning.
/// </summary>
public enum GradingSystemEnum
{
    Unknown = 0,

    Germany1To6 = 1,
    Germany1To6Tendency = 2,
    Germany1To6QuarterGrades = 3,

    Germany15Points = 4,

    GermanyTertiary = 5,

    GermanyDecimal = 6,

    Germany1To8Decimal = 7,

    GermanyHalf1To6 = 8,

    GermanyHamburg = 9,
    GermanyHamburgTendency = 10,
    Germany1To10HalfGrades = 11,

    Austria1To5 = 12,
    Austria1To5Tendency = 13,
    Austria1To5QuarterGrades = 14,
    Austria1vTo5gTendency = 15,
    Austria1vTo5gQuarterGrades = 16,

    Switzerland6To1 = 17,
    Switzerland6To1HalfGrades = 18,
    Switzerland6To1QuarterGrades = 19,
    Switzerland6To1Decimal = 20,

    Percent = 21,
    Germany0To20 = 22,
    Germany0To15HalfGrades = 23,
    Germany1To5Tendency = 24,
    Germany1To7Tendency = 25,
    Germany1To8Tendency = 26,
    Germany1To8 = 27,
    GermanyVToN = 28,
    UsaAToF = 29,
    UsaAToFTendency = 30,
    GreatBritainAToU = 31,
    Netherlands10To1 = 32,
    Bulgaria6To1 = 33,
    Denmark12ToMinus3 = 34,
    Estoria5To1 = 35,
    France20To0 = 36,
    Austria4To0 = 37,
}

/// <summary>
/// Explicit values; keep them fixed if they are stored.
/// </summary>
public enum GradeCalculationBehavior
{
    Exact = 0,
    Round100 = 1,
    Round10 = 2,
    Trunc100 = 3,
    Trunc10 = 4,
    Trunc = 5,
    RoundGrade = 6,
    RoundUpGrade = 7,
    RoundDownGrade = 8,
}

public enum RoundingBehavior
{
    Real = 0,
    RealPreferBetterGrade = 1,
    Up = 2,
    Down = 3,
}

public enum GradingKeyType
{
    Points = 0,
    Mistakes = 1
}

/// <summary>
/// Read by StudentHelper.Compare; any other value acts like Ignore.
/// </summary>
public enum GenderSortingStrategy
{
    Ignore = 0,
    FemaleFirst = 1,
    MaleFirst = 2
}
