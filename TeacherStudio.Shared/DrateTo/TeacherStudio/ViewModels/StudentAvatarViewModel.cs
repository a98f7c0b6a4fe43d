using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Avatar view.
/// </summary>
public class StudentAvatarViewModel : ObservableRecipient
{
    private readonly IDataService _dataService;
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IDispatcherService _dispatcherService;
    private readonly IContentDialogService _contentDialogService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly IStudentImageService _studentImageService;
    private readonly ICommandService _commandService;
    private readonly IPlatformService _platformService;

    private Student _student;

    private bool _pictureQueried;
    private object _imageSource;
    private bool _isLoadingImage;

    private ObservableCollection<MenuItemViewModel> _menuItems;
    RelayCommand _changeNameCommand;
    RelayCommand _capturePhotoCommand;
    RelayCommand _choosePhotoCommand;
    RelayCommand _choosePhotoFromAppCommand;
    RelayCommand _deletePhotoCommand;

    /// <summary>
    /// Serializes LoadPicture so concurrent getter-triggered loads cannot query the database or
    /// build the image source at the same time.
    /// </summary>
    SemaphoreSlim _mutex = new(1);

    public StudentAvatarViewModel(
        IDataService dataService,
        ITeacherStudioSettingsService settingsService,
        IDispatcherService dispatcherService,
        IContentDialogService contentDialogService,
        IRequestScopeFactory requestScopeFactory,
        IStudentImageService studentImageService,
        ICommandService commandService,
        IPlatformService platformService)
    {
        _dataService = dataService;
        _settingsService = settingsService;
        _dispatcherService = dispatcherService;
        _contentDialogService = contentDialogService;
        _requestScopeFactory = requestScopeFactory;
        _studentImageService = studentImageService;
        _commandService = commandService;
        _platformService = platformService;
    }

    public void Init(Student student)
    {
        _student = student ?? throw new ArgumentNullException("Student is null");

        // A student that already carries a picture string skips the database query in LoadPicture.
        if (!string.IsNullOrEmpty(_student.picture))
        {
            _pictureQueried = true;
        }
    }

    public ObservableCollection<MenuItemViewModel> MenuItems
    {
        get
        {
            if (_menuItems == null)
            {
                _menuItems = new ObservableCollection<MenuItemViewModel>
                {
                    new MenuItemViewModel(Resources.ChoosePhoto, ChoosePhotoCommand)
                };
                // Capture is not offered on macOS, so the menu there has only Choose and Delete.
                if (!OperatingSystem.IsMacOS())
                {
                    _menuItems.Add(new MenuItemViewModel(Resources.CapturePhoto, CapturePhotoCommand));
                }
                _menuItems.Add(new MenuItemViewModel(Resources.DeletePhoto, DeletePhotoCommand));
            }
            return _menuItems;
        }
    }

    public string Initials => _student.Initials();

    public string DisplayName => StudentViewModelHelper.GetDisplayName(_student, _settingsService);

    public bool IsLoadingImage
    {
        get => _isLoadingImage;
        set
        {
            SetProperty(ref _isLoadingImage, value);
            // Command availability depends on IsLoadingImage; the notification is posted to the
            // dispatcher because this setter can run off the UI thread.
            _dispatcherService.BeginInvoke(() =>
            {
                CapturePhotoCommand.NotifyCanExecuteChanged();
                ChoosePhotoCommand.NotifyCanExecuteChanged();
                DeletePhotoCommand.NotifyCanExecuteChanged();
            });
        }
    }

    public object ImageSource
    {
        get
        {
            if (_imageSource == null)
            {
                // Fire-and-forget load; the getter returns null now and LoadPicture raises
                // ImageSource changed once the source is ready.
                _ = LoadPicture(true);
            }
            return _imageSource;
        }
    }

    public string Image
    {
        get
        {
            if (string.IsNullOrEmpty(_student.picture))
            {
                // Loads only the picture string (no image source), so the next Image change
                // notification carries the queried value.
                _ = LoadPicture(false);
            }
            return _student.picture;
        }
    }

    /// <summary>
    /// Invalidate ImageSource UI property.
    /// Used for example when _studentImageService.GetImageSource() load image file in disk cache.
    /// </summary>
    internal void InvalidateImage()
    {
        // Clearing the cached source makes the next ImageSource read start a fresh load.
        _imageSource = null;
        OnPropertyChanged(nameof(ImageSource));
    }

    public bool HasImage => !string.IsNullOrEmpty(_student.picture);

    #region RelayCommands

    public RelayCommand ChangeNameCommand => _changeNameCommand ??= new RelayCommand(ChangeNameCommandExecute);

    private async void ChangeNameCommandExecute()
    {
        EditStudentNameViewModel editStudentName = _requestScopeFactory.CreateEditStudentName(_student);
        DialogResult result = await _contentDialogService.ShowAsync(editStudentName);
        if (result == DialogResult.Primary)
        {
            // Changes are saved before the message and the DisplayName notification so listeners
            // read the new name.
            await editStudentName.SaveChanges();
            // Update modification date
            Messenger.Send(new StudentNameChangedMessage(_student));

            OnPropertyChanged(nameof(DisplayName));
        }
    }

    public RelayCommand CapturePhotoCommand => _capturePhotoCommand
        ??= new RelayCommand(_capturePhotoCommandExecute, canCapturePhotoCommand);

    private bool canCapturePhotoCommand()
    {
        return !IsLoadingImage;
    }

