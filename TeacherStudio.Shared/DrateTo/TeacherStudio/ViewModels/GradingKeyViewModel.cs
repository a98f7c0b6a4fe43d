using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Models;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// A single grading key row with edit and delete context actions for it.
    /// </summary>
    public class GradingKeyViewModel : ObservableRecipient
    {
        private readonly IRequestScopeFactory _requestScopeFactory;
        private readonly IContentDialogService _customContentDialogService;
        private readonly IDataService _dataService;
        private readonly ICommandService _commandService;

        private GradingKey _gradingKey;
        private Course _course;
        private List<MenuItemViewModel> _menuItems;

        private RelayCommand _editGradingKeyCommand;
        private RelayCommand _deleteGradingKeyCommand;


        public GradingKeyViewModel(IRequestScopeFactory requestScopeFactory, IContentDialogService customContentDialogService, IDataService dataService, ICommandService commandService)
        {
            _requestScopeFactory = requestScopeFactory;
            _customContentDialogService = customContentDialogService;
            _dataService = dataService;
            _commandService = commandService;
        }

        public void Init(Course course, GradingKey gradingKey)
        {
            _gradingKey = gradingKey;
            _course = course;
        }

        /// <summary>
        /// Built once, so the header keeps the name from first access even if the key is renamed
        /// later.
        /// </summary>
        public List<MenuItemViewModel> MenuItems => _menuItems ?? (_menuItems = new List<MenuItemViewModel>{
                    new MenuItemHeaderViewModel(DisplayName),
                    new MenuItemSeparatorViewModel(),
                    new MenuItemViewModel(Localization.Resources.Edit, EditGradingKeyCommand),
                    new MenuItemViewModel(Localization.Resources.Delete, DeleteGradingKeyCommand)
                });

        public ResourcesInstance LocalizedResources => ResourcesInstance.Instance;

        public string DisplayName => _gradingKey.name;

        /// <summary>
        /// Examples: percent with 20 max points gives "% - 20 &lt;Points&gt;", percent alone gives
        /// "% ", and points alone gives "20 &lt;Points&gt;".
        /// </summary>
        public string DisplayInfo
        {
            get
            {
                var displayText = string.Empty;

                if (_gradingKey.usePercent)
                {
                    displayText += "% ";
                }

                if (_gradingKey.maxPoints != null)
                {
                    if (_gradingKey.usePercent)
                    {
                        displayText += "- ";
                    }

                    displayText += _gradingKey.maxPoints.ToString() + " " + Resources.Points;
                }

                return displayText;
            }
        }

        #region >>>>>>>>>>>>>>>>>> EditGradingKeyCommand >>>>>>>>>>>>>>>>>>

        public RelayCommand EditGradingKeyCommand => _editGradingKeyCommand ?? (_editGradingKeyCommand = new RelayCommand(EditGradingKeyCommandExecute));

        /// <summary>
        /// The edit dialog reuses the add template and its save command.
        /// </summary>
        private async void EditGradingKeyCommandExecute()
        {
            var editGradingKeyViewModel = _requestScopeFactory.CreateEditGradingKey(_course, _gradingKey);
            await _customContentDialogService.ShowAsync(
                editGradingKeyViewModel,
                Localization.Resources.EditGradingKey,
                "AddGradingKeyTemplate",
                editGradingKeyViewModel.ConfirmDialogLabel,
                editGradingKeyViewModel.SavePointsKeyCommand,
                Localization.Resources.Cancel,
                null);
        }
        #endregion <<<<<<<<<<<<<<<<<< EditGradingKeyCommand <<<<<<<<<<<<<<<<<<

        #region >>>>>>>>>>>>>>>>>> DeleteGradingKeyCommand >>>>>>>>>>>>>>>>>>

        public RelayCommand DeleteGradingKeyCommand => _deleteGradingKeyCommand ?? (_deleteGradingKeyCommand = new RelayCommand(DeleteGradingKeyCommandExecute));

        private async void DeleteGradingKeyCommandExecute()
        {
            // These are the criteria that use this key. Their count picks the warning text, so the
            // user learns how many grade entries the deletion affects.
            List<GradingCriteria>? gradingCriterias = _dataService.GetGradingCriterias(_gradingKey);
            string description = gradingCriterias?.Count == 0 ? Resources.DeleteGradingKeyDescription : string.Format(Resources.DeleteGradingKeyWithGradesDescription, gradingCriterias.Count);

            var dialogResult = await _customContentDialogService.ShowConfirmationDialog(Resources.DeleteGradingKey, description, Resources.Delete, Resources.Cancel);
            if (dialogResult == DialogResult.Primary)
            {
                // The key is deleted before the messages go out, so receivers see the data without
                // it.
                await _commandService.DeleteGradingKey(_gradingKey.id);

                // Each dependent criterion is announced for removal, together with a tokened
                // message that carries this view model.
                foreach (var gradingCriteria in gradingCriterias)
                {
                    Messenger.Send(new DeleteGradingCategoryMessage(_course, gradingCriteria));
                    Messenger.Send(this, "DeleteGradingCategory");
                }

                // Broadcasting the show-all message makes every category view model re-evaluate
                // its visibility. The keys-changed message asks listeners to reload the key list.
                Messenger.Send(new ShowAllGradesChangedMessage(true));
                Messenger.Send(new GradingKeysChangedMessage());
            }
        }
        #endregion <<<<<<<<<<<<<<<<<< DeleteGradingKeyCommand <<<<<<<<<<<<<<<<<<
    }
}
