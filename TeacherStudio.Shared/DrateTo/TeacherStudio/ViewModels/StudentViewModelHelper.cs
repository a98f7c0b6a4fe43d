using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels
{
    public static class StudentViewModelHelper
    {
        /// <summary>
        /// "First Last", or "Last, First" when the settings show last names first.
        /// </summary>
        public static string GetDisplayName(this Student student, ITeacherStudioSettingsService settingsService)
        {
            // With either name missing there is nothing to reorder, so FullName decides; this also
            // avoids a dangling ", ".
            if (string.IsNullOrEmpty(student.firstName) || string.IsNullOrEmpty(student.lastName))
            {
                return student.FullName();
            }
            return settingsService.ShowStudentsLastNameFirst
                ? $"{student.lastName}, {student.firstName}"
                : $"{student.firstName} {student.lastName}";
        }
    }
}
