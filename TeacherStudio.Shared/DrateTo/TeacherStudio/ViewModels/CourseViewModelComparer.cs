using System.Collections.Generic;
using System;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Visible courses come before hidden ones, because false sorts before true. Within each group
    /// courses are ordered by display title, case-insensitively.
    /// </summary>
    public class CourseViewModelComparer : IComparer<CourseViewModelBase>
    {
        StringComparer _stringComparer;
        
        public CourseViewModelComparer()
        {
            _stringComparer = StringComparer.CurrentCultureIgnoreCase;
        }

        public int Compare(CourseViewModelBase x, CourseViewModelBase y)
        {
            var result = x.IsHidden.CompareTo(y.IsHidden);
            if (result == 0)
            {
                result = _stringComparer.Compare(x.DisplayTitle, y.DisplayTitle);
            }
            return result;
        }   
    }
}
