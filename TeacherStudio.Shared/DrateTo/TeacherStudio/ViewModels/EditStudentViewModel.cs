/*
 * Holds an editable copy of one student's fields, loaded from a `Student` entity by `Init` and
 * written back through the command service on save. `Init` must run before any binding reads the
 * properties, because nearly every member reads `_student`. Property setters mark the editor as
 * modified and, through the dispatcher, ask the save and photo commands to re-evaluate whether
 * they can run. Contacts are loaded lazily into three lists (phone, email and combined), which the
 * add commands and the delete-message handler keep in step. Saving rewrites the student, deletes
 * all stored contacts, re-adds them from the combined list, and then sends one change message per
 * course.
 */
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace DrateTo.TeacherStudio.ViewModels;

//Commands for the student page that uses the model directly or saves to database.
public partial class EditStudentViewModel : ObservableRecipient, INavigationViewModel
{
  /// <summary>
  /// Every dependency is stored, and three message handlers are registered: one removes a deleted
  /// contact from every list, and two set the selected phone or email contact.
  /// </summary>
  public EditStudentViewModel(IDataService dataService,
    INavigationService navigationService,
    ICameraCaptureService cameraCaptureService,
    IPicturePickerService picturePickerService,
    IMessageBoxService messageBoxService,
    IBase64ByteToImageSourceService base64ByteToImageSourceService,
    IDispatcherService dispatcherService,
    IPlatformService platformService,
    IFileOpenPickerService fileOpenPickerService,
    IStorageService storageService,
    IRequestScopeFactory requestScopeFactory,
    ICommandService commandService,
    ITeacherStudioSettingsService settingsService,
    IStudentImageService studentImageService
  )
  {
    _dataService = dataService;
    _navigationService = navigationService;
    _cameraCaptureService = cameraCaptureService;
    _picturePickerService = picturePickerService;
    _messageBoxService = messageBoxService;
    _base64ByteToImageSourceService = base64ByteToImageSourceService;
    _dispatcherService = dispatcherService;
    _platformService = platformService;
    _fileOpenPickerService = fileOpenPickerService;
    _storageService = storageService;
    _requestScopeFactory = requestScopeFactory;
    _settingsService = settingsService;
    _commandService = commandService;
    _studentImageService = studentImageService;

    Messenger.Register<DeleteContactMessage>(this,
      (r, m) => { DeleteContactMessageReceived(m); });
    // Token-based registration: this handler receives only messages sent with exactly the
    // "SelectPhoneContact" token, not all `PhoneContactViewModel` messages.
    Messenger.Register<EditStudentViewModel, PhoneContactViewModel, string>(this,
      "SelectPhoneContact",
      (r, m) => { OnSelectPhone(m); });
    Messenger.Register<EditStudentViewModel, EmailContactViewModel, string>(this,
      "SelectEmailContact",
      (r, m) => { OnSelectEmail(m); });
  }

  /// <summary>
  /// Binds the editor to a student and copies its fields into the staged properties.
  /// </summary>
  public void Init(Student student)
  {
    _student = student;
    // The gender is captured before `Reset` runs, because `Reset` writes `_originalGender` back
    // onto the entity. If this line came later, `Reset` would overwrite the student's gender with
    // whatever the field held before.
    _originalGender = (Gender)student.gender;
    Reset();
  }

  /// <summary>
  /// The camera option is offered on every platform except macOS.
  /// </summary>
  public bool IsCameraSupported => !_platformService.IsMacOs;
  public string Title => DisplayName;
  public string Subtitle => string.Empty;
  public string Color => "#3B3B3B";
  public string Initials => _student.Initials();

  /// <summary>
  /// The menu is built once on first read. Its items reuse `AddEmailCommand` and `AddPhoneCommand`,
  /// so choosing an item creates a new contact and makes it the selected one.
  /// </summary>
  public List<MenuItemViewModel> MenuItems =>
    _menuItems ?? (_menuItems = new List<MenuItemViewModel>
    {
      new(Resources.Email, AddEmailCommand),
      new(Resources.Phone, AddPhoneCommand)
    });

  /// <summary>
  /// There is no setter, so `LoadImage` and `DeletePhotoCommandExecute` assign the field and raise
  /// the change notification themselves.
  /// </summary>
  public object? ImageSource => _imageSource;

