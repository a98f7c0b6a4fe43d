namespace DrateTo.TeacherStudio.Localization
{
    public static partial class Resources
    {
        /// <summary>
        /// These look up keys by property name at runtime, so a key missing from the resources
        /// shows only when the string is read.
        /// </summary>
        public static string AcceptAppointment => R.GetString(nameof(AcceptAppointment));
        public static string AcceptCourseAppointment => R.GetString(nameof(AcceptCourseAppointment));
        public static string AcceptDaysDescription => R.GetString(nameof(AcceptDaysDescription));
        public static string AppointmentChange => R.GetString(nameof(AppointmentChange));
        public static string AppointmentChangeSeries => R.GetString(nameof(AppointmentChangeSeries));
        public static string AppointmentChangeSeriesBeginningHere => R.GetString(nameof(AppointmentChangeSeriesBeginningHere));
        public static string AppointmentWithoutCourse => R.GetString(nameof(AppointmentWithoutCourse));
        public static string CancelAppointment => R.GetString(nameof(CancelAppointment));
        public static string CancelCourseAppointment => R.GetString(nameof(CancelCourseAppointment));
        public static string CancelDaysDescription => R.GetString(nameof(CancelDaysDescription));
        public static string DeleteAppointment => R.GetString(nameof(DeleteAppointment));
        public static string DeleteAppointmentMessage => R.GetString(nameof(DeleteAppointmentMessage));
        public static string DeleteAppointmentRule => R.GetString(nameof(DeleteAppointmentRule));
        public static string DeleteAppointmentRuleMessage => R.GetString(nameof(DeleteAppointmentRuleMessage));
        public static string DeleteLesson => R.GetString(nameof(DeleteLesson));
        public static string DeleteLessonMessage => R.GetString(nameof(DeleteLessonMessage));
        public static string DeleteLessonRule => R.GetString(nameof(DeleteLessonRule));
        public static string NoHolidays => R.GetString(nameof(NoHolidays));
    }
}
