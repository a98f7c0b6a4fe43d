using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Entry in a grading key picker. A null key stands for the "no grading key" choice, which
    /// shows the localized label.
    /// </summary>
    public class GradingKeySelectionViewModel : ObservableObject
    {
        private GradingKey _gradingKey;

        public GradingKeySelectionViewModel()
        {
        }

        public void Init(GradingKey gradingKey)
        {
            _gradingKey = gradingKey;
        }

        public GradingKey GradingKey => _gradingKey;

        public bool IsDummy => _gradingKey == null;
        public bool IsReal => !IsDummy;

        /// <summary>
        /// The dummy entry never uses percent.
        /// </summary>
        public bool UsePercent => _gradingKey != null && _gradingKey.usePercent;

        public string DisplayName
        {
            get
            {
                if (_gradingKey == null)
                {
                    return Localization.Resources.NoGradingKey;
                }

                return _gradingKey.name;
            }
        }
    }
}
