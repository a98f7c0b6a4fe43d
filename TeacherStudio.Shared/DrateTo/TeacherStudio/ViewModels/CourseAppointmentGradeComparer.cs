using System.Collections.Generic;
using System;

namespace DrateTo.TeacherStudio.ViewModels
{       
    /// <summary>
    /// Orders grade rows by display title, case-insensitively, using the current culture's rules.
    /// </summary>
    public class CourseAppointmentGradeComparer : IComparer<CourseAppointmentGradeViewModel>
    {
        StringComparer _stringComparer;
        
        public CourseAppointmentGradeComparer()
        {
            _stringComparer = StringComparer.CurrentCultureIgnoreCase;
        }

        public int Compare(CourseAppointmentGradeViewModel x, CourseAppointmentGradeViewModel y)
        {
            var result = _stringComparer.Compare(x.DisplayTitle, y.DisplayTitle);
            return result;
        }   
    }
}