    private async void _capturePhotoCommandExecute()
    {
        // Guards direct Execute calls as well as CanExecute.
        if (IsLoadingImage)
        {
            return;
        }
        // On Android IsLoadingImage is left untouched, so the commands stay enabled during capture
        // or choose there.
        if (!_platformService.IsAndroid)
        {
            IsLoadingImage = true;
        }

        try
        {
            (bool, string) capture = await _studentImageService.CapturePhoto();
            if (capture.Item1)
            {
                await _commandService.ChangeStudentPicture(_student.id, capture.Item2);
                await ResetPicture();
            }
        }
        finally
        {
            if (!_platformService.IsAndroid)
            {
                IsLoadingImage = false;
            }
        }
    }

    public RelayCommand ChoosePhotoCommand => _choosePhotoCommand
        ??= new RelayCommand(_choosePhotoCommandExecute, canChoosePhotoCommand);

    private bool canChoosePhotoCommand()
    {
        return !IsLoadingImage;
    }

    private async void _choosePhotoCommandExecute()
    {
        if (IsLoadingImage)
        {
            return;
        }
        if (!_platformService.IsAndroid)
        {
            IsLoadingImage = true;
        }

        (bool, string) capture = await _studentImageService.ChoosePhoto();
        if (capture.Item1)
        {
            await _commandService.ChangeStudentPicture(_student.id, capture.Item2);
            await ResetPicture();
        }

        if (!_platformService.IsAndroid)
        {
            IsLoadingImage = false;
        }
    }

    public RelayCommand ChoosePhotoFromAppCommand => _choosePhotoFromAppCommand
        ?? (_choosePhotoFromAppCommand = new RelayCommand(ChoosePhotoFromAppExecute));

    private async void ChoosePhotoFromAppExecute()
    {
        if (IsLoadingImage)
        {
            return;
        }
        if (!_platformService.IsAndroid)
        {
            IsLoadingImage = true;
        }

        (bool, string) capture = await _studentImageService.ChoosePhoto(true);
        if (capture.Item1)
        {
            await _commandService.ChangeStudentPicture(_student.id, capture.Item2);
            await ResetPicture();
        }

        if (!_platformService.IsAndroid)
        {
            IsLoadingImage = false;
        }
    }

    public RelayCommand DeletePhotoCommand => _deletePhotoCommand
        ??= new RelayCommand(DeletePhotoCommandExecute, CanDeletePhotoCommand);

    private bool CanDeletePhotoCommand()
    {
        return HasImage && !IsLoadingImage;
    }

    private async void DeletePhotoCommandExecute()
    {
        // Set before the dialog, so every photo command is disabled while the confirmation is
        // open.
        IsLoadingImage = true;
        DialogResult result = await _contentDialogService.ShowConfirmationDialog(Resources.DeletePhoto, Resources.DeletePhotoConfirmation, Resources.Delete, Resources.Cancel);
        if (result == DialogResult.Primary)
        {
            await _commandService.DeleteStudentPicture(_student.id);
            await ResetPicture();
        }

        IsLoadingImage = false;
    }

    #endregion RelayCommands

    public async Task ResetPicture()
    {
        // Forces LoadPicture to re-read the picture from the database instead of reusing the stale
        // string.
        _pictureQueried = false;
        await LoadPicture();
        _dispatcherService.BeginInvoke(() => DeletePhotoCommand.NotifyCanExecuteChanged());

        // Update modification date
        Messenger.Send(new StudentImageChangedMessage(_student));
    }

    /// <summary>
    /// Loads the picture string if it has not been queried, then, when createImageSource is true,
    /// builds the view image source and raises change notifications on the dispatcher.
    /// </summary>
    public async Task LoadPicture(bool createImageSource = true)
    {
        await _mutex.WaitAsync();

        try
        {
            // With pictures turned off, nothing is loaded and ImageSource stays null, so its
            // getter retries on every read.
            if (!_settingsService.ShowStudentsPictures)
            {
                return;
            }

            // Retrieve base64 image from database only if necessary
            if (!_pictureQueried)
            {
                _student.picture = await _dataService.GetPictureAsync(_student);
                _pictureQueried = true;
            }

            if (createImageSource)
            {
                // Records whether a source existed, so a change to null can still notify the view
                // and clear the old picture.
                bool hasImage = _imageSource != null;

                // Retrieve an _imageSource ready to use in the view.
                _imageSource = await _studentImageService.GetImageSource(_student);
                if (_imageSource != null)
                {
                    _dispatcherService.BeginInvoke(() =>
                    {
                        OnPropertyChanged(nameof(ImageSource));
                        OnPropertyChanged(nameof(Image));
                        OnPropertyChanged(nameof(HasImage));
                    });
                }
                else
                {
                    // If no image but there was previously an image, remove it !
                    // It happens when we reload an old student without any valid picture but we have a previous _imageSource defined.
                    if (hasImage)
                    {
                        _dispatcherService.BeginInvoke(() =>
                        {
                            OnPropertyChanged(nameof(ImageSource));
                            OnPropertyChanged(nameof(Image));
                            OnPropertyChanged(nameof(HasImage));
                        });
                    }
                }
            }
        }
        finally
        {
            // Released in finally so a failed query or image build does not block later loads.
            _mutex.Release();
        }
    }

    protected override void OnDeactivated()
    {
        // After this, any LoadPicture call throws ObjectDisposedException, so the avatar must not
        // be reactivated.
        _mutex.Dispose();
        base.OnDeactivated();
    }
}
