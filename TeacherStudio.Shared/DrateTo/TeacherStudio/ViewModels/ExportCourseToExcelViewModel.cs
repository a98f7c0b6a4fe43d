/*
 * Builds an Excel workbook from one course, after the user picks which sheets to include, then
 * saves it and hands it to the platform to open or share. The sheet switches, color option, file
 * format and Excel version are read from and written to the settings service, and each sheet
 * switch change refreshes whether the confirm command may run. The confirm command picks a target
 * file, then on a background task passes one workbook reference through seven export helpers in a
 * fixed order; any helper that needs a workbook creates it if none exists yet, and later helpers
 * add worksheets to it. A shared cancellation source lets the cancel command stop the export
 * between steps, and step names are posted to the dispatcher for display. Init must supply the
 * course before the confirm command runs, since every helper reads it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System.Collections.ObjectModel;
using System.Text;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Dialog view model for exporting a course; the export options are kept in the settings
    /// service rather than in fields, so this class holds only the course, the services and the
    /// state of one running export.
    /// </summary>
    public class ExportCourseToExcelViewModel : ObservableObject
    {
        /// <summary>
        /// The course being exported, set by Init; every export helper reads its title, students
        /// and agenda, so it must be set before confirming.
        /// </summary>
        CourseViewModelBase _course;

        readonly IDataService _dataService;

        readonly IStorageService _storageService;

        readonly IExcelService _excelService;

        readonly ILauncherService _launcherService;

        readonly IContentDialogService _contentDialogService;

        readonly ITeacherStudioSettingsService _settingsService;

        readonly IDispatcherService _dispatcherService;

        readonly IMessageBoxService _messageBoxService;

        readonly IFileSavePickerService _fileSavePickerService;

        readonly IPlatformService _platformService;

        readonly IEmailService _emailService;

        readonly IShareFileService _shareFileService;

        /// <summary>
        /// Used only by GetRemarks to build the per-student remark object for an appointment in the
        /// course book.
        /// </summary>
        readonly IRequestScopeFactory _requestScopeFactory;

        /// <summary>
        /// Lazily filled from the ExcelVersion enum on the first read of ExcelVersions;
        /// SelectedExcelVersion ignores writes while it is still null.
        /// </summary>
        List<ExcelVersion> _excelVersions;

        /// <summary>
        /// True from the start of an export until its finally block; blocks a second export and
        /// switches the cancel command from closing the dialog to cancelling the export.
        /// </summary>
        bool _isProgressRunning;

        /// <summary>
        /// Text of the current export step shown to the user; also prefixes the error message when
        /// a step fails.
        /// </summary>
        string _exportStep;

        /// <summary>
        /// Created anew for each export just before the background task starts;
        /// CheckForCancellation reads it and the finally block uses its state to decide whether to
        /// close the dialog.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource;

        public bool IsProgressRunning
        {
            get => _isProgressRunning;
            set
            {
                // The return value of SetProperty is discarded so both commands are re-evaluated
                // even when the value did not change.
                _ = SetProperty(ref _isProgressRunning, value);
                // Confirm must become disabled while running, since CanConfirmExportToExcelCommand
                // checks this flag first.
                ConfirmExportToExcelCommand.NotifyCanExecuteChanged();
                CancelCommand.NotifyCanExecuteChanged();
                // On leaving the running state the step text is cleared through the dispatcher,
                // because this setter can run after background work and the clear must happen on
                // the UI side.
                if (!_isProgressRunning)
                {
                    _dispatcherService.BeginInvoke(() => {
                        ExportStep = string.Empty;
                    });
                }
            }
        }

        /// <summary>
        /// Each sheet switch writes straight into the settings service and refreshes the confirm
        /// command, because enabling depends on at least one of these seven switches being on.
        /// </summary>
        public bool IncludeAttendance
        {
            get => _settingsService.ExcelCourseExportIncludeAttendance;
            set
            {
                _settingsService.ExcelCourseExportIncludeAttendance = value;
                ConfirmExportToExcelCommand.NotifyCanExecuteChanged();
                OnPropertyChanged();
            }
        }

        public bool IncludeCourseBook
        {
            get => _settingsService.ExcelCourseExportIncludeCourseBook;
            set
            {
                _settingsService.ExcelCourseExportIncludeCourseBook = value;
                ConfirmExportToExcelCommand.NotifyCanExecuteChanged();
                OnPropertyChanged();
            }
        }
        public bool IncludeContactList
        {
            get => _settingsService.ExcelCourseExportIncludeContactList;
            set
            {
                _settingsService.ExcelCourseExportIncludeContactList = value;
                ConfirmExportToExcelCommand.NotifyCanExecuteChanged();
                OnPropertyChanged();
            }
        }

        public bool IncludeSeparateStudents
        {
            get => _settingsService.ExcelCourseExportIncludeSeparateStudents;
            set
            {
                _settingsService.ExcelCourseExportIncludeSeparateStudents = value;
                ConfirmExportToExcelCommand.NotifyCanExecuteChanged();
                OnPropertyChanged();
            }
        }

        public bool IncludeLessonPlan
        {
            get => _settingsService.ExcelCourseExportIncludeLessonPlan;
            set
            {
                _settingsService.ExcelCourseExportIncludeLessonPlan = value;
                ConfirmExportToExcelCommand.NotifyCanExecuteChanged();
                OnPropertyChanged();
            }
        }

        public bool IncludeGradesOverview
        {
            get => _settingsService.ExcelCourseExportIncludeGradesOverview;
            set
            {
                _settingsService.ExcelCourseExportIncludeGradesOverview = value;
                ConfirmExportToExcelCommand.NotifyCanExecuteChanged();
                OnPropertyChanged();
            }
        }

        public bool IncludeGradesAndCategoriesOverview
        {
            get => _settingsService.ExcelCourseExportIncludeGradesAndCategoriesOverview;
            set
            {
                _settingsService.ExcelCourseExportIncludeGradesAndCategoriesOverview = value;
                ConfirmExportToExcelCommand.NotifyCanExecuteChanged();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only adds a value in parentheses to the grades-and-categories sheet, so it does not
        /// touch the confirm command's enabled state.
        /// </summary>
        public bool IncludeRealGrades
        {
            get => _settingsService.ExcelCourseExportIncludeRealGrades;
            set
            {
                _settingsService.ExcelCourseExportIncludeRealGrades = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Colors only the grades-and-categories sheet; InitWorkbook reads it when the workbook is
        /// first created to fill the palette.
        /// </summary>
        public bool UseColor
        {
            get => _settingsService.ExcelExportGradesAndCategoriesUseColor;
            set
            {
                _settingsService.ExcelExportGradesAndCategoriesUseColor = value;
                OnPropertyChanged();
            }
        }


        public string ExportStep
        {
            get => _exportStep;
            set => SetProperty(ref _exportStep, value);
        }

        public ExcelVersion SelectedExcelVersion
        {
            // The settings service stores the version as an int, so it is cast to and from the
            // enum here.
            get => (ExcelVersion)_settingsService.ExcelVersion;
            set
            {
                // Writes are dropped until ExcelVersions has been read once; for example a binding
                // that sets the version before the list is requested leaves the stored setting
                // unchanged.
                if (_excelVersions != null)
                {
                    _settingsService.ExcelVersion = (int)value;
                    OnPropertyChanged();
                }
            }
        }

        public List<ExcelVersion> ExcelVersions
        {
            get
            {
                // Built once from the enum values and then reused, so the list reference stays the
                // same for the binding.
                return _excelVersions ?? (_excelVersions = EnumExtensions.AsList<ExcelVersion>());
            }
        }

        /// <summary>
        /// Read and written through the settings service only; the export path in this class does
        /// not read this flag.
        /// </summary>
        public bool UseCsvExport
        {
            get => _settingsService.UseCsvExport;
            set
            {
                _settingsService.UseCsvExport = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// All services arrive by injection and are only stored; the course comes later through
        /// Init.
        /// </summary>
        public ExportCourseToExcelViewModel(
            IDataService dataService,
            IStorageService storageService,
            IExcelService excelService,
            ILauncherService launcherService,
            IContentDialogService contentDialogService,
            ITeacherStudioSettingsService settingsService,
            IDispatcherService dispatcherService,
            IMessageBoxService messageBoxService,
            IFileSavePickerService fileSavePickerService,
            IPlatformService platformService,
            IEmailService emailService,
            IShareFileService shareFileService,
            IRequestScopeFactory requestScopeFactory)
        {
            _dataService = dataService;
            _storageService = storageService;
            _excelService = excelService;
            _launcherService = launcherService;
            _contentDialogService = contentDialogService;
            _settingsService = settingsService;
            _dispatcherService = dispatcherService;
            _messageBoxService = messageBoxService;
            _fileSavePickerService = fileSavePickerService;
            _platformService = platformService;
            _emailService = emailService;
            _shareFileService = shareFileService;
            _requestScopeFactory = requestScopeFactory;
        }

        RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            // Created on first access and cached, so every reader gets the same command instance.
            get => _cancelCommand ?? (_cancelCommand = new RelayCommand(CancelCommandExecute));
        }

        void CancelCommandExecute()
        {
            // During an export this only signals the token; the export stops at its next
            // CheckForCancellation call and the dialog stays open. When idle it closes the dialog
            // instead.
            if (IsProgressRunning)
            {
                _cancellationTokenSource?.Cancel();
            }
            else
            {
                _contentDialogService.Cancel();
            }
        }

        RelayCommand _confirmExportToExcelCommand;
        public RelayCommand ConfirmExportToExcelCommand
        {
            // Created once with its can-execute check; the property setters call
            // NotifyCanExecuteChanged on this instance to refresh the button.
            get => _confirmExportToExcelCommand ?? (_confirmExportToExcelCommand = new RelayCommand(ConfirmExportToExcelCommandExecute, CanConfirmExportToExcelCommand));
        }

        /// <summary>
        /// True only when no export is running and at least one of the seven sheet switches is on;
        /// IncludeRealGrades and UseColor only change how a sheet looks, so they are not part of
        /// the check.
        /// </summary>
        bool CanConfirmExportToExcelCommand()
        {
            return
                !_isProgressRunning &&
                (IncludeAttendance ||
                IncludeContactList ||
                IncludeLessonPlan ||
                IncludeSeparateStudents ||
                IncludeGradesOverview ||
                IncludeCourseBook ||
                IncludeGradesAndCategoriesOverview);
        }

        /// <summary>
        /// Called from the background export task, so the update is posted to the dispatcher
        /// instead of setting ExportStep directly; the shown text can therefore lag the actual
        /// step.
        /// </summary>
        void UpdateExportStatus(string step)
        {
            _dispatcherService.BeginInvoke(() => {
                ExportStep = step;
            });
        }

        /// <summary>
        /// Turns a cancel request into an OperationCanceledException, which the confirm command
        /// catches and ends quietly. Requires _cancellationTokenSource to be set, which the confirm
        /// command does before starting the background task.
        /// </summary>
        void CheckForCancellation()
        {
            if (_cancellationTokenSource.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Runs as async void from the command, so all failures are handled in its own catch and
        /// finally blocks rather than reaching the caller.
        /// </summary>
        async void ConfirmExportToExcelCommandExecute()
        {
            // A second click while running is ignored; the can-execute check usually prevents it,
            // but this guard covers a call that slips through.
            if (IsProgressRunning)
            {
                return;
            }
            IsProgressRunning = true;
            try
            {
                // Declared outside the inner try so the catch block can close whatever workbook
                // the helpers created before the failure; the background lambda assigns to this
                // same variable.
                IExcelWorkbook workbook = null;
                try
                {
                    UpdateExportStatus(Resources.ExcelExportStepCreateFile);
                    IStorageFileWrapper storageFile = null;

                    // Platforms flagged IsXF get a file created in code with a name built from the
                    // course title, while others let the user pick the file through a save picker.
                    if (_platformService.IsXF)
                    {
                        // The extension follows the chosen version: Excel2003 gives .xls and every
                        // other version gives .xlsx, so a course titled "Math" becomes
                        // "Math.xlsx".
                        var extension = SelectedExcelVersion == ExcelVersion.Excel2003 ? ".xls" : ".xlsx";
                        var filename = _course.DisplayTitle.CleanFileName() + extension;
                        if (_platformService.IsiOs)
                        {
                            // On iOS the file goes into the temporary folder and replaces any
                            // earlier export of the same name; it is handed to the share sheet
                            // after saving.
                            var tempFolder = await _storageService.GetTemporaryFolder();
                            var tempFile = await tempFolder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
                            storageFile = tempFile;
                        }
                        else
                        {
                            // Other such platforms write into the downloads folder, and only when
                            // the storage service implements IDownloadFolder; otherwise
                            // storageFile stays null and the export ends below without a message.
                            if (_storageService is IDownloadFolder downloadables)
                            {
                                var file = await downloadables.CreateFileInDownloads(_platformService.IsiOs ? "Excel" : string.Empty, filename, CreationCollisionOption.OpenIfExists);
                                storageFile = file;
                            }
                        }
                    }
                    else
                    {
                        // The picker suggests the cleaned course title and offers a single file
                        // type matching the selected Excel version.
                        IFileSavePicker savePicker = _fileSavePickerService.CreateFileSavePicker();
                        var suffix = string.Empty;
                        savePicker.DefaultFileExtension = ".xls";
                        if (SelectedExcelVersion == ExcelVersion.Excel2003)
                        {
                            savePicker.FileTypeChoices.Add("Excel", new List<string> { ".xls" });
                        }
                        else
                        {
                            savePicker.FileTypeChoices.Add("Excel", new List<string> { ".xlsx" });
                        }
                        savePicker.SuggestedFileName = _course.Course.title.CleanFileName() + suffix;
                        storageFile = await savePicker.PickSaveFileAsync();
                    }
                    // A cancelled picker or missing download folder ends the export here; the
                    // finally block still runs afterwards.
                    if (storageFile == null || storageFile.StorageFile == null)
                    {
                        IsProgressRunning = false;
                        return;
                    }

                    // A fresh source per export so a cancel from an earlier run does not stop this
                    // one.
                    _cancellationTokenSource = new CancellationTokenSource();
                    // The whole export runs on a thread-pool task so the UI stays responsive;
                    // passing the token only prevents the task from starting if cancellation is
                    // already requested, and the helpers check it themselves between steps.
                    await Task.Run(async () =>
                    {
                        // Export Course Book
                        UpdateExportStatus(Resources.ExcelExportStepCourseBook);
                        // Sheets are added in this order, so the worksheet order in the file
                        // follows these calls and the first enabled helper gives the workbook its
                        // initial sheet.
                        workbook = await ExportCourseBook(workbook);

                        UpdateExportStatus(Resources.ExcelExportStepAttendance);
                        workbook = await ExportAttendance(workbook);
                        CheckForCancellation();


                        UpdateExportStatus(Resources.ExcelExportStepLessonPlan);
                        // ExportLessonPlan is synchronous and reads AgendaAppointments, so the
                        // agenda is loaded here first when the lesson plan is wanted and not
                        // loaded yet.
                        if (IncludeLessonPlan && _course.AgendaAppointments == null)
                        {
                            await _course.LoadAgendaAppointments();
                        }
                        workbook = ExportLessonPlan(workbook);
                        CheckForCancellation();

                        UpdateExportStatus(Resources.ExcelExportStepContactList);
                        workbook = ExportContactList(workbook);
                        CheckForCancellation();

                        UpdateExportStatus(Resources.ExcelExportStepStudents);
                        workbook = await ExportSeparateStudents(workbook);

                        UpdateExportStatus(Resources.ExcelExportIncludeGradesOverview);
                        workbook = ExportGradesOverview(workbook);

                        UpdateExportStatus(Resources.ExcelExportIncludeGradesAndCategoriesOverview);
                        workbook = await ExportGradesAndCategoriesOverview(workbook);

                        UpdateExportStatus(Resources.ExcelExportStepSaveFile);
                        // The workbook is still null when no helper created one, for example when
                        // only the separate-students sheet is on and the course has no students;
                        // the user then gets a no-data message instead of a file.
                        if (workbook != null)
                        {
                            // The workbook is closed right after saving, so nothing may use it
                            // after this point.
                            await workbook.Save(storageFile);
                            workbook.Close();
                            // Mobile platforms share the file and other platforms open it; both
                            // run through the dispatcher because they show UI and this code is on
                            // a background thread.
                            if (_platformService.IsiOs || _platformService.IsAndroid)
                            {
                                _dispatcherService.BeginInvoke(new Action(async () => {
                                    // The share sheet is opened half a second after the save has
                                    // finished.
                                    await Task.Delay(500);
                                    await _shareFileService.ShareFile(storageFile, _course.DisplayTitle, _course.DisplayTitle + "-Excel-Export");
                                }));
                            }
                            else
                            {
                                _dispatcherService.BeginInvoke(new Action(async () => {
                                    await _launcherService.LaunchFileAsync(storageFile);
                                }));
                            }                            
                        }
                        else
                        {
                            _dispatcherService.BeginInvoke(new Action(async () => {
                                await _messageBoxService.ShowAsync(Resources.ExcelExportNoData, Resources.ExcelExportFailed);
                            }));
                        }

                    }, _cancellationTokenSource.Token);
                }
                catch (Exception e)
                {
                    // Any workbook built before the failure is closed here whether the cause was
                    // cancellation or an error.
                    if (workbook != null)
                    {
                        workbook.Close();
                    }
                    // Cancellation is not reported to the user; the finally block then leaves the
                    // dialog open because the token is marked cancelled.
                    if (e is OperationCanceledException)
                    {
                        return;
                    }

                    // The message names the failed step, for example a step text "Saving file..."
                    // with an error "Access denied" gives "Saving file: Access denied".
                    await _messageBoxService.ShowAsync(ExportStep.Replace("...", "") + ": " + e.Message, Resources.ExcelExportFailed);
                }
            }
            finally
            {
                // Runs on every path, including the early return when no file was chosen,
                // re-enabling the confirm command.
                IsProgressRunning = false;
                // Closes the dialog after a finished or failed export, but not after a user
                // cancel, so the user can adjust options and try again.
                if (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
                {
                    _contentDialogService.Cancel();
                }
            }
        }

        /// <summary>
        /// Prepares the palette for the grades-and-categories sheet; each helper calls it once
        /// right after creating the workbook, so it runs once per export.
        /// </summary>
        void InitWorkbook(IExcelWorkbook workbook)
        {
            if (IncludeGradesAndCategoriesOverview)
            {
                // Fills palette indices 10 to 14 from the course color, passing 0, 0.15, 0.30,
                // 0.45 and 0.60 as the brightness change for i from 0 to 4; for example index 12
                // gets the color adjusted by 0.30.
                if (UseColor)
                {
                    var courseColor = _course.Course.courseColor;
                    for (int i = 0; i < 5; i++)
                    {
                        // The course color is split into alpha and RGB, and alpha is kept
                        // unchanged for every palette entry.
                        var (a, r, g, b) = courseColor.ToRgb();
                        float percent = i * 0.15f;
                        var (r_var, g_var, b_var) = CourseColorExtensions.ChangeColorBrightness(r, g, b, percent);
                        workbook.SetPaletteColor(i + 10, a, r_var, g_var, b_var);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one row per non-cancelled agenda appointment with date, period length, topic,
        /// description and a remarks cell, under a bold header row; returns the workbook unchanged
        /// when the switch is off.
        /// </summary>
        async Task<IExcelWorkbook> ExportCourseBook(IExcelWorkbook workbook)
        {
            if (IncludeCourseBook)
            {
                if (workbook == null)
                {
                    // A workbook created here takes the course book sheet name as its first sheet.
                    workbook = _excelService.CreateWorkbook(Resources.ExcelExportIncludeCourseBook, SelectedExcelVersion);
                    InitWorkbook(workbook);
                }

                IExcelWorksheet CourseBookWorksheet = workbook.GetOrCreateWorksheet(Resources.ExcelExportIncludeCourseBook);
                CheckForCancellation();
                int row = 1;
                CourseBookWorksheet.SetText(row, 1, Resources.CourseBookDate);
                CourseBookWorksheet.SetText(row, 2, Resources.CourseBookSinglePeriod, true);
                CourseBookWorksheet.SetVerticalAlignment(row, 2);
                CourseBookWorksheet.SetText(row, 3, Resources.CourseBookDoublePeriod, true);
                CourseBookWorksheet.SetVerticalAlignment(row, 3);
                CourseBookWorksheet.SetText(row, 4, Resources.CourseBookTopic);
                CourseBookWorksheet.SetText(row, 5, Resources.CourseBookDescription);
                CourseBookWorksheet.SetText(row, 6, Resources.CourseBookMissingStundents + "\n" + Resources.CourseBookRemarks);
                CourseBookWorksheet.SetText(row, 7, Resources.CourseBookSignature, true);
                CourseBookWorksheet.SetVerticalAlignment(row, 7);
                CourseBookWorksheet.SetBold(row, 1, true);
                CourseBookWorksheet.SetBold(row, 2, true);
                CourseBookWorksheet.SetBold(row, 3, true);
                CourseBookWorksheet.SetBold(row, 4, true);
                CourseBookWorksheet.SetBold(row, 5, true);
                CourseBookWorksheet.SetBold(row, 6, true);
                CourseBookWorksheet.SetBold(row, 7, true);
                // The agenda is loaded here when it is still null.
                if (_course.AgendaAppointments == null)
                {
                    await _course.LoadAgendaAppointments();
                }
                for (int i = 0; i < _course.AgendaAppointments.Count; i++)
                {
                    AppointmentViewModel appointment = _course.AgendaAppointments[i];

                    // An appointment counts as cancelled either by its flag or by a non-empty
                    // cancellation text, and both are left out of the course book.
                    if (appointment.IsCanceled || !string.IsNullOrEmpty(appointment.Appointment.cancellation))
                    {
                        continue;
                    }
                    // The row only advances for kept appointments, so skipped ones leave no empty
                    // rows.
                    ++row;
                    CourseBookWorksheet.SetDate(row, 1, appointment.FirstDay);
                    // Double periods write their minutes in column 3 and single periods in column
                    // 2, so each row fills exactly one of the two period columns.
                    if (appointment.IsDouble)
                    {
                        CourseBookWorksheet.SetNumber(row, 3, appointment.DurationInMinutes);
                        CourseBookWorksheet.CenterHorizontal(row, 3);
                    }
                    else
                    {
                        CourseBookWorksheet.SetNumber(row, 2, appointment.DurationInMinutes);
                        CourseBookWorksheet.CenterHorizontal(row, 2);
                    }
                    CourseBookWorksheet.SetText(row, 4, appointment.DescriptionShort?.Trim());
                    CourseBookWorksheet.SetText(row, 5, appointment.DescriptionLong?.Trim());

                    // Pairs every student of the course with their attendance for this appointment
                    // and drops students who have no attendance record.
                    var attendances = _dataService.GetStudents(_course.Course).Select(student => (student, _dataService.GetAttendance(_course.Course, student, appointment.Appointment, true))).Where(attendance_ => attendance_.Item2 != null).ToList();

                    // The remark cell has two parts: a) lists missing and excused students, b)
                    // lists students' remarks. For example, Anna missing, Ben excused and Ben's
                    // remark "late" gives "a) Anna, Ben (e)" then a new line and "b) Ben: late".
                    StringBuilder remarkText = new StringBuilder();
                    // first controls the separator between names (a space before the first, a
                    // comma after that); firstStudent records whether the a) part was written,
                    // which decides whether b) starts on a new line.
                    bool first = false;
                    bool firstStudent = false;
                    foreach (var attendance in attendances.Where(attendance_ => attendance_.Item2.attendancestatusFK.GetAttendanceStatus() == AttendanceStatusEnum.Missing ||
                            attendance_.Item2.attendancestatusFK.GetAttendanceStatus() == AttendanceStatusEnum.Excused))
                    {
                        if (!firstStudent)
                        {
                            remarkText.Append("a)");
                        }
                        firstStudent = true;
                        if (first)
                        {
                            remarkText.Append(", ");
                        }
                        else
                        {
                            remarkText.Append(" ");
                        }
                        remarkText.Append(attendance.Item1.GetDisplayName(_settingsService));
                        if (attendance.Item2.attendancestatusFK.GetAttendanceStatus() == AttendanceStatusEnum.Excused)
                        {
                            // Excused students are marked with "(e)" after their name so they can
                            // be told apart from unexcused absences.
                            remarkText.Append(" (e)");
                        }
                        first = true;
                    }

                    // Remarks are looked up for every student with an attendance record, not only
                    // absent ones; the b) label is written once before the first non-empty remark.
                    bool firstRemark = false;
                    foreach (var attendance in attendances)
                    {
                        var remarks = GetRemarks(attendance.Item1, appointment.Appointment, attendance.Item2);
                        if (!string.IsNullOrEmpty(remarks))
                        {
                            if (!firstRemark)
                            {
                                // A new line is only needed when the a) part exists, otherwise b)
                                // starts the cell.
                                if (firstStudent)
                                {
                                    remarkText.AppendLine();
                                    remarkText.Append("b) ");
                                }
                                else
                                {
                                    remarkText.Append("b) ");
                                }
                            }
                            firstRemark = true;
                            remarkText.Append(attendance.Item1.FullName() + ": " + remarks);
                        }
                    }
                    CourseBookWorksheet.SetText(row, 6, remarkText.ToString());
                }
                // Column widths are fitted after all rows are written so they match the longest
                // content.
                CourseBookWorksheet.AutoFitColumns();
            }

            return workbook;
        }

        /// <summary>
        /// Builds the remark object for one student and appointment through the request scope
        /// factory and returns its remark text; a course that is not a CourseViewModel is passed as
        /// null by the as cast.
        /// </summary>
        string GetRemarks(Student student, Appointment appointment, Attendance attendance)
        {
            return _requestScopeFactory.CreateStudentInCourseRemark(_course as CourseViewModel, student, appointment, attendance).Remarks;
        }

        /// <summary>
        /// Writes a grid of students by grading criteria, columns sorted by date, plus a final
        /// score column and a title row under the grid; returns the workbook unchanged when the
        /// switch is off.
        /// </summary>
        IExcelWorkbook ExportGradesOverview(IExcelWorkbook workbook)
        {
            if (IncludeGradesOverview)
            {
                if (workbook == null)
                {
                    workbook = _excelService.CreateWorkbook(Resources.GradesOverview, SelectedExcelVersion);
                    InitWorkbook(workbook);
                }
                IExcelWorksheet gradesOverviewWorksheet = workbook.GetOrCreateWorksheet(Resources.GradesOverview);
                CheckForCancellation();
                // Students occupy rows from 4 in course order, and the students list keeps the
                // same order so a student's row is their list index plus 4.
                int row = 0;
                gradesOverviewWorksheet.SetText(1, 1, _course.Title + " " + Resources.GradesOverview);
                gradesOverviewWorksheet.SetBold(1, 1, true);
                var students = new List<Student>();
                for (int i = 0; i < _course.Students.Count; i++)
                {
                    CheckForCancellation();
                    StudentInCourseViewModel student = _course.Students[i];
                    row = i + 4;
                    gradesOverviewWorksheet.SetText(row, 1, student.FirstName);
                    gradesOverviewWorksheet.SetText(row, 2, student.LastName);
                    students.Add(student.Student);
                }
                var gradingCriterias = _dataService.GetGradingCriterias(_course.Course);
                // One column per grading criterion id that has at least one record; the date
                // stored is that of the first record met, and the column numbers set here are
                // replaced by the date order below.
                var columns = new Dictionary<int, DateTimeColumnAggregate>();
                
                for (int i = 0; i < gradingCriterias.Count; i++)
                {
                    var gradingCriteria = gradingCriterias[i];
                    var gradingRecords = _dataService.GetGradingRecords(gradingCriteria);

                    foreach (var gradingRecord in gradingRecords)
                    {
                        CheckForCancellation();
                        DateTime date = gradingRecord.date;
                        DateTimeColumnAggregate column;
                        if (!columns.TryGetValue(gradingCriteria.id, out column))
                        {
                            // Column numbers count up in discovery order, for example the first
                            // criterion with records gets 1 and the second gets 2.
                            column = new DateTimeColumnAggregate { Column = columns.Count + 1, Date = date };
                            columns.Add(gradingCriteria.id, column);
                        }

                        var student = _dataService.GetStudent(gradingRecord.studentFk);
                        // Records whose student can no longer be loaded are skipped, leaving that
                        // cell empty.
                        if (student != null)
                        {
                            var gradingSystem = gradingCriteria.gradingsystemFK.GetGradingSystem();
                            var gradingKey = _dataService.GetGradingKey(gradingCriteria);
                            // The grade text comes from the criterion's own grading system and
                            // key, and the criterion title is kept for the title row under the
                            // grid.
                            StudentGradeAggregate studentGrade = new StudentGradeAggregate { Student = student, Grade = gradingSystem.GetDisplayValue(gradingCriteria, gradingKey, gradingRecord), GradeTitle = gradingCriteria.title };
                            column.Grades.Add(studentGrade);
                        }
                    }

                    // Row 2 (dates) and the row under the students (titles) get vertical alignment
                    // for each column collected so far.
                    for (int j = 0; j < columns.Count; j++)
                    {
                        gradesOverviewWorksheet.SetVerticalAlignment(2, j + 3);
                        gradesOverviewWorksheet.SetVerticalAlignment(students.Count + 5, j + 3);
                    }
                }
                gradesOverviewWorksheet.SetVerticalAlignment(2, columns.Count + 3);
                // Columns are placed by date, earliest first; sheet column is the sorted position
                // plus 3, so with two criteria they take columns 3 and 4 and the final score takes
                // column 5.
                var sortedColumns = columns.OrderBy(column_ => column_.Value.Date).ToList();
                foreach (var column in sortedColumns)
                {
                    var gradesOverviewColumn = sortedColumns.IndexOf(column) + 3;
                    gradesOverviewWorksheet.SetDate(2, gradesOverviewColumn, column.Value.Date);

                    foreach (var studentGrade in column.Value.Grades)
                    {
                        // The row is found by student id, so grades land on the student's row
                        // whatever order the records came in.
                        row = students.FindIndex(student_ => student_.id == studentGrade.Student.id) + 4;
                        gradesOverviewWorksheet.SetText(row, gradesOverviewColumn, studentGrade.Grade);
                        // Every grade of a column rewrites the same title cell below the grid with
                        // the criterion title.
                        gradesOverviewWorksheet.SetText(students.Count + 5, gradesOverviewColumn, studentGrade.GradeTitle);
                    }
                }
                gradesOverviewWorksheet.SetText(2, columns.Count + 3, Resources.FinalScore);

                // The final score uses the course's final score criterion and its grading system
                // together with the current calculation and rounding settings.
                var finalScoreCriteria = _dataService.GetFinalScoreCriteria(_course.Course);
                var finalScoreGradingSystem = finalScoreCriteria.gradingsystemFK.GetGradingSystem();
                for (int i = 0; i < students.Count; i++)
                {
                    Student student = students[i];
                    row = students.FindIndex(student_ => student_.id == student.id) + 4;
                    var courseMembership = _dataService.GetCourseMembership(_course.Course, student);
                    RoundingBehavior roundingBehavior = _settingsService.GetRoundingBehavior();
                    var effectiveGrade = finalScoreGradingSystem.GetEffectiveGrade(courseMembership, finalScoreCriteria, _dataService, (GradeCalculationBehavior)_settingsService.GradeCalculationBehavior, roundingBehavior);
                    // double.MinValue is the no-grade result here, shown as "-" instead of a
                    // number.
                    if (effectiveGrade == double.MinValue)
                    {
                        gradesOverviewWorksheet.SetText(row, columns.Count + 3, "-");
                        continue;
                    }
                    // The effective grade is rounded with the same rounding behavior before
                    // formatting for display.
                    var gradeString = finalScoreGradingSystem.GetDisplayValue(finalScoreGradingSystem.GetRoundedGrade(effectiveGrade, roundingBehavior));
                    gradesOverviewWorksheet.SetText(row, columns.Count + 3, gradeString);
                }
                gradesOverviewWorksheet.Merge(0);
                gradesOverviewWorksheet.AutoFitRow(0);
                gradesOverviewWorksheet.IncreaseRowHeight(0, 20);
                gradesOverviewWorksheet.AutoFitColumns();
            }

            return workbook;
        }

        /// <summary>
        /// Writes one column per grading criterion that is a category or has grades, in the order
        /// GetGradingCriterias returns, with the criterion title under the student rows and
        /// optional shading by level; returns the workbook unchanged when the switch is off.
        /// </summary>
        async Task<IExcelWorkbook> ExportGradesAndCategoriesOverview(IExcelWorkbook workbook)
        {
            if (IncludeGradesAndCategoriesOverview)
            {
                if (workbook == null)
                {
                    workbook = _excelService.CreateWorkbook(Resources.ExcelExportIncludeGradesAndCategoriesOverview, SelectedExcelVersion);
                    InitWorkbook(workbook);
                }
                IExcelWorksheet GradesAndCategoryOverviewWorksheet = workbook.GetOrCreateWorksheet(Resources.GradesAndCategoriesOverview);
                CheckForCancellation();
                int row = 0;
                GradesAndCategoryOverviewWorksheet.SetText(1, 1, _course.Title + " " + Resources.GradesAndCategoriesOverview);
                GradesAndCategoryOverviewWorksheet.SetBold(1, 1, true);
                var students = new List<Student>();
                // Students occupy rows from 4; after this loop row holds the last student's row,
                // so row + 1 is the title row below the grid. With three students they fill rows 4
                // to 6 and titles go to row 7.
                for (int i = 0; i < _course.Students.Count; i++)
                {
                    CheckForCancellation();
                    StudentInCourseViewModel student = _course.Students[i];
                    row = i + 4;
                    GradesAndCategoryOverviewWorksheet.SetText(row, 1, student.FirstName);
                    GradesAndCategoryOverviewWorksheet.SetText(row, 2, student.LastName);
                    students.Add(student.Student);
                }
                IList<GradingCriteria> gradingCriterias = _dataService.GetGradingCriterias(_course.Course);
                int column = 3;
                foreach (var gradingCriteria in gradingCriterias)
                {
                    // Picks the palette index prepared by InitWorkbook for this depth: level 0
                    // maps to 10 and level 2 to 12, with the level capped at 5.
                    var level = 10 + Math.Min(gradingCriteria.Level, 5);
                    bool hasGrades = _dataService.GetGradingRecords(gradingCriteria).Count > 0;
                    // Criteria that are neither categories nor graded get no column, and column
                    // only advances for criteria written.
                    if (gradingCriteria.isCategory || hasGrades)
                    {
                        // Two spaces per level above 1 indent the title, so a level 3 criterion
                        // gets four leading spaces.
                        string indentation = string.Empty;
                        for (int i = 1; i < gradingCriteria.Level; i++)
                        {
                            indentation += "  ";
                        }
                        GradesAndCategoryOverviewWorksheet.SetText(row + 1, column, indentation + gradingCriteria.title);
                        if (UseColor)
                        {
                            GradesAndCategoryOverviewWorksheet.SetBackground(workbook, row + 1, column, level);
                        }

                        // Row 2 holds the first record's date and row + 1 the title; row is back
                        // at the last student's row after each student loop, so the title row
                        // stays the same for every column.
                        GradesAndCategoryOverviewWorksheet.SetVerticalAlignment(2, column);
                        GradesAndCategoryOverviewWorksheet.SetVerticalAlignment(row + 1, column);

                        // School grade is always on the criteria for school report ...
                        var gradingSystem = _dataService.GetFinalScoreCriteria(_course.Course).gradingsystemFK.GetGradingSystem();

                        for (int i = 0; i < students.Count; i++)
                        {
                            Student student = students[i];
                            row = students.FindIndex(student_ => student_.id == student.id) + 4;
                            var courseMembership = _dataService.GetCourseMembership(_course.Course, student);
                            RoundingBehavior roundingBehavior = _settingsService.GetRoundingBehavior();
                            var gradingKey = _dataService.GetGradingKey(gradingCriteria);
                            double effectiveGrade = gradingSystem.GetEffectiveGrade(courseMembership, gradingCriteria, _dataService, (GradeCalculationBehavior)_settingsService.GradeCalculationBehavior, roundingBehavior, gradingKey);
                            // double.MinValue marks a student without a grade for this criterion;
                            // the cell shows "-" and is still shaded when color is on.
                            if (effectiveGrade == double.MinValue)
                            {
                                GradesAndCategoryOverviewWorksheet.SetText(row, column, "-");
                                if (UseColor)
                                {
                                    GradesAndCategoryOverviewWorksheet.SetBackground(workbook, row, column, level);
                                }
                                continue;
                            }
                            var gradeString = gradingSystem.GetDisplayValue(gradingSystem.GetRoundedGrade(effectiveGrade, roundingBehavior));
                            // With real grades on, the unrounded cumulative grade is added in
                            // parentheses; categories use the calculation behavior's format and
                            // single criteria two decimals, for example "2 (2.35)". Infinity or
                            // MinValue leaves the parentheses empty.
                            if (_settingsService.ExcelCourseExportIncludeRealGrades)
                            {
                                GradeCalculationBehavior gradeCalculationBehavior = (GradeCalculationBehavior)_settingsService.GradeCalculationBehavior;
                                var gradingKey_ = _dataService.GetGradingKey(gradingCriteria);
                                double cumulativeGrade = gradingSystem.GetCumulativeGrade(courseMembership, gradingCriteria, true, _dataService, gradeCalculationBehavior, roundingBehavior, gradingKey_);
                                string cumulativeString = (cumulativeGrade != double.NegativeInfinity && cumulativeGrade != double.MinValue) ? string.Format(gradingCriteria.isCategory ? gradeCalculationBehavior.GetGradeFormat() : "{0:0.00}", gradingSystem.GetGradeOnScale(cumulativeGrade)) : string.Empty;
                                gradeString = gradeString + " (" + cumulativeString + ")";
                            }
                            GradesAndCategoryOverviewWorksheet.SetText(row, column, gradeString);
                            if (UseColor)
                            {
                                GradesAndCategoryOverviewWorksheet.SetBackground(workbook, row, column, level);
                            }
                        }


                        // After the effective grades, every record of this criterion is written
                        // again into the student's cell, so a student with a record shows the raw
                        // grade display value from the criterion's own grading system instead of
                        // the computed one.
                        bool first = true;
                        foreach (var gradingRecord in _dataService.GetGradingRecords(gradingCriteria))
                        {
                            CheckForCancellation();
                            // Only the first record's date is written to row 2 for this column.
                            if (first)
                            {
                                DateTime date = gradingRecord.date;
                                GradesAndCategoryOverviewWorksheet.SetDate(2, column, date);
                                first = false;
                            }
                            var student = _dataService.GetStudent(gradingRecord.studentFk);
                            if (student != null)
                            {
                                var gradingSystem_ = gradingCriteria.gradingsystemFK.GetGradingSystem();
                                GradingKey gradingKey_ = _dataService.GetGradingKey(gradingCriteria);
                                StudentGradeAggregate studentGrade = new StudentGradeAggregate { Student = student, Grade = gradingSystem_.GetDisplayValue(gradingCriteria, gradingKey_, gradingRecord), GradeTitle = gradingCriteria.title };
                                // Single requires exactly one student in the course list with this
                                // id; the row is that student's index plus 4.
                                var studentGradeAggregate = students.Single(student_ => student_.id == student.id);
                                var i = students.IndexOf(studentGradeAggregate);
                                GradesAndCategoryOverviewWorksheet.SetText(i + 4, column, studentGrade.Grade);
                                if (UseColor)
                                {
                                    GradesAndCategoryOverviewWorksheet.SetBackground(workbook, i + 4, column, level);
                                }
                            }
                        }
                        column += 1;
                    }
                }
                // Layout is finished after all columns exist, then columns are fitted to their
                // content.
                GradesAndCategoryOverviewWorksheet.Merge(0);
                GradesAndCategoryOverviewWorksheet.IncreaseRowHeight(1, 20);
                GradesAndCategoryOverviewWorksheet.AutoFitColumns();
            }
            return workbook;
        }

        /// <summary>
        /// Adds one worksheet per student with attendance counts, one row per attendance remark
        /// entry, a legend, graded categories and general remarks; returns the workbook unchanged
        /// when the switch is off or the course has no students.
        /// </summary>
        async Task<IExcelWorkbook> ExportSeparateStudents(IExcelWorkbook workbook)
        {
            if (IncludeSeparateStudents)
            {
                var row = 0;
                ObservableCollection<StudentInCourseViewModel> studentList = _course.Students;
                // Remark statuses shown in attendance get their own columns; the others are folded
                // into the remarks text instead.
                var remarkStatuus = _dataService.GetRemarkStatuus().Where(remarkStatus_ => remarkStatus_.showInAttendance).ToList();
                var hiddenRemarkStatuus = _dataService.GetRemarkStatuus().Where(remarkStatus_ => !remarkStatus_.showInAttendance).ToList();

                foreach (var student in studentList)
                {
                    CheckForCancellation();
                    // Attendances are loaded per student before reading the counts and remark list
                    // below.
                    await student.LoadAttendances();
                    CheckForCancellation();
                    // The student's display name, with special characters removed and trimmed, is
                    // both the worksheet name and the title in cell 1,1; a workbook created here
                    // takes the first student's name as its first sheet.
                    var worksheetTitle = student.DisplayName.RemoveSpecialCharacters().Trim();
                    if (workbook == null)
                    {
                        workbook = _excelService.CreateWorkbook(worksheetTitle, SelectedExcelVersion);
                        InitWorkbook(workbook);
                    }
                    IExcelWorksheet studentWorksheet = workbook.GetOrCreateWorksheet(worksheetTitle);
                    studentWorksheet.SetText(1, 1, worksheetTitle);
                    studentWorksheet.SetBold(1, 1, true);
                    // Row 2 holds the acronyms and row 3 the totals: columns 2 to 7 cover missing,
                    // excused, late, late excused, no homework and no material.
                    studentWorksheet.SetText(2, 2, Resources.ReportAttendanceAcronymMissing);
                    studentWorksheet.SetNumber(3, 2, student.MissingNoExcuseCount);
                    studentWorksheet.SetText(2, 3, Resources.ReportAttendanceAcronymExcused);
                    studentWorksheet.SetNumber(3, 3, student.MissingWithExcuseCount);
                    studentWorksheet.SetText(2, 4, Resources.ReportAttendanceAcronymLate);
                    studentWorksheet.SetNumber(3, 4, student.LateCount);
                    studentWorksheet.SetText(2, 5, Resources.ReportAttendanceAcronymLateExcused);
                    studentWorksheet.SetNumber(3, 5, student.LateExcusedCount);
                    studentWorksheet.SetText(2, 6, Resources.ReportAttendanceAcronymNoHomework);
                    studentWorksheet.SetNumber(3, 6, student.NoHomeworkCount);
                    studentWorksheet.SetText(2, 7, Resources.ReportAttendanceAcronymNoMaterial);
                    studentWorksheet.SetNumber(3, 7, student.NoMaterialCount);


                    var courseMembership = _dataService.GetCourseMembership(_course.Course, student.Student);
                    // Visible remark statuses continue from column 8 with a title in row 2 and
                    // this student's total in row 3; the remarks column follows directly after
                    // them.
                    int column = 8;
                    foreach (var remarkStatus in remarkStatuus)
                    {
                        studentWorksheet.SetText(2, column, remarkStatus.title);
                        var count = _dataService.GetAttendanceRemarksSum(student.Student, courseMembership, remarkStatus);
                        studentWorksheet.SetNumber(3, column, count);
                        studentWorksheet.CenterHorizontal(3, column);
                        column++;

                    }
                    studentWorksheet.SetText(2, column, Resources.Remarks);

                    row = 4;
                    // Each remark entry gets a row from 4 on, with an "x" in every status column
                    // that applies to that attendance.
                    for (int i = 0; i < student.Remarks.Remarks.Count; i++)
                    {
                        // The step text is refreshed inside the loop, so students without remark
                        // entries do not update it.
                        UpdateExportStatus(string.Format(Resources.ExcelExportStepSeparateStudents, student.DisplayName));
                        StudentInCourseRemarkViewModel remark = student.Remarks.Remarks[i];
                        row = i + 4;
                        studentWorksheet.SetDate(row, 1, remark.Appointment.FirstDay);
                        if (remark.Attendance.IsMissingWithoutExcuse)
                        {
                            studentWorksheet.SetText(row, 2, "x");
                        }
                        if (remark.Attendance.IsExcused)
                        {
                            studentWorksheet.SetText(row, 3, "x");
                        }
                        if (remark.Attendance.IsLate)
                        {
                            studentWorksheet.SetText(row, 4, "x");
                        }
                        if (remark.Attendance.IsLateExcused)
                        {
                            studentWorksheet.SetText(row, 5, "x");
                        }
                        if (remark.Attendance.IsHomeworkMissing)
                        {
                            studentWorksheet.SetText(row, 6, "x");
                        }
                        if (remark.Attendance.IsMaterialMissing)
                        {
                            studentWorksheet.SetText(row, 7, "x");
                        }
                        var remarkString = remark.Attendance.Remarks;
                        // column is reset to 8 so the per-row marks line up with the status
                        // headers written above.
                        column = 8;
                        foreach (var remarkStatus in remarkStatuus)
                        {
                            var remarksForRemarkStatus = _dataService.GetAttendanceRemarks(remark.Attendance.Attendance).Where(attendanceRemark => attendanceRemark.remarkStatusFK == remarkStatus.id).ToList();
                            if (remarksForRemarkStatus != null && remarksForRemarkStatus.Count > 0)
                            {
                                studentWorksheet.SetText(row, column, "x");
                                studentWorksheet.CenterHorizontal(row, column);
                            }
                            column++;
                        }
                        // Hidden statuses are appended to the remark text with " | ", for example
                        // remark "sick" and hidden status "Called parents" give "sick | Called
                        // parents".
                        foreach (var remarkStatus in hiddenRemarkStatuus)
                        {
                            var remarksForRemarkStatus = _dataService.GetAttendanceRemarks(remark.Attendance.Attendance).Where(attendanceRemark => attendanceRemark.remarkStatusFK == remarkStatus.id).ToList();
                            if (remarksForRemarkStatus != null && remarksForRemarkStatus.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(remarkString))
                                {
                                    remarkString = remarkString + " | " + remarkStatus.title;
                                }
                                else
                                {
                                    remarkString = remarkStatus.title;
                                }
                            }
                        }
                        // The remark text lands in the column right after the last visible status,
                        // matching the Remarks header in row 2.
                        studentWorksheet.SetText(row, column, remarkString);
                    }
                    // The legend sits two rows below the last remark row; with no remark entries
                    // row stays 4, so the legend goes to row 6.
                    row = row + 2;
                    // A fixed block up to column G and row 100 is centered, covering the count
                    // columns and early remark rows.
                    studentWorksheet.CenterHorizontal("A2:G100");
                    studentWorksheet.IncreaseColumnWidth(0, 20);
                    studentWorksheet.SetText(row, 1, Resources.ReportAttendanceLegend);
                    studentWorksheet.LeftHorizontal(row, 1);

                    // Category rows start one row below categoryRow, so the first category goes
                    // three rows under the legend.
                    var categoryRow = row + 2;
                    var index = 0;
                    for (int i = 0; i < student.EditGradingTree.AllGradingCategoriesFlat.Count; i++)
                    {
                        var category = student.EditGradingTree.AllGradingCategoriesFlat[i];
                        var hasGrade = category.Grade.DisplayGrade != "-";
                        // Only categories with a grade or a remark are listed, and index counts
                        // only those so no blank rows appear.
                        if (hasGrade || !string.IsNullOrEmpty(category.Grade.Remarks))
                        {
                            index += 1;
                            row = categoryRow + index;
                            studentWorksheet.SetText(row, 1, category.DisplayTitle);
                            studentWorksheet.LeftHorizontal(row, 1);
                            studentWorksheet.SetIndentLevel(row, 1, category.IndentationLevel);
                            studentWorksheet.SetText(row, 2, category.Grade.DisplayGrade);
                            if (hasGrade)
                            {
                                // The real grade text is converted to a number using the current
                                // culture, so the cell holds a numeric value rather than text.
                                studentWorksheet.SetNumber(row, 3, Convert.ToDouble(category.Grade.DisplayRealGrade));
                            }
                            else
                            {
                                studentWorksheet.SetText(row, 3, "-");
                            }
                            studentWorksheet.SetText(row, 4, category.Grade.Remarks);
                            studentWorksheet.LeftHorizontal(row, 4);
                        }
                    }

                    var courseMember = _dataService.GetCourseMembership(_course.Course, student.Student);
                    // When neither the student's general remark nor the course membership remark
                    // has text, the rest is skipped and the loop moves to the next student.
                    if (string.IsNullOrEmpty(student.Student.remark) &&
                        string.IsNullOrEmpty(courseMember?.remark))
                    {
                        continue;
                    }

                    // General and course remarks go two and three rows below the last category
                    // row, or below the legend when no category was listed.
                    studentWorksheet.SetText(row + 2, 1, Resources.StudentGeneralRemarks);
                    studentWorksheet.LeftHorizontal(row + 2, 1);
                    studentWorksheet.SetText(row + 2, 2, student.Student.remark);
                    studentWorksheet.LeftHorizontal(row + 2, 2);
                    studentWorksheet.SetText(row + 3, 1, Resources.StudentCourseRemarks);
                    studentWorksheet.LeftHorizontal(row + 3, 1);
                    if (!string.IsNullOrEmpty(courseMember.remark))
                    {
                        studentWorksheet.SetText(row + 3, 2, courseMember.remark);
                        studentWorksheet.LeftHorizontal(row + 3, 2);
                    }
                }
            }

            return workbook;
        }

        /// <summary>
        /// Lists agenda appointments that have a topic, description or cancellation, one per row
        /// from row 3; requires AgendaAppointments to be loaded, which the confirm command ensures
        /// before calling. Returns the workbook unchanged when the switch is off.
        /// </summary>
        IExcelWorkbook ExportLessonPlan(IExcelWorkbook workbook)
        {
            if (IncludeLessonPlan)
            {
                if (workbook == null)
                {
                    workbook = _excelService.CreateWorkbook(Resources.LessonPlaning, SelectedExcelVersion);
                    InitWorkbook(workbook);
                }

                IExcelWorksheet lessonPlanWorksheet = workbook.GetOrCreateWorksheet(Resources.LessonPlaning);
                lessonPlanWorksheet.SetText(1, 1, _course.Title + " " + Resources.LessonPlaning);
                lessonPlanWorksheet.SetBold(1, 1, true);
                int row = 2;
                for (int j = 0; j < _course.AgendaAppointments.Count; j++)
                {
                    AppointmentViewModel appointment = _course.AgendaAppointments[j];

                    // Appointments with no topic, no description and no cancellation text are
                    // skipped, so the plan only shows lessons with content or cancellations.
                    if (string.IsNullOrEmpty(appointment.DescriptionShort) &&
                        string.IsNullOrEmpty(appointment.DescriptionLong) &&
                        string.IsNullOrEmpty(appointment.Appointment.cancellation))
                    {
                        continue;
                    }
                    ++row;
                    lessonPlanWorksheet.SetDate(row, 1, appointment.FirstDay);
                    lessonPlanWorksheet.SetText(row, 2, appointment.DescriptionShort?.Trim());
                    lessonPlanWorksheet.SetText(row, 3, appointment.DescriptionLong?.Trim());
                    // Cancelled appointments keep their row with the date struck through and the
                    // reason in column 4 in red.
                    if (!string.IsNullOrEmpty(appointment.Appointment.cancellation))
                    {
                        lessonPlanWorksheet.SetStrikethrough(row, 1, true);
                        lessonPlanWorksheet.SetText(row, 4, Resources.AppointmentCanceled + ": " + appointment.Appointment.cancellation.Trim());
                        lessonPlanWorksheet.SetColorRed(row, 4);
                    }
                }

                // Column widths and top alignment are only set when the agenda has entries.
                if (_course.AgendaAppointments.Count > 0)
                {
                    lessonPlanWorksheet.SetColumnWidth(0, 20);
                    lessonPlanWorksheet.SetVerticalAlignmentTop(0);
                    lessonPlanWorksheet.SetColumnWidth(1, 50);
                    lessonPlanWorksheet.SetVerticalAlignmentTop(1);
                    lessonPlanWorksheet.SetColumnWidth(2, 100);
                }
            }
            return workbook;
        }

        /// <summary>
        /// Writes one row per student from row 3 with name, phone and email contacts, address and
        /// birthday; returns the workbook unchanged when the switch is off.
        /// </summary>
        IExcelWorkbook ExportContactList(IExcelWorkbook workbook)
        {
            if (IncludeContactList)
            {
                var row = 0;
                
                
                    if (workbook == null)
                    {
                        workbook = _excelService.CreateWorkbook(Resources.ContactInfo, SelectedExcelVersion);
                        InitWorkbook(workbook);
                    }
                    IExcelWorksheet contactsWorksheet = workbook.GetOrCreateWorksheet(Resources.ContactInfo);

                    contactsWorksheet.SetText(1, 1, _course.Title + " " + Resources.ContactInfo);
                    contactsWorksheet.SetBold(1, 1, true);

                    for (int i = 0; i < _course.Students.Count; i++)
                    {
                        row = i + 3;
                        StudentInCourseViewModel student = _course.Students[i];
                        contactsWorksheet.SetText(row, 1, student.FirstName);
                        contactsWorksheet.SetText(row, 2, student.LastName);
                        // Multiple contacts share one cell as "name: content" pairs separated by
                        // spaces, for example "Mother: a Father: b".
                        contactsWorksheet.SetText(row, 3, string.Join(" ", student.PhoneContacts.Select(contact => contact.Name + ": " + contact.ContactContent).ToList()));
                        contactsWorksheet.SetText(row, 4, string.Join(" ", student.EmailContacts.Select(contact => contact.Name + ": " + contact.ContactContent).ToList()));
                        contactsWorksheet.SetText(row, 5, student.Address);
                        contactsWorksheet.SetText(row, 6, student.DisplayBirthday);
                    }
                    contactsWorksheet.AutoFitColumns();
                
            }

            return workbook;
        }

        /// <summary>
        /// Writes a grid of students (rows from 3) by appointments (columns from 3, dates in row 1)
        /// with each student's attendance acronyms; returns the workbook unchanged when the switch
        /// is off.
        /// </summary>
        async Task<IExcelWorkbook> ExportAttendance(IExcelWorkbook workbook)
        {
            if (IncludeAttendance)
            {


                if (workbook == null)
                {
                    workbook = _excelService.CreateWorkbook(Resources.Attendance, SelectedExcelVersion);
                    InitWorkbook(workbook);
                }
                IExcelWorksheet attendanceWorksheet = workbook.GetOrCreateWorksheet(Resources.Attendance);

                // The agenda is loaded here when it is still null.
                if (_course.AgendaAppointments == null)
                {
                    await _course.LoadAgendaAppointments();
                }

                CheckForCancellation();
                var row = 0;


                // The title shares row 1 with the appointment dates, which start at column 3.
                attendanceWorksheet.SetText(1, 1, _course.Title + " " + Resources.Attendance);
                attendanceWorksheet.SetBold(1, 1, true);
                for (int index1 = 0; index1 < _course.Students.Count; index1++)
                {
                    CheckForCancellation();
                    StudentInCourseViewModel student = _course.Students[index1];
                    // Each student's attendances are loaded before their row is filled.
                    await student.LoadAttendances();
                    row = index1 + 3;
                    attendanceWorksheet.SetText(row, 1, student.FirstName);
                    attendanceWorksheet.SetText(row, 2, student.LastName);
                    for (int index2 = 0; index2 < _course.AgendaAppointments.Count; ++index2)
                    {
                        AppointmentViewModel appointment = _course.AgendaAppointments[index2];
                        // Appointment index 0 maps to column 3, so column = index + 3 for both the
                        // date header and the student's cell.
                        var index3 = index2 + 3;
                        attendanceWorksheet.SetVerticalAlignment(1, index3);
                        attendanceWorksheet.SetDate(1, index3, appointment.FirstDay);
                        Attendance attendance = null;
                        // Each attendance lookup runs on its own thread-pool task and is awaited
                        // before the cell is written.
                        await Task.Run(() =>
                        {
                            attendance = _dataService.GetAttendance(_course.Course, student.Student, appointment.Appointment, false);
                        });
                        // A missing attendance leaves the cell empty; otherwise the status acronym
                        // is followed by the no-homework and no-material acronyms when they apply.
                        if (attendance != null)
                        {
                            var text = attendance.attendancestatusFK.GetAttendanceStatus().GetReportAcronym();
                            if (attendance.homeworkMissing)
                                text += " " + Resources.ReportAttendanceAcronymNoHomework;
                            if (attendance.materialsMissing)
                                text += " " + Resources.ReportAttendanceAcronymNoMaterial;
                            attendanceWorksheet.SetText(row, index3, text);
                        }
                        attendanceWorksheet.CenterHorizontal(row, index3);
                    }
                }


                // The date header row is fitted and then made taller so the dates fit.
                attendanceWorksheet.AutoFitRow(0);
                attendanceWorksheet.IncreaseRowHeight(0, 20);

                // The legend goes one row below the last student: with 10 students rows 3 to 12
                // are used and the legend is at row 14.
                row = _course.Students.Count + 4;
                attendanceWorksheet.SetText(row, 1, Resources.ReportAttendanceLegend);
                attendanceWorksheet.Merge(row - 1);
                attendanceWorksheet.AutoFitColumns();
            }

            return workbook;
        }

        
        /// <summary>
        /// Must be called before the confirm command runs, since every export helper reads the
        /// course set here.
        /// </summary>
        public void Init(CourseViewModelBase course)
        {
            _course = course;
        }
    }
}
