using CommunityToolkit.Mvvm;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System;
using System.Threading.Tasks;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Preparations facet of an appointment screen. Init must run before any member that reads the
    /// appointment, or they throw on a null appointment.
    /// </summary>
    public class CourseAppointmentPreparationsViewModel : FacetteItemViewModel
    {
        private readonly IDataService _dataService;
        private readonly IRequestScopeFactory _requestScopeFactory;
        private readonly IContentDialogService _contentDialogService;
        private readonly ICommandService _commandService;

        private Course _course;
        private Appointment _appointment;
        private TodoListViewModel _todoList;
        private bool _isShowingAddChecklistDialog;
        private RelayCommand _showAddTodosCommand;

        public CourseAppointmentPreparationsViewModel(IDataService dataService, IRequestScopeFactory requestScopeFactory, IContentDialogService contentDialogService, ICommandService commandService)
        {
            _dataService = dataService;
            _requestScopeFactory = requestScopeFactory;
            _contentDialogService = contentDialogService;
            _commandService = commandService;
        }

        public void Init(Course course, Appointment appointment)
        {
            _course = course;
            _appointment = appointment;
        }

        public override string Title =>
            Resources.Preparations;

        public string Preparations
        {
            get => _appointment.preparations;
            set => UpdatePreparations(value);
        }

        /// <summary>
        /// Async void because it runs from a property setter. The value is applied and raised
        /// before the save, so the UI updates even if saving is slow or fails.
        /// </summary>
        private async void UpdatePreparations(string preparations)
        {
            _appointment.preparations = preparations;
            OnPropertyChanged(nameof(Preparations));

            await SaveChanges();

            // Raised only after the save completes, since HasOldTodos reads the same text.
            OnPropertyChanged(nameof(HasOldTodos));
        }


        public bool HasOldTodos =>
            !string.IsNullOrEmpty(Preparations);

        public TodoListViewModel TodoList
        {
            get => _todoList;
            set => SetProperty(ref _todoList, value);
        }

        public RelayCommand ShowAddTodosCommand =>
           _showAddTodosCommand ?? (_showAddTodosCommand = new RelayCommand(ShowAddTodosCommandExecute, CanShowAddTodosCommand));

        private bool CanShowAddTodosCommand()
        {
            return !_isShowingAddChecklistDialog;
        }
        private async void ShowAddTodosCommandExecute()
        {
            await ShowAddTodoListDialog();
        }

        /// <summary>
        /// The flag and NotifyCanExecuteChanged disable the command while the dialog is open, so a
        /// second click cannot open a second dialog. The finally block re-enables it even when the
        /// dialog throws.
        /// </summary>
        private async Task ShowAddTodoListDialog()
        {
            _isShowingAddChecklistDialog = true;
            ShowAddTodosCommand.NotifyCanExecuteChanged();

            try
            {
                var vm = _requestScopeFactory.CreateAddPreparationList(_course, _appointment);
                vm.ShowCourseSelection = false;
                // The handler unsubscribes itself once it fires. If the dialog is cancelled it
                // stays attached to the view model.
                vm.Saved += addPreparationList_Saved;

                var (res, todos) = await _contentDialogService.ShowInputTextDialog(Resources.AddPreparations, Resources.TodosWatermark, Resources.Save, Resources.Cancel, true, vm.Todos);

                if (res == DialogResult.Primary)
                {
                    vm.Todos = todos;
                    // Saving goes through the view model's command, so the list is reloaded from
                    // its Saved event and not here. Execute does not ask CanExecute, which refuses
                    // an empty text.
                    if (vm.SaveCommand.CanExecute(null))
                    {
                        vm.SaveCommand.Execute(null);
                    }
                }                
            }
            finally
            {                
                _isShowingAddChecklistDialog = false;
                ShowAddTodosCommand.NotifyCanExecuteChanged();
            }
        }

        private async void addPreparationList_Saved(object sender, EventArgs e)
        {
            if (sender is AddPreparationListViewModel vm)
            {
                vm.Saved -= addPreparationList_Saved;
                await LoadInternalAsync();
            }
        }
        private async Task SaveChanges()
        {
            await _commandService.ChangeLessonPreparations(_appointment.id, _appointment.preparations);
        }

        protected override async Task LoadInternalAsync()
        {
            // GetTodoList runs on a worker thread so the UI thread is not blocked.
            var lToDoList = await Task.Run(() => _dataService.GetTodoList(_appointment));
            if (lToDoList != null)
            {
                TodoList = _requestScopeFactory.CreateTodoList(lToDoList, _course);
            }
            else
            {
                TodoList = null;
            }

            // The two flags are always opposite: exactly one of them is true after a load.
            IsLoadedHasItems = _todoList != null;
            IsLoadedHasNoItems = !IsLoadedHasItems;
        }

        protected override async Task UpdateInternalAsync()
        {
            await LoadInternalAsync();
        }

        public override void UpdateSelectedItem(Model selectedItem)
        {
            if (selectedItem is Appointment appointment)
            {
                // A reselected appointment with the same id is ignored. Otherwise the facet
                // reloads, but only if it has loaded already; UpdateAsync is not awaited.
                if (appointment.id != _appointment.id)
                {
                    _appointment = appointment;
                    OnPropertyChanged(nameof(Preparations));
                    if (IsLoaded)
                    {
                        UpdateAsync();
                    }
                }
            }
        }
    }
}