  /// <summary>
  /// The entity being edited. Gender is changed directly on it, while names, id, birthday, address
  /// and image are staged in the fields below until a save.
  /// </summary>
  private Student _student;
  private readonly IDataService _dataService;
  private readonly INavigationService _navigationService;
  private readonly ICameraCaptureService _cameraCaptureService;
  private readonly IPicturePickerService _picturePickerService;
  private readonly IMessageBoxService _messageBoxService;
  private readonly IBase64ByteToImageSourceService _base64ByteToImageSourceService;
  private readonly IPlatformService _platformService;
  private readonly IFileOpenPickerService _fileOpenPickerService;
  private readonly IStorageService _storageService;
  private readonly IRequestScopeFactory _requestScopeFactory;
  private readonly ICommandService _commandService;
  private readonly ITeacherStudioSettingsService _settingsService;
  private readonly IStudentImageService _studentImageService;
  private string _firstName;
  private string _lastName;
  private string _id;
  private DateTime? _birthday;
  private string _address;
  private bool _hasErrors;
  private string _image;
  private PhoneContactViewModel _selectedPhone;
  private EmailContactViewModel _selectedEmail;
  private bool _isLoadingImage;
  private object? _imageSource;
  private bool _isInCropImageMode;
  private IDispatcherService _dispatcherService;
  private string _remark;
  /// <summary>
  /// The saved gender that `Reset` restores. It is updated after every save, so a cancel does not
  /// undo a gender that has already been stored.
  /// </summary>
  private Gender _originalGender;
  private List<MenuItemViewModel> _menuItems;

  /// <summary>
  /// The toolkit source generator turns this field into the bindable `IsNativeTextBoxVisible`
  /// property.
  /// </summary>
  [ObservableProperty] private bool _isNativeTextBoxVisible;

  private RelayCommand _editBirthdayCommand;
  private RelayCommand _saveCommand;
  private RelayCommand _saveCommandGoBack;
  private RelayCommand _saveNameCommand;
  private RelayCommand _saveAddressCommand;
  private RelayCommand _saveBirthdayCommand;
  private RelayCommand _deleteBirthdayCommand;
  private RelayCommand _cancelSaveCommand;
  private RelayCommand _capturePhoto;
  private RelayCommand _choosePhoto;
  private RelayCommand _choosePhotoFromApp;
  private RelayCommand _addEmailInlineCommand;
  private RelayCommand _addPhoneInlineCommand;
  private RelayCommand _addEmailCommand;
  private RelayCommand _addPhoneCommand;
  private RelayCommand _deletePhotoCommand;
  private RelayCommand _setFemaleCommand;
  private RelayCommand _setMaleCommand;

  public Student Student => _student;
  protected IDataService DataService => _dataService;

  /// <summary>
  /// The list is built from the data service the first time it is read and cached afterwards.
  /// Loaded contacts are wrapped with `false`, while the inline add command creates wrappers with
  /// `true`.
  /// </summary>
  public IList<PhoneContactViewModel> PhoneContacts
  {
    get
    {
      if (_phoneContacts == null)
      {
        _phoneContacts = new ObservableCollection<PhoneContactViewModel>();
        foreach (var contact in _dataService.GetPhoneContacts(_student))
        {
          _phoneContacts.Add(_requestScopeFactory.CreatePhone(contact, false));
        }
      }

      return _phoneContacts;
    }
  }

  public IList<EmailContactViewModel> EmailContacts
  {
    get
    {
      if (_emailContacts == null)
      {
        _emailContacts = new ObservableCollection<EmailContactViewModel>();
        foreach (var contact in _dataService.GetEmailContacts(_student))
        {
          _emailContacts.Add(_requestScopeFactory.CreateEmail(contact, false));
        }
      }

      return _emailContacts;
    }
  }

  /// <summary>
  /// Contacts are sorted by `contactType` only when first loaded. Contacts added later are appended
  /// at the end, and this combined list is the one that saving reads.
  /// </summary>
  public IList<ContactBaseViewModel> Contacts
  {
    get
    {
      if (_contacts == null)
      {
        _contacts = new ObservableCollection<ContactBaseViewModel>();
        foreach (var contact in _dataService.GetContacts(_student).OrderBy(contact_ => contact_.contactType))
        {
          _contacts.Add(_requestScopeFactory.CreateContact(contact, false));
        }
      }

      return _contacts;
    }
  }

