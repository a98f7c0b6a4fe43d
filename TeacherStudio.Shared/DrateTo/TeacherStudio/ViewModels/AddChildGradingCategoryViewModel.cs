using System;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels.Messages;
using CommunityToolkit.Mvvm.Input;

namespace DrateTo.TeacherStudio.ViewModels
{
    public class AddChildGradingCategoryViewModel : GradingCategoryViewModel
    {
        string _title;
        string _description;
        int _weight;
        IPlatformService _platformService;

        public AddChildGradingCategoryViewModel(
            IDataService dataService, ITeacherStudioSettingsService settingsService, IPlatformService platformService, IContentDialogService contentDialogService,
            IRequestScopeFactory requestScopeFactory, ICommandService commandService)
            : base(dataService, settingsService, contentDialogService, requestScopeFactory, commandService)
        {
            _platformService = platformService;
        }

        /// <summary>
        /// The base is initialized before the check, so base state is already set when a
        /// non-category criteria throws.
        /// </summary>
        public override void Init(GradingCriteria gradingCriteria, Course course, GradingTreeViewModel tree, GradingCategoryViewModel parent, Appointment appointment, Student student)
        {
            base.Init(gradingCriteria, course, tree, parent, appointment, student);

            if (!gradingCriteria.isCategory)
            {
                throw new NotSupportedException("GradingCriteria without IsCategory in AddChildGradingCategoryViewModel");
            }

            // New sub-categories start with weight 1.
            Weight = 1;
        }

        public override string Title
        {
            get
            {
                return _title;
            }
            // Re-evaluates the confirm command because its enabled state depends on Title being
            // non-empty.
            set
            {
                SetProperty(ref _title, value);
                ConfirmCommand.NotifyCanExecuteChanged();
            }
        }

        public override string Description
        {
            get
            {
                return _description;
            }
            set
            {
                SetProperty(ref _description, value);
            }
        }

        public override int? Weight
        {
            get
            {
                return _weight;
            }
            // The cast throws if null is assigned, since the backing field is a plain int.
            set
            {
                SetProperty(ref _weight, (int)value);
            }
        }

        public string HeaderTitle
        {
            get
            {
                // Parent must be set by Init before the header is read, or this throws.
                return string.Format(Resources.CreateGradingCategory, Parent.DisplayTitle);
            }
        }

        RelayCommand _confirmCommand;

        public RelayCommand ConfirmCommand
        {
            get
            {
                return _confirmCommand ?? (_confirmCommand = new RelayCommand(ConfirmCommandExecute, CanConfirmCommand));
            }
        }

        private bool CanConfirmCommand()
        {
            return !string.IsNullOrEmpty(Title);
        }

        /// <summary>
        /// Creates the category under the parent's criteria, then publishes an edit view model for
        /// it and closes the flyout; the close is sent only after the add has finished.
        /// </summary>
        private async void ConfirmCommandExecute()
        {
            var gradingCriteria = await CommandService.AddGradingCategory(_course.id, Parent.GradingCriteria.id, Title, Description, (int)Weight);
            GradingCriteria = gradingCriteria;
            var viewModel = RequestScopeFactory.CreateGradingCategoryEdit(GradingCriteria, Course, Tree, Parent);
            Messenger.Send(viewModel, "ChildGradingCategoryAdded");
            Messenger.Send(new CloseFlyoutMessage("CreateGradingCriteriaFlyout"), "CloseFlyout");
        }
    }
}
