using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.Localization;

namespace DrateTo.TeacherStudio.ViewModels
{
    public static class SeatingPlanLayoutExtensions
    {
        /// <summary>
        /// Maps a layout to its localized display text; a value with no case here yields an empty
        /// string rather than an exception.
        /// </summary>
        public static string GetLocalizedString(this SeatingPlanLayout layout)
        {
            switch (layout)
            {
                case SeatingPlanLayout.Horizontal:
                    return Resources.SeatingPlanLayoutHorizontal;
                case SeatingPlanLayout.Vertical:
                    return Resources.SeatingPlanLayoutVertical;
            }

            return string.Empty;
        }
    }
}