  /// <summary>
  /// Example: FirstName "Anna" and LastName null give "Anna ", because C# concatenation treats null
  /// as an empty string.
  /// </summary>
  public string DisplayName => !HasName
    ? Resources.UnknownName
    : FirstName + " " + LastName;

  /// <summary>
  /// True when either name part is non-empty, since null parts concatenate as empty strings.
  /// </summary>
  public bool HasName => !string.IsNullOrEmpty(FirstName + LastName);

  public bool IsModified
  {
    get => _isModified;
    set => SetProperty(ref _isModified, value);
  }

  public bool HasErrors
  {
    get => _hasErrors;
    set => SetProperty(ref _hasErrors, value);
  }

  public PhoneContactViewModel SelectedPhone
  {
    get => _selectedPhone;
    set => SetProperty(ref _selectedPhone, value);
  }

  public EmailContactViewModel SelectedEmail
  {
    get => _selectedEmail;
    set => SetProperty(ref _selectedEmail, value);
  }

  /// <summary>
  /// The equality guard stops an identical assignment from marking the editor modified. The
  /// notifications are queued on the dispatcher because every save command's can-execute check
  /// depends on both names.
  /// </summary>
  public string FirstName
  {
    get => _firstName;
    set
    {
      if (_firstName == value) return;
      SetProperty(ref _firstName, value);
      _dispatcherService.BeginInvoke(() =>
      {
        SaveCommand.NotifyCanExecuteChanged();
        SaveCommandGoBack.NotifyCanExecuteChanged();
        SaveNameCommand.NotifyCanExecuteChanged();
      }, true);
      IsModified = true;
    }
  }

  public string LastName
  {
    get => _lastName;
    set
    {
      if (_lastName == value) return;
      SetProperty(ref _lastName, value);
      _dispatcherService.BeginInvoke(() =>
      {
        SaveCommand.NotifyCanExecuteChanged();
        SaveCommandGoBack.NotifyCanExecuteChanged();
        SaveNameCommand.NotifyCanExecuteChanged();
      }, true);
      IsModified = true;
    }
  }

  /// <summary>
  /// Only the general save commands are re-queried, because the remark is not part of any
  /// can-execute check.
  /// </summary>
  public string Remark
  {
    get => _remark;
    set
    {
      if (_remark == value) return;
      SetProperty(ref _remark, value);
      _dispatcherService.BeginInvoke(() =>
      {
        SaveCommand.NotifyCanExecuteChanged();
        SaveCommandGoBack.NotifyCanExecuteChanged();
      }, true);
      IsModified = true;
    }
  }

  /// <summary>
  /// Setting true switches the gender to Male. Setting false clears it to Undefined only when it is
  /// currently Male. Example: with gender Female, IsMale = false does nothing, so a radio pair
  /// unchecking its other button cannot wipe the new choice. Both properties are raised because one
  /// gender value drives both.
  /// </summary>
  public bool IsMale
  {
    get => _student.gender == (int)Gender.Male;
    set
    {
      if (value)
      {
        if (_student.gender != (int)Gender.Male)
        {
          _student.gender = (int)Gender.Male;
          OnPropertyChanged(nameof(IsMale));
          OnPropertyChanged(nameof(IsFemale));
          IsModified = true;
        }
      }
      else if (_student.gender == (int)Gender.Male)
      {
        _student.gender = (int)Gender.Undefined;
        OnPropertyChanged(nameof(IsMale));
        OnPropertyChanged(nameof(IsFemale));
        IsModified = true;
      }
    }
  }

  /// <summary>
  /// Mirrors `IsMale`. Setting false resets the gender to Undefined only when it is currently
  /// Female.
  /// </summary>
  public bool IsFemale
  {
    get => _student.gender == (int)Gender.Female;
    set
    {
      if (value)
      {
        if (_student.gender != (int)Gender.Female)
        {
          _student.gender = (int)Gender.Female;
          OnPropertyChanged(nameof(IsMale));
          OnPropertyChanged(nameof(IsFemale));
          IsModified = true;
        }
      }
      else if (_student.gender == (int)Gender.Female)
      {
        _student.gender = (int)Gender.Undefined;
        OnPropertyChanged(nameof(IsMale));
        OnPropertyChanged(nameof(IsFemale));
        IsModified = true;
      }
    }
  }

  public string Id
  {
    get => _id;
    set
    {
      if (_id == value) return;
      SetProperty(ref _id, value);
      IsModified = true;
    }
  }

