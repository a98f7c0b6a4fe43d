/*
 * View model for the options page. It binds each option to the settings service, and most
 * properties read and write that service directly with no local copy. A setter that changes a
 * value raises its own change notification. Some setters also send a Messenger message so that
 * other listeners can recalculate grades, re-sort students, redraw seating plans or refresh the
 * schedule. It also runs longer tasks: loading and applying holiday sets, encrypting or decrypting
 * the database, changing the login password, clearing the cache, optimizing pictures and exporting
 * stored holidays as CSV. LoadHolidays must finish before SetInitialSelectedHoliday can select
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels
{
	public class OptionsSettingsViewModel : ObservableRecipient
	{
		private readonly ITeacherStudioSettingsService _settingsService;
		private readonly IDataService _dataService;
		private readonly IDispatcherService _dispatcherService;
		private readonly ICultureService _cultureService;
		private readonly IStorageService _storageService;
		private readonly IFileSavePickerService _fileSavePickerService;
		/// <summary>
		/// The same dialog interface is injected twice: this one shows the change-password dialog,
		/// while _contentDialogService shows the progress and confirmation dialogs.
		/// </summary>
		private readonly IContentDialogService _customDialogService;
		private readonly IMessageBoxService _messageBoxService;
		private readonly IEncryptionService _encryptionService;
		private readonly ICachingService _cachingService;
		private readonly IPlatformService _platformService;
		private readonly IContentDialogService _contentDialogService;
		private readonly IRequestScopeFactory _requestScopeFactory;
		private readonly ICommandService _commandService;
		private readonly IAssetsService _assetsService;

		public OptionsSettingsViewModel(
			ITeacherStudioSettingsService settingsService,
			IDataService dataService,
			IDispatcherService dispatcherService,
			ICultureService cultureService,
			IStorageService storageService,
			IFileSavePickerService fileSavePickerService,
			IContentDialogService customDialogService,
			IMessageBoxService messageBoxService,
			IEncryptionService encryptionService,
			ICachingService cachingService,
			IPlatformService platformService,
			IContentDialogService contentDialogService,
			IRequestScopeFactory requestScopeFactory,
			ICommandService commandService,
			IAssetsService assetsService)
		{
			_settingsService = settingsService;
			_dataService = dataService;
			_dispatcherService = dispatcherService;
			_cultureService = cultureService;
			_storageService = storageService;
			_fileSavePickerService = fileSavePickerService;
			_customDialogService = customDialogService;
			_messageBoxService = messageBoxService;
			_encryptionService = encryptionService;
			_cachingService = cachingService;
			_platformService = platformService;
			_contentDialogService = contentDialogService;
			_requestScopeFactory = requestScopeFactory;
			_commandService = commandService;
			_assetsService = assetsService;
		}



		/// <summary>
		/// Backing field for SelectedHoliday. SetInitialSelectedHoliday also writes it directly,
		/// which skips the setter's side effects.
		/// </summary>
		private HolidayViewModel _selectedHoliday;

		/// <summary>
		/// Stays null until LoadHolidays has run, so Holidays is null until then.
		/// </summary>
		private List<HolidayViewModel> _holidays;
		private bool _isAddingHolidays;


		private ObservableCollection<LanguageViewModel> _languages;

		private LanguageViewModel _selectedLanguage;
		private bool _isLanguageChanged;
		private List<GenderSortingStrategy> _genderSortingStrategies;
		private List<SeatingPlanLayout> _seatingPlanLayouts;
		private bool _cacheDeletionInProgress;

		private ObservableCollection<UiScalingViewModel> _scalings;
		private ObservableCollection<UiScalingViewModel> _avatarScalings;




		public ObservableCollection<UiScalingViewModel> Scalings
		{
			get
			{
				// Built on first read. The settings service stores the scaling as an int, which
				// the selector below matches against these entries.
				return _scalings ?? (_scalings =
					new ObservableCollection<UiScalingViewModel>
					{
						new UiScalingViewModel(UiScaling.Tiny, Resources.OptionsSettingsFontSizeTiny),
						new UiScalingViewModel(UiScaling.Small, Resources.OptionsSettingsFontSizeSmall),
						new UiScalingViewModel(UiScaling.Normal, Resources.OptionsSettingsFontSizeNormal),
						new UiScalingViewModel(UiScaling.Large, Resources.OptionsSettingsFontSizeLarge),
						new UiScalingViewModel(UiScaling.Huge, Resources.OptionsSettingsFontSizeHuge),
					});
			}
			set { SetProperty(ref _scalings, value); }
		}

		public ObservableCollection<UiScalingViewModel> AvatarScalings
		{
			get
			{
				// Offers only three of the five scaling levels, so the stored avatar scaling must
				// be Small, Normal or Large.
				return _avatarScalings ?? (_avatarScalings =
					new ObservableCollection<UiScalingViewModel>
					{
						new UiScalingViewModel(UiScaling.Small, Resources.OptionsSettingsFontSizeSmall),
						new UiScalingViewModel(UiScaling.Normal, Resources.OptionsSettingsFontSizeNormal),
						new UiScalingViewModel(UiScaling.Large, Resources.OptionsSettingsFontSizeLarge),
					});
			}
			set { SetProperty(ref _avatarScalings, value); }
		}





		public UiScalingViewModel SelectedScalingViewModel
		{
			// Single throws if the stored int matches no listed level, and also if it matches more
			// than one. The stored setting must therefore always be one of the levels in Scalings.
			get { return Scalings.Single(x => (int)x.Scaling == _settingsService.UiScaling); }
			set
			{
				// A null from the binding, for example while the list is being rebuilt, is ignored
				// so that the stored setting is kept.
				if (value != null)
				{
					_settingsService.UiScaling = (int)value.Scaling;
					OnPropertyChanged();
				}
			}
		}

		public UiScalingViewModel SelectedAvatarScalingViewModel
		{
			get { return AvatarScalings.Single(x => (int)x.Scaling == _settingsService.AvatarScaling); }
			set
			{
				if (value != null)
				{
					_settingsService.AvatarScaling = (int) value.Scaling;
					OnPropertyChanged();
				}
			}
		}

		public bool OfferHolidays
		{
			get
			{
				// The region is lowercased before comparison, so "DE" and "de" are treated the
				// same. Only these three regions are offered holiday sets.
				var region = _cultureService.GetRegion().ToLower();
				return region == "at" || region == "ch" || region == "de";
			}
		}





		public bool NavigateToCurrentLesson
		{
			get { return _settingsService.NavigateToCurrentLesson; }
			set
			{
				if (_settingsService.NavigateToCurrentLesson != value)
				{
					_settingsService.NavigateToCurrentLesson = value;
					OnPropertyChanged();
				}
			}
		}






		public bool UseAndroidPopupAnimations
		{
			get { return _settingsService.UseAndroidPopupAnimations; }
			set
			{
				if (_settingsService.UseAndroidPopupAnimations != value)
				{
					_settingsService.UseAndroidPopupAnimations = value;
					OnPropertyChanged();
				}
			}
		}



		public bool IsLanguageChanged
		{
			get { return _isLanguageChanged; }
			set { SetProperty(ref _isLanguageChanged, value); }
		}

		public LanguageViewModel SelectedLanguage
		{
			get
			{
				// Resolved lazily from the stored two-letter code and then cached. It is null when
				// the stored code is neither "de" nor "en".
				return _selectedLanguage ??
					(_selectedLanguage =
						Languages.Where(language => language.TwoLetterLanguageIsoString == _settingsService.Language)
							.FirstOrDefault());
			}
			set
			{
				// The culture is switched before the setting is saved, and IsLanguageChanged is
				// set last. The view can use that flag to show a hint that a restart or reload is
				// pending.
				if (_selectedLanguage != value && value != null)
				{
					_selectedLanguage = value;
					_cultureService.SetLanguage(_selectedLanguage.TwoLetterLanguageIsoString);
					OnPropertyChanged();
					_settingsService.Language = _selectedLanguage.TwoLetterLanguageIsoString;
					IsLanguageChanged = true;
				}
			}
		}

		public ObservableCollection<LanguageViewModel> Languages
		{
			get
			{
				if (_languages == null)
				{
					_languages = new ObservableCollection<LanguageViewModel>()
					{
						new LanguageViewModel("de"),
						new LanguageViewModel("en"),
					};
				}
				return _languages;
			}
		}


		public List<GradeCalculationBehavior> GradeCalculationBehaviors
		{
			get { return EnumExtensions.AsList<GradeCalculationBehavior>(); }
		}



		public bool FavorStudentsWhenRounding
		{
			get { return _settingsService.FavorStudentsWhenRounding; }
			set
			{
				if (_settingsService.FavorStudentsWhenRounding != value)
				{
					_settingsService.FavorStudentsWhenRounding = value;
					OnPropertyChanged();
					// Changing the rounding mode changes the computed grades, so listeners are
					// told to recalculate them.
					Messenger.Send(new RecalculateGradesMessage());
				}
			}
		}



		public bool OpenLessonsOnMouseClickDirectly
		{
			get { return _settingsService.OpenLessonsOnMouseClickDirectly; }
			set
			{
				if (_settingsService.OpenLessonsOnMouseClickDirectly != value)
				{
					_settingsService.OpenLessonsOnMouseClickDirectly = value;
					OnPropertyChanged();
				}
			}
		}


		public List<GenderSortingStrategy> GenderSortingStrategies
		{
			// The enum list is built once and cached. The getter of SelectedGenderSortingStrategy
			// relies on it.
			get { return _genderSortingStrategies ?? (_genderSortingStrategies = EnumExtensions.AsList<GenderSortingStrategy>()); }
		}


		public GradeCalculationBehavior SelectedGradeCalculationBehavior
		{
			get { return (GradeCalculationBehavior) _settingsService.GradeCalculationBehavior; }
			set
			{
				if (_settingsService.GradeCalculationBehavior != (int) value)
				{
					_settingsService.GradeCalculationBehavior = (int) value;
					OnPropertyChanged();
					Messenger.Send(new RecalculateGradesMessage());
				}
			}
		}

		public GenderSortingStrategy SelectedGenderSortingStrategy
		{
			// The stored int is used as a list position, not cast directly. It maps back correctly
			// only while the list order matches the enum's numeric values.
			get { return GenderSortingStrategies[_settingsService.GenderSortingStrategy]; }
			set
			{
				if (_settingsService.GenderSortingStrategy != (int) value)
				{
					_settingsService.GenderSortingStrategy = (int)value;
					OnPropertyChanged();
					Messenger.Send(new StudentNameSortingChangedMessage());
				}
			}
		}
		


		public bool SortByFirstName
		{
			get { return _settingsService.SortByFirstName; }
			set
			{
				if (_settingsService.SortByFirstName != value)
				{
					_settingsService.SortByFirstName = value;
					OnPropertyChanged();
					// DisplaySortNameDescription reads SortByFirstName, so the bound label needs
					// its own notification.
					OnPropertyChanged("DisplaySortNameDescription");
					Messenger.Send(new StudentNameSortingChangedMessage());
				}
			}
		}

		public bool SortByIdFirst
		{
			get { return _settingsService.SortByIdFirst; }
			set
			{
				if (_settingsService.SortByIdFirst != value)
				{
					_settingsService.SortByIdFirst = value;
					OnPropertyChanged();
					OnPropertyChanged("DisplaySortNameDescription");
					Messenger.Send(new StudentNameSortingChangedMessage());
				}
			}
		}

		public string DisplaySortNameDescription
		{
			get
			{
				// Shows the label for whichever name is currently used for sorting: the first name
				// when true, the last name otherwise.
				return _settingsService.SortByFirstName
					? Resources.OptionsSettingsStudentNameSortByFirstName
					: Resources.OptionsSettingsStudentNameSortByLastName;
			}
		}

		public bool ShowStudentsPictures
		{
			get { return _settingsService.ShowStudentsPictures; }
			set
			{
				if (_settingsService.ShowStudentsPictures != value)
				{
					_settingsService.ShowStudentsPictures = value;
					OnPropertyChanged();
				}
			}
		}

		public bool ShowStudentsLastNameFirst
		{
			get { return _settingsService.ShowStudentsLastNameFirst; }
			set
			{
				if (_settingsService.ShowStudentsLastNameFirst != value)
				{
					_settingsService.ShowStudentsLastNameFirst = value;
					OnPropertyChanged();
				}
			}
		}

		

		public bool SendDebugLogOfferActive
		{
			get { return _settingsService.SendDebugLogOfferActive; }
			set
			{
				if (_settingsService.SendDebugLogOfferActive != value)
				{
					_settingsService.SendDebugLogOfferActive = value;
					OnPropertyChanged();
				}
			}
		}


		public bool IsAndroid
		{
			get { return _platformService.IsAndroid; }
		}
		


		public bool IsAddingHolidays
		{
			get { return _isAddingHolidays; }
			set { SetProperty(ref _isAddingHolidays, value); }
		}



		public bool ShowAllGrades
		{
			get { return _settingsService.ShowAllGrades; }
			set
			{
				if (_settingsService.ShowAllGrades != value)
				{
					_settingsService.ShowAllGrades = value;
					OnPropertyChanged();
					// Listeners are told to refresh their grade display. The argument passed is
					// always false here.
					Messenger.Send(new ShowAllGradesChangedMessage(false));
				}
			}
		}




		public int ScheduleWorkStartHour
		{
			get { return _settingsService.ScheduleWorkStartHour; }
			set
			{
				if (_settingsService.ScheduleWorkStartHour != value)
				{
					_settingsService.ScheduleWorkStartHour = value;
					OnPropertyChanged();
					// The display text is derived from the hour, so it is notified as well. The
					// setter does not check the hour against the end hour.
					OnPropertyChanged("ScheduleWorkStartHourDisplayText");
				}
			}
		}

		public int ScheduleWorkEndHour
		{
			get { return _settingsService.ScheduleWorkEndHour; }
			set
			{
				if (_settingsService.ScheduleWorkEndHour != value)
				{
					_settingsService.ScheduleWorkEndHour = value;
					OnPropertyChanged();
					OnPropertyChanged("ScheduleWorkEndHourDisplayText");
				}
			}
		}


		public bool SeatingPlanShowNames
		{
			get { return _settingsService.SeatingPlanShowNames; }
			set
			{
				if (_settingsService.SeatingPlanShowNames != value)
				{
					_settingsService.SeatingPlanShowNames = value;
					// This setter raises no property change of its own. The seating plan templates
					// learn of the change through the message.
					Messenger.Send(new SeatingPlanOptionsChangedMessage());
				}
			}
		}

		public List<SeatingPlanLayout> SeatingPlanLayouts
		{
			get { return _seatingPlanLayouts ?? (_seatingPlanLayouts = EnumExtensions.AsList<SeatingPlanLayout>()); }
		}

		public bool IsSeatingPlanShowNamesEnabled
		{
			// Show-names only applies to the Horizontal layout.
			get { return SelectedSeatingPlanLayout == SeatingPlanLayout.Horizontal; }
		}

		public SeatingPlanLayout SelectedSeatingPlanLayout
		{
			// Like the gender strategy, the stored int is used as a position in the cached enum
			// list.
			get { return SeatingPlanLayouts[_settingsService.SeatingPlanLayout]; }
			set
			{
				if (_settingsService.SeatingPlanLayout != (int) value)
				{
					_settingsService.SeatingPlanLayout = (int) value;
					OnPropertyChanged();
					// IsSeatingPlanShowNamesEnabled depends on the layout, so it is notified
					// whenever the layout changes.
					OnPropertyChanged("IsSeatingPlanShowNamesEnabled");
					Messenger.Send(new SeatingPlanOptionsChangedMessage());
				}
			}
		}

		public string SeatingPlanAttendanceDataTemplate
		{
			get
			{
				// Vertical takes precedence and ignores the show-names flag, which only affects
				// Horizontal. The returned strings are template keys.
				if (SelectedSeatingPlanLayout == SeatingPlanLayout.Vertical) return "EditAttendanceSeatingPlanWideTemplate";
				// Example: Horizontal with names shown gives the WithName key, and Horizontal
				// without names gives the plain key.
				if (SeatingPlanShowNames) return "EditAttendanceSeatingPlanWithNameTemplate";
				return "EditAttendanceSeatingPlanTemplate";
			}
		}

		public string SeatingPlanGradingDataTemplate
		{
			get
			{
				// Same selection as the attendance template, but it returns the grading template
				// keys.
				if (SelectedSeatingPlanLayout == SeatingPlanLayout.Vertical) return "EditGradeSeatingPlanWideTemplate";
				if (SeatingPlanShowNames) return "EditGradeSeatingPlanWithNameTemplate";
				return "EditGradeSeatingPlanTemplate";
			}
		}



		public string ScheduleWorkStartHourDisplayText
		{
			// Example: an hour of 8 gives "8 " followed by the localized o'clock text.
			get { return ScheduleWorkStartHour + " " + Resources.OClock; }
		}

		public string ScheduleWorkEndHourDisplayText
		{
			get { return ScheduleWorkEndHour + " " + Resources.OClock; }
		}


		public List<HolidayViewModel> Holidays
		{
			get { return _holidays; }
		}



		public bool IsDbEncrypted
		{
			// Each read asks the data service, so the value always reflects the actual database
			// state rather than a cached flag.
			get { return _dataService.IsEncrypted(); }
			set
			{
				if (_dataService.IsEncrypted() != value)
				{
					// The task is started without awaiting it. The bound toggle is updated when
					// the helper raises IsDbEncrypted after the work finishes.
					if (value) EncryptDatabase(); else DecryptDatabase();
				}
			}
		}

		private async Task EncryptDatabase()
		{
			// The progress dialog is closed in the finally block even if encryption throws. In
			// that case the exception propagates and the IsDbEncrypted notification is skipped.
			_contentDialogService.ShowProgressDialog(Resources.EncryptDatabase);
			try
			{
				await _dataService.EncryptDatabase();
			}
			finally
			{
				_contentDialogService.Cancel();
			}
			OnPropertyChanged("IsDbEncrypted");
		}

		private async Task DecryptDatabase()
		{
			// Mirrors EncryptDatabase: it shows the progress dialog, runs the work, always closes
			// the dialog, and then refreshes the toggle.
			_contentDialogService.ShowProgressDialog(Resources.DecryptDatabase);
			try
			{
				await _dataService.DecryptDatabase();
			}
			finally
			{
				_contentDialogService.Cancel();
			}
			OnPropertyChanged("IsDbEncrypted");
		}


		public async Task LoadHolidays()
		{
			var holidays = new List<Holiday>();

			// Each line of this file has five comma-separated fields: country code, region code,
			// title, start date and end date. Both dates are in dd.MM.yyyy format and are parsed
			// with the invariant culture.
			var holidayFileLines = await _assetsService.ReadLinesFromFileAsync("Data/holidays.csv");

			const string dateFormat = "dd.MM.yyyy";
			foreach (var x in holidayFileLines)
			{
				var components = x.Split(',');
				var holiday = new Holiday()
				{
					countryCode = components[0],
					regionCode = components[1],
					title = components[2],
					startsAt = DateTime.ParseExact(components[3], dateFormat, System.Globalization.CultureInfo.InvariantCulture),
					endsAt = DateTime.ParseExact(components[4], dateFormat, System.Globalization.CultureInfo.InvariantCulture),
					cancelsLessons = true,
				};
				holidays.Add(holiday);
			}


			var holidayFileLines2 = await _assetsService.ReadLinesFromFileAsync("Data/holidays2.csv");

			// Lines in the second file may list several region codes separated by "|", and each
			// code yields its own holiday. For example, "at,A|B,..." produces two entries.
			foreach (var x in holidayFileLines2)
			{
				var components = x.Split(',');
                foreach (var regionCode in components[1].Split('|'))
				{
					var holiday = new Holiday()
                    {
                        countryCode = components[0],
                        regionCode = regionCode,
                        title = components[2],
                        startsAt = DateTime.ParseExact(components[3], dateFormat, System.Globalization.CultureInfo.InvariantCulture),
                        cancelsLessons = true,
                    };
                    // When an end date is present, one day is added to it. Without an end date the
                    // holiday ends one day after it starts, which covers a single day.
                    if (components.Length == 5) holiday.endsAt = DateTime.ParseExact(components[4], dateFormat, System.Globalization.CultureInfo.InvariantCulture).AddDays(1);
                    else holiday.endsAt = holiday.startsAt.AddDays(1);
    				holidays.Add(holiday);
                }

			}



			var region = _cultureService.GetRegion().ToLower();
			// Any region other than Austria or Switzerland falls back to the German set. Only one
			// holiday is kept per region code, so each region appears once in the list.
			if (region != "at" && region != "ch") region = "de";
				holidays = holidays.Where(holiday => holiday.countryCode == region)
					.DistinctBy(holiday => holiday.regionCode).ToList();

			// Entries are sorted by display name and wrapped in view models by the scope factory.
			_holidays = new List<HolidayViewModel>(holidays.OrderBy(holiday => holiday.GetDisplayName()).Select(_requestScopeFactory.CreateHoliday));
			// Inserts an entry built from null at position 0. SetInitialSelectedHoliday falls back
			// to this entry when the stored region matches nothing.
			_holidays.Insert(0, _requestScopeFactory.CreateHoliday(null));
			OnPropertyChanged("Holidays");
		}

		public void SetInitialSelectedHoliday()
		{
			// Does nothing until LoadHolidays has filled the list.
			if (Holidays != null)
			{
				// Writes the field rather than the property, so the initial selection neither
				// saves settings nor triggers AddHolidays. SingleOrDefault throws if more than one
				// entry has the stored region code.
				_selectedHoliday =
					Holidays.Where(
						holiday => holiday.RegionCode == _settingsService.Holiday)
						.SingleOrDefault();
				if (_selectedHoliday == null)
					_selectedHoliday = Holidays.FirstOrDefault();
				OnPropertyChanged("SelectedHoliday");
			}
		}


		public HolidayViewModel SelectedHoliday
		{
			get { return _selectedHoliday; }
			set
			{
				// Ignores a null value and a repeat of the current selection, so rebinding the
				// same item does not reapply the holidays.
				if (_selectedHoliday != value && value != null)
				{
					_selectedHoliday = value;
					_settingsService.Holiday = _selectedHoliday.RegionCode;
					_settingsService.CheckForHolidaysPerformed = true;
					// Not awaited. The notification below is raised right away, while AddHolidays
					// keeps IsAddingHolidays true until the change completes.
					AddHolidays(_selectedHoliday);
					OnPropertyChanged();
				}
			}
		}



		public bool ProtectStartup
		{
			get { return _settingsService.ProtectStartup; }
			set
			{
				if (_settingsService.ProtectStartup != value)
				{
					if (value)
					{
						// Enabling protection with no stored LoginPassword opens the password
						// dialog without awaiting it. The setter then stores false.
						// TrySetLoginPassword later replaces that value with the dialog's outcome.
						if(string.IsNullOrEmpty(_settingsService.LoginPassword)) 
							TrySetLoginPassword();
						else
						{
							// A password already exists, so protection is turned on directly. The
							// return skips the change notification.
							_settingsService.ProtectStartup = value;
							return;
						}
					}
					_settingsService.ProtectStartup = false;
					OnPropertyChanged();
				}
			}
		}

		private async Task TrySetLoginPassword()
		{
			// Stores true only if the password dialog was confirmed and accepted; otherwise it
			// stores false. It then notifies so that the toggle reflects the result.
			_settingsService.ProtectStartup = await ChangeLoginPassword();
			OnPropertyChanged("ProtectStartup");
		}



		public string ToggleListTableOptionText
		{
			// The label names the view that is not currently shown, because that is the view the
			// toggle command switches to.
			get { return _settingsService.ShowGradesTable
				? Resources.ShowGradesList
				: Resources.ShowGradesTable; }
		}





		RelayCommand _optimizePicturesCommand;
		
		public RelayCommand OptimizePicturesCommand 
		{
			get 
			{
				return _optimizePicturesCommand
					?? (_optimizePicturesCommand = new RelayCommand(OptimizePicturesCommandExecute));
			}
		}

		private bool _isOptimizingPictures;

		private async void OptimizePicturesCommandExecute()
		{
			// The flag blocks a second run while the confirmation dialog or the optimization is
			// still pending. The finally block clears it even if a step throws.
			if(_isOptimizingPictures) return;
			_isOptimizingPictures = true;
			try
			{
				var confirmation =
					await _contentDialogService.ShowConfirmationDialog(
						Resources.OptimizePictures,
						Resources.OptimizePicturesWarning,
						Resources.OptimizePictures,
						Resources.Cancel);
				// Only the primary button starts the optimization; cancelling does nothing else.
				if (confirmation == DialogResult.Primary)
				{
					_contentDialogService.ShowProgressDialog(Resources.OptimizePicturesRunning);
					await _commandService.OptimizePictures();
				}
			}
			finally
			{
				_isOptimizingPictures = false;
			}
		}

		RelayCommand _toggleListTableCommand;
		
		public RelayCommand ToggleListTableCommand 
		{
			get 
			{
				return _toggleListTableCommand
					?? (_toggleListTableCommand = new RelayCommand(ToggleListTableCommandExecute));
			}
		}

		private void ToggleListTableCommandExecute()
		{
			ShowGradesTable(!_settingsService.ShowGradesTable);
		}

		/// <summary>
		/// Public so that other code can set the view directly. The toggle command passes the
		/// negated current setting.
		/// </summary>
		public void ShowGradesTable(bool showTable)
		{
			_settingsService.ShowGradesTable = showTable;
			OnPropertyChanged("ToggleListTableOptionText");
			Messenger.Send(new ToggleShowGradesTableMessage());
		}







		RelayCommand _deleteCacheCommand;
		
		public RelayCommand DeleteCacheCommand 
		{
			get 
			{
				return _deleteCacheCommand
					?? (_deleteCacheCommand = new RelayCommand(DeleteCacheCommandExecute));
			}
		}

		private async void DeleteCacheCommandExecute()
		{
			// The same guard as picture optimization: repeated clicks are ignored until the
			// current deletion and its message box have finished.
			if(_cacheDeletionInProgress) return;
			_cacheDeletionInProgress = true;
			try
			{
				// The size is read before clearing, so the message reports how much was freed,
				// formatted by ToFileSize.
				var size = await _cachingService.GetSize();
				await _cachingService.Clear();
				await
					_messageBoxService.ShowAsync(
						string.Format(Resources.DeletedCacheSize, size.ToFileSize()),
						Resources.DeletedCache);
			}
			finally
			{
				_cacheDeletionInProgress = false;
			}
		}


		RelayCommand _changeLoginPasswordCommand;
		
		public RelayCommand ChangeLoginPasswordCommand 
		{
			get 
			{
				return _changeLoginPasswordCommand
					?? (_changeLoginPasswordCommand = new RelayCommand(ChangeLoginPasswordCommandExecute));
			}
		}

		private async void ChangeLoginPasswordCommandExecute()
		{
			await ChangeLoginPassword();
		}

		private async Task<bool> ChangeLoginPassword()
		{
			// The hash extracted from the stored LoginPassword2 is passed to the change-password
			// model.
			var currentPasswordHash = _encryptionService.ExtractHash(_settingsService.LoginPassword2);
			var changePassword = _requestScopeFactory.CreateChangePassword(currentPasswordHash);
			var result =
				await
					_customDialogService.ShowAsync(changePassword, Resources.LoginPassword,
						"ChangePasswordTemplate", Resources.Change, changePassword.ConfirmChangesCommand,
						Resources.Cancel);
			// On confirmation, the new hash is stored in LoginPassword2 and LoginPassword is
			// emptied. This happens only when no old-password check is needed or the old password
			// verifies against LoginPassword2.
			if (result == DialogResult.Primary)
			{
				var hash = _encryptionService.GetHash(changePassword.NewPassword);
				if (!changePassword.NeedsOldPasswordCheck ||
				    _encryptionService.VerifyHash(_settingsService.LoginPassword2, changePassword.OldPassword))
				{
					_settingsService.LoginPassword = string.Empty;
					_settingsService.LoginPassword2 = hash;
				}
				else
				{
					await _messageBoxService.ShowAsync(Resources.WrongPasswordMessage, Resources.WrongPasswordTitle);
					// A wrong old password leaves both stored values unchanged and reports false.
					return false;
				}
			}
			// True only when the dialog was confirmed and the change was accepted. A cancelled
			// dialog gives false.
			return result == DialogResult.Primary;
		}




		RelayCommand _exportToExcelCommand;
		
		public RelayCommand ExportToExcelCommand 
		{
			get 
			{
				return _exportToExcelCommand
					?? (_exportToExcelCommand = new RelayCommand(ExportToExcelCommandExecute));
			}
		}

		private async void ExportToExcelCommandExecute()
		{
			var savePicker = _fileSavePickerService.CreateFileSavePicker();
			savePicker.DefaultFileExtension = ".csv";
			savePicker.SuggestedFileName = "holidays.csv";
			savePicker.FileTypeChoices.Add(new KeyValuePair<string, IList<string>>("CSV", new List<string>() { ".csv" }));
			var file = await savePicker.PickSaveFileAsync();

			// A cancelled picker returns null, and nothing is written.
			if (file != null)
			{
				var holidays = _dataService.GetHolidaysFromDb();
				var stringBuilder = new StringBuilder();
				foreach (var holiday in holidays)
				{
					// Rows use the same field order and dd.MM.yyyy date format that LoadHolidays
					// reads from its first file. No header row is written.
					var csvRow = string.Join(",",
						holiday.countryCode,
						holiday.regionCode,
						holiday.title,
						holiday.startsAt.ToString("dd.MM.yyyy"),
						holiday.endsAt.ToString("dd.MM.yyyy"));
					stringBuilder.AppendLine(csvRow);
				}
				await file.WriteTextAsync(stringBuilder.ToString());
			}

		}







		public bool PreviewFeaturesAvailable
		{
			// Always false, so any UI bound to it treats preview features as unavailable.
			get { return false; }
		}

		public bool ShowPreviewFeatures
		{
			get { return _settingsService.ShowPreviewFeatures; }
			set
			{
				if (_settingsService.ShowPreviewFeatures != value)
				{
					_settingsService.ShowPreviewFeatures = value;
					OnPropertyChanged();
					Messenger.Send(new PreviewFeaturesChangeMessage());
				}
			}
		}






		private async Task AddHolidays(HolidayViewModel holiday)
		{
			// The busy flag is true for the duration of the holiday change, and the schedule
			// refresh is sent only after the change completes.
			IsAddingHolidays = true;
			await _commandService.ChangeHolidays(holiday.RegionCode);
			IsAddingHolidays = false;
			Messenger.Send(new UpdateScheduleMessage());
		}



	}
}