  /// <summary>
  /// Only `SaveBirthdayCommand` depends on the birthday, so it is the only command re-queried.
  /// </summary>
  public DateTime? Birthday
  {
    get => _birthday;
    set
    {
      if (_birthday == value) return;
      _birthday = value;
      OnPropertyChanged(nameof(Birthday));
      _dispatcherService.BeginInvoke(() => { SaveBirthdayCommand.NotifyCanExecuteChanged(); }, true);
      IsModified = true;
    }
  }

  public string Address
  {
    get => _address;
    set
    {
      if (_address == value) return;
      SetProperty(ref _address, value);
      _dispatcherService.BeginInvoke(() => { SaveAddressCommand.NotifyCanExecuteChanged(); }, true);
      IsModified = true;
    }
  }

  /// <summary>
  /// `HasImage` is derived from `Image`, so it is raised explicitly. The delete command is
  /// re-queried because its can-execute check reads `HasImage`.
  /// </summary>
  public string Image
  {
    get => _image;
    set
    {
      if (_image == value) return;
      SetProperty(ref _image, value);
      OnPropertyChanged(nameof(HasImage));
      _dispatcherService.BeginInvoke(() =>
      {
        DeletePhotoCommand.NotifyCanExecuteChanged();
      }, true);
      IsModified = true;
    }
  }

  public bool HasImage => Image != null;

  /// <summary>
  /// There is no equality guard, so every assignment re-queries the photo and save commands. While
  /// loading, the native text box is hidden; when loading ends, it is shown again.
  /// </summary>
  public bool IsLoadingImage
  {
    get => _isLoadingImage;
    set
    {
      SetProperty(ref _isLoadingImage, value);

      _dispatcherService.BeginInvoke(() =>
      {
        CapturePhoto.NotifyCanExecuteChanged();
        ChoosePhoto.NotifyCanExecuteChanged();
        DeletePhotoCommand.NotifyCanExecuteChanged();
        SaveCommand.NotifyCanExecuteChanged();
        SaveCommandGoBack.NotifyCanExecuteChanged();
        IsNativeTextBoxVisible = !_isLoadingImage;
      }, true);
    }
  }

  public RelayCommand EditBirthdayCommand => _editBirthdayCommand ??= new RelayCommand(executeEditBirthdayCommand);

  private void executeEditBirthdayCommand() =>
    _navigationService.Navigate("Views.EditBirthdayView", null, false);

  public RelayCommand SaveCommand => _saveCommand ??= new RelayCommand(saveCommandExecute, canSaveCommand);

  /// <summary>
  /// This check has a side effect: each can-execute query recomputes `HasErrors`. Saving requires
  /// both names to be non-empty and no image load in progress.
  /// </summary>
  private bool canSaveCommand()
  {
    HasErrors = string.IsNullOrEmpty(_firstName) || string.IsNullOrEmpty(_lastName);
    return !HasErrors && !IsLoadingImage;
  }

  /// <summary>
  /// `Execute` can be invoked without a preceding can-execute query, so the guard is repeated
  /// before saving.
  /// </summary>
  private async void saveCommandExecute()
  {
    if (canSaveCommand()) await Save();
  }

  public RelayCommand SaveCommandGoBack =>
    _saveCommandGoBack ??= new RelayCommand(saveCommandGoBackExecute, canSaveCommand);

  /// <summary>
  /// Navigation back happens only after the save has finished.
  /// </summary>
  private async void saveCommandGoBackExecute()
  {
    if (canSaveCommand())
    {
      await Save();
      _navigationService.GoBack();
    }
  }

  public RelayCommand SaveNameCommand => _saveNameCommand ??= new RelayCommand(saveNameCommandExecute, canSaveNameCommand);

  /// <summary>
  /// Same name rule as `canSaveCommand`, but this check does not wait for an image load to finish.
  /// </summary>
  private bool canSaveNameCommand()
  {
    HasErrors = string.IsNullOrEmpty(_firstName) || string.IsNullOrEmpty(_lastName);
    return !HasErrors;
  }

  /// <summary>
  /// Like every field-specific save, this calls `Save`, which writes all staged fields and
  /// contacts, not only the name.
  /// </summary>
  private async void saveNameCommandExecute()
  {
    if (canSaveNameCommand())
    {
      await Save();
      _navigationService.GoBack();
    }
  }

  public RelayCommand SaveAddressCommand =>
    _saveAddressCommand ??= new RelayCommand(saveAddressCommandExecute, canSaveAddressCommand);

  /// <summary>
  /// An empty or null address blocks this command.
  /// </summary>
  private bool canSaveAddressCommand()
  {
    HasErrors = string.IsNullOrEmpty(_address);
    return !HasErrors;
  }

  private async void saveAddressCommandExecute()
  {
    if (canSaveAddressCommand())
    {
      await Save();
      _navigationService.GoBack();
    }
  }

  public RelayCommand SaveBirthdayCommand =>
    _saveBirthdayCommand ??= new RelayCommand(saveBirthdayCommandExecute, canSaveBirthdayCommand);

  /// <summary>
  /// This command is blocked while the birthday is cleared.
  /// </summary>
  private bool canSaveBirthdayCommand()
  {
    HasErrors = !_birthday.HasValue;
    return !HasErrors;
  }

  private async void saveBirthdayCommandExecute()
  {
    if (canSaveBirthdayCommand())
    {
      await Save();
      _navigationService.GoBack();
    }
  }

  public RelayCommand DeleteBirthdayCommand =>
    _deleteBirthdayCommand ??= new RelayCommand(_deleteBirthdayCommandExecute);

  /// <summary>
  /// After this, `SaveBirthdayCommand` cannot run. The general save commands persist the cleared
  /// birthday by passing `HasValue` as false.
  /// </summary>
  private void _deleteBirthdayCommandExecute()
  {
    Birthday = null;
  }

  public RelayCommand CancelSaveCommand =>
    _cancelSaveCommand ??= new RelayCommand(cancelSaveCommandExecute);

  /// <summary>
  /// Restores the staged fields and the gender from the entity, then leaves the page without
  /// saving.
  /// </summary>
  private void cancelSaveCommandExecute()
  {
    Reset();
    _navigationService.GoBack();
  }

  public RelayCommand CapturePhoto => _capturePhoto ??= new RelayCommand(_capturePhotoCommandExecute, canCapturePhotoCommand);

  private bool canCapturePhotoCommand() => !IsLoadingImage;

  /// <summary>
  /// On Android, only the native text box is hidden and `IsLoadingImage` stays false. On other
  /// platforms, the loading flag is set. The `finally` block undoes whichever of the two was
  /// changed.
  /// </summary>
  private async void _capturePhotoCommandExecute()
  {
    try
    {
      if (_platformService.IsAndroid)
        //For some magical reason we can not have a textbox next to this animation when we are on Android, 
        //If it's there, we would get a null exception when trying to capturing the photo that didn't exist on iOS. 
        IsNativeTextBoxVisible = false;
      else
        IsLoadingImage = true;
      var result = await _studentImageService.CapturePhoto();
      // The first tuple item reports success and the second carries the image. On failure the
      // current image is kept.
      if (result.Item1)
      {
        Image = result.Item2;
        // `LoadImage` sets and clears `IsLoadingImage` itself while converting the image for
        // display.
        await LoadImage();
      }
    }
    finally
    {
      if (!_platformService.IsAndroid) IsLoadingImage = false;
      else IsNativeTextBoxVisible = true;
    }
  }

  public RelayCommand ChoosePhoto => _choosePhoto ??= new RelayCommand(_choosePhotoCommandExecute, canChoosePhotoCommand);

  private bool canChoosePhotoCommand() => !IsLoadingImage;

  private async void _choosePhotoCommandExecute()
  {
    await PerformChoosePhotoCommand();
  }

  /// <summary>
  /// Returns immediately if an image is already loading, so two picks cannot overlap.
  /// </summary>
  private async Task PerformChoosePhotoCommand(bool tryCrop = false)
  {
    if(IsLoadingImage)
      return;
    if (_platformService.IsAndroid)
      //For some magical reason we can not have a textbox next to this animation when we are on Android, 
      //If it's there, we would get a null exception when trying to capturing the photo that didn't exist on iOS. 
      IsNativeTextBoxVisible = false;
    else
      IsLoadingImage = true;
    try
    {
      var result = await _studentImageService.ChoosePhoto(false);
      if (result.Item1)
      {
        Image = result.Item2;
        await LoadImage();
      }
    }
    finally
    {
      if (!_platformService.IsAndroid) IsLoadingImage = false;
      else IsNativeTextBoxVisible = true;
    }
  }

  public RelayCommand ChoosePhotoFromApp =>
    _choosePhotoFromApp ??= new RelayCommand(ChoosePhotoFromAppExecute);

  private void ChoosePhotoFromAppExecute()
  {
    // The shared pick routine is started without waiting for it to finish.
    PerformChoosePhotoCommand(true);
  }

  public RelayCommand AddEmailInlineCommand =>
    _addEmailInlineCommand ??= new RelayCommand(executeAddEmailInlineCommand);

  /// <summary>
  /// The new email contact takes the first preset name. It goes into both the email list and the
  /// combined list, so saving and `ToState` both see it.
  /// </summary>
  private void executeAddEmailInlineCommand()
  {
    var contactViewModel = _requestScopeFactory.CreateEmail(new Contact()
    {
      contactName = _requestScopeFactory.CreateContactPresets().Items.First()
    }, true);
    EmailContacts.Add(contactViewModel);
    Contacts.Add(contactViewModel);
  }

  public RelayCommand AddPhoneInlineCommand =>
    _addPhoneInlineCommand ??= new RelayCommand(executeAddPhoneInlineCommand);

  private void executeAddPhoneInlineCommand()
  {
    var contactViewModel = _requestScopeFactory.CreatePhone(new Contact()
    {
      contactName = _requestScopeFactory.CreateContactPresets().Items.First()
    }, true);
    PhoneContacts.Add(contactViewModel);
    Contacts.Add(contactViewModel);
  }

  public RelayCommand AddEmailCommand =>
    _addEmailCommand ??= new RelayCommand(executeAddEmailCommand);

  /// <summary>
  /// The new contact goes only into the combined list, which is what saving reads, and becomes the
  /// selected email.
  /// </summary>
  private void executeAddEmailCommand()
  {
    SelectedEmail = _requestScopeFactory.CreateEmail(new Contact()
    {
      contactName = _requestScopeFactory.CreateContactPresets().Items.First()
    }, true);
    Contacts.Add(SelectedEmail);
  }

  public RelayCommand AddPhoneCommand =>
    _addPhoneCommand ??= new RelayCommand(executeAddPhoneCommand);

  private void executeAddPhoneCommand()
  {
    SelectedPhone = _requestScopeFactory.CreatePhone(new Contact()
    {
      contactName = _requestScopeFactory.CreateContactPresets().Items.First()
    }, true);
    Contacts.Add(SelectedPhone);
  }

  public RelayCommand DeletePhotoCommand => _deletePhotoCommand ??= new RelayCommand(DeletePhotoCommandExecute, CanDeletePhotoCommand);

  /// <summary>
  /// The photo can be deleted only when one exists and no load is running.
  /// </summary>
  private bool CanDeletePhotoCommand()
  {
    return HasImage && !IsLoadingImage;
  }

  /// <summary>
  /// The image source is cleared together with the image string so the view stops showing the old
  /// picture.
  /// </summary>
  private void DeletePhotoCommandExecute()
  {
    Image = null;
    _imageSource = null;
    OnPropertyChanged(nameof(ImageSource));
  }

  public RelayCommand SetFemaleCommand => _setFemaleCommand ??= new RelayCommand(SetFemaleCommandExecute);

  private void SetFemaleCommandExecute()
  {
    IsFemale = true;
  }

  public RelayCommand SetMaleCommand => _setMaleCommand ??= new RelayCommand(SetMaleCommandExecute);

  private void SetMaleCommandExecute()
  {
    IsMale = true;
  }

  /// <summary>
  /// Converts the staged `Image` through the converter service into a platform image object for
  /// display.
  /// </summary>
  private async Task<object?> GetImageSource()
  {
    return (await _base64ByteToImageSourceService.ConvertAsync(Image, null, 140))!;
  }

  /// <summary>
  /// Takes a snapshot of the staged values. Contacts are taken from the phone and email lists,
  /// which triggers their lazy load.
  /// </summary>
  public StudentViewModelState ToState()
  {
    var state = new StudentViewModelState(_student.id, false, FirstName, LastName, _birthday, Id, Address,
      Image);
    foreach (var phoneContact in PhoneContacts)
    {
      state.PhoneContacts.Add(phoneContact.ToState());
    }

    foreach (var emailContact in EmailContacts)
    {
      state.EmailContacts.Add(emailContact.ToState());
    }

    return state;
  }

  protected virtual void SaveToDB(Student student)
  {
  }

  private bool _isModified;
  private ObservableCollection<PhoneContactViewModel> _phoneContacts;
  private ObservableCollection<EmailContactViewModel> _emailContacts;
  private ObservableCollection<ContactBaseViewModel> _contacts;

  /// <summary>
  /// Returns the first wrapper in the combined list whose `Contact` equals the given contact, or
  /// null when none matches.
  /// </summary>
  private ContactBaseViewModel GetContactVm(Contact contact)
  {
    var x = Contacts.FirstOrDefault(contact_ => contact_.Contact == contact);
    return x;
  }

  /// <summary>
  /// Writes the staged fields, then makes the current gender the new baseline for `Reset`. Stored
  /// contacts are deleted and rebuilt from `Contacts`, so edits, removals and additions all persist
  /// the same way. Contacts with empty content are skipped, and a type other than "phone" or "mail"
  /// is not stored. Example: three contacts, one with empty content, produce two add calls.
  /// </summary>
  protected async Task SaveToDBObject(Student student)
  {
    // Values come from the staged backing fields. The `student` parameter supplies only the id,
    // while the gender is read from `_student`.
    await _commandService.UpdateStudent(student.id, _firstName, _lastName, _id, _birthday.HasValue, _birthday, _address, _image, (Gender)_student.gender);
    _originalGender = (Gender)_student.gender;
    await _commandService.DeleteContacts(student.id);
    foreach (var contact in Contacts)
    {
      if (!string.IsNullOrEmpty(contact.ContactContent))
      {
        if (contact.GetContactType() == "phone")
        {
          await _commandService.AddPhone(student.id, contact.Name, contact.ContactContent);
        }

        if (contact.GetContactType() == "mail")
        {
          await _commandService.AddEmail(student.id, contact.Name, contact.ContactContent);
        }
      }
    }

    // One change message is sent for each course the data service returns for this student.
    foreach (var course in _dataService.GetCourses(_student, true))
    {
      Messenger.Send(new StudentChangedMessage(_student, course,
        StudentChange.Changed));
    }
  }

  /// <summary>
  /// This is the single save path that all save commands await.
  /// </summary>
  protected virtual Task Save()
  {
    return SaveToDBObject(_student);
  }

  /// <summary>
  /// Names, id, address and image go through their setters, so change notifications and command
  /// re-queries fire. The birthday is written to its backing field directly and raised by hand.
  /// Gender is reset on the entity itself.
  /// </summary>
  protected virtual void Reset()
  {
    FirstName = _student.firstName;
    LastName = _student.lastName;
    Id = _student.studentId;
    _birthday = _student.GetBirthday();
    OnPropertyChanged(nameof(Birthday));
    Address = _student.address;
    Image = _student.picture;
    _student.gender = (int)_originalGender;
    OnPropertyChanged(nameof(IsMale));
    OnPropertyChanged(nameof(IsFemale));
    // The image load is started without being awaited. `IsLoadingImage` keeps the photo and save
    // commands disabled until it finishes.
    LoadImage();
  }

  /// <summary>
  /// The loading flag is set for the whole conversion so commands stay disabled, and the view is
  /// notified only after the new source is stored.
  /// </summary>
  private async Task LoadImage()
  {
    IsLoadingImage = true;

    _imageSource = await GetImageSource();

    IsLoadingImage = false;

    OnPropertyChanged(nameof(ImageSource));
  }

  private void OnSelectPhone(PhoneContactViewModel phone)
  {
    SelectedPhone = phone;
  }

  private void OnSelectEmail(EmailContactViewModel email)
  {
    SelectedEmail = email;
  }

  /// <summary>
  /// Each list is searched separately and only its first match is removed. This is because the add
  /// commands put a contact in the combined list and possibly one typed list.
  /// </summary>
  private void DeleteContactMessageReceived(DeleteContactMessage msg)
  {
    for (var i = 0; i < PhoneContacts.Count; i++)
    {
      if (PhoneContacts[i].Contact == msg.Contact)
      {
        PhoneContacts.RemoveAt(i);
        break;
      }
    }

    for (var i = 0; i < EmailContacts.Count; i++)
    {
      if (EmailContacts[i].Contact == msg.Contact)
      {
        EmailContacts.RemoveAt(i);
        break;
      }
    }

    for (int i = 0; i < Contacts.Count; i++)
    {
      if (Contacts[i].Contact == msg.Contact)
      {
        Contacts.RemoveAt(i);
        break;
      }
    }
  }
}
