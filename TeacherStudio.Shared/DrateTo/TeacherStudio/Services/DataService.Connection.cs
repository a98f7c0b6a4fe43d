using System.Collections.Immutable;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Licensing;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.Models.Factories;
using DrateTo.TeacherStudio.ServiceInterfaces;
using SQLite;
using V1 = DrateTo.TeacherStudio.ServiceInterfaces.V1;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Connections, caches, writes, the event dispatch and the reads of the data service.
/// </summary>
public partial class DataService : IDataService
{
    // Metadata row that marks the student and contact texts as encrypted under the settings id.
    private const string EncryptedMetadataName = "encrypted";

    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IAssetsService _assetsService;
    private readonly IMessageBoxService _messageBoxService;
    private readonly IStorageService _storageService;
    private readonly ILoggingService _loggingService;
    private readonly IPlatformService _platformService;
    private readonly IApplicationInfoService _applicationInfoService;
    private readonly IEventCreatorService _eventCreatorService;
    private readonly IModelFactory _modelFactory;
    private readonly ITeacherStudioLicenseService _plusLicenseService;
    private readonly ILicenseService _licenseService;
    private readonly ISyncState _syncState;
    private readonly IEncryptionService _encryptionService;

    private SQLiteConnection _connection;
    private SQLiteAsyncConnection _asyncConnection;

    /// <summary>
    /// Queue of events that ApplyEvents applies in order.
    /// </summary>
    private readonly List<Event> _events = [];
    // Off while an import runs; events that come in meanwhile wait for the next one.
    private bool _applyEvents = true;
    // Tables written since their cache was last read.
    private readonly HashSet<Type> _transactionUpdateTypes = [];
    // Each encrypted text is decrypted once: the key is derived anew for every text.
    private readonly Dictionary<string, string> _decryptedTexts = [];

    // Tables kept in memory; InvalidateAll loads them all, Invalidate the written ones.
    private ImmutableList<Course> _coursesWithTerms;
    private ImmutableList<CourseAncestry> _courseAncestries;
    private ImmutableList<Checklist> _checklists;
    private ImmutableList<Appointment> _appointments;
    private ImmutableList<Attendance> _attendances;
    private ImmutableList<GradingRecord> _gradingRecords;
    private ImmutableList<RemarkStatus> _remarkStatuus;
    private ImmutableList<AttendanceRemark> _attendanceRemarks;
    private ImmutableList<Metadata> _metadata;

    public event EventHandler Initialized;

    public DataService(ITeacherStudioSettingsService settingsService, IAssetsService assetsService,
        IMessageBoxService messageBoxService, IStorageService storageService, ILoggingService loggingService,
        IPlatformService platformService, IApplicationInfoService applicationInfoService,
        IEventCreatorService eventCreatorService, IModelFactory modelFactory,
        ITeacherStudioLicenseService plusLicenseService, ILicenseService licenseService, ISyncState syncState,
        IEncryptionService encryptionService)
    {
        _settingsService = settingsService;
        _assetsService = assetsService;
        _messageBoxService = messageBoxService;
        _storageService = storageService;
        _loggingService = loggingService;
        _platformService = platformService;
        _applicationInfoService = applicationInfoService;
        _eventCreatorService = eventCreatorService;
        _modelFactory = modelFactory;
        _plusLicenseService = plusLicenseService;
        _licenseService = licenseService;
        _syncState = syncState;
        _encryptionService = encryptionService;
    }

    public string DBName => "TeacherStudio.db";

    private string OldDBName => "TeacherApp.db";

    private string DBPath => Path.Combine(_storageService.GetBasePath(), DBName);

    public async Task OpenConnection()
    {
        _connection = CreateConnection();
        _asyncConnection = await CreateAsyncConnection();
    }

    public async Task CloseConnection()
    {
        _connection?.Close();
        if (_asyncConnection != null)
        {
            await _asyncConnection.CloseAsync();
        }
    }

    /// <summary>
    /// Runs the scripts with the database's version, so only the #check blocks of later versions
    /// run. Without force, a database of version 18 is left as it is.
    /// </summary>
    public async Task UpdateDB(Func<string, bool, Task>? backupDb, bool force, int? version)
    {
        // A null version compares false against 18, so without force an unknown version is still
        // updated.
        if (!force && version >= 18)
        {
            return;
        }
        if (backupDb != null)
        {
            // The backup is taken before any script runs, named for example "dbupdate_from_15", or
            // "forcedbupdate" when forced.
            await backupDb(force ? "forcedbupdate" : "dbupdate_from_" + version, false);
        }
        await ExecuteLinesAsync(_asyncConnection, await GenerateExecutionLinesFromFile(false), version);
        // Set only after the scripts have all run; a failing script leaves the old version in the
        // settings.
        _settingsService.DataModelVersion = 18;
    }

    /// <summary>
    /// Reads the version off the loaded rows: appointments without a first day are older than 16,
    /// grading records without a student older than 18.
    /// </summary>
    public int? DetermineDataModelVersion()
    {
        // The older check comes first, so a database with both gaps counts as 15. While the caches
        // are not loaded, both checks are skipped and the answer is 18.
        if (_appointments?.Any(appointment => appointment.firstDay == default) == true)
        {
            return 15;
        }
        if (_gradingRecords?.Any(gradingRecord => gradingRecord.studentFk == 0) == true)
        {
            return 17;
        }
        return 18;
    }

    private int? GetSchemaVersion()
    {
        // The last "version" row wins; a missing or non-numeric value gives null.
        return int.TryParse(_metadata?.LastOrDefault(metadata => metadata.name == "version")?.value, out var version) ? version : null;
    }

    /// <summary>
    /// Deletes the database file and starts an empty one without demo data.
    /// </summary>
    public async Task DeleteDatabase()
    {
        // The connections are closed first, so the file is not in use when it is deleted.
        await CloseConnection();
        using (var localFolder = await _storageService.GetLocalFolder())
        {
            await (await localFolder.GetFileAsync(DBName)).DeleteAsync();
        }
        _settingsService.DatabaseHasBeenDeleted = true;
        await CreateDb();
    }

    public bool IsEncrypted() => _metadata?.Any(metadata => metadata.name == EncryptedMetadataName) == true;

    public Task EncryptDatabase() => SetEncrypted(true);

    public Task DecryptDatabase() => SetEncrypted(false);

    /// <summary>
    /// Rewrites the texts of every student and contact and marks the database accordingly.
    /// </summary>
    private Task SetEncrypted(bool encrypted)
    {
        // Nothing happens when the database is already in the requested state, so texts are never
        // encrypted twice or decrypted while plain.
        if (IsEncrypted() != encrypted)
        {
            _connection.RunInTransaction(() =>
            {
                // The cast to Model lets students and contacts go through one loop.
                foreach (var model in _connection.Table<Student>().Cast<Model>().Concat(_connection.Table<Contact>()))
                {
                    Crypt(_settingsService.Id, model, encrypted);
                    _connection.Update(model);
                }
                if (encrypted)
                {
                    // The mark is written in the same transaction as the texts, so a failure
                    // leaves both as they were.
                    _connection.Insert(new Metadata { name = EncryptedMetadataName, value = "1" });
                }
                else
                {
                    _connection.Execute("DELETE FROM Metadata WHERE name = ?", EncryptedMetadataName);
                }
            });
            // IsEncrypted reads the cached metadata, so it is read again here to report the new
            // state.
            InvalidateMetadata();
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// The key the student and contact texts are encrypted under; null when they are not.
    /// </summary>
    private string? GetEncryptionState() => IsEncrypted() ? _settingsService.Id : null;

    private void DecryptStudent(string? key, Student student) => Crypt(key, student, false);

    private void DecryptContact(string? key, Contact contact) => Crypt(key, contact, false);

    private void Crypt(string? key, Model model, bool encrypt)
    {
        // A null key means the texts are stored plain, so the model is left untouched.
        if (key == null)
        {
            return;
        }
        // Null and empty texts stay as they are. Decrypted texts are remembered by their cipher
        // text, so the key is derived only once per distinct text.
        string Convert(string text) => string.IsNullOrEmpty(text) ? text
            : encrypt ? _encryptionService.Encrypt(key, text)
            : _decryptedTexts.TryGetValue(text, out var plain) ? plain : _decryptedTexts[text] = _encryptionService.Decrypt(key, text);
        if (model is Student student)
        {
            student.firstName = Convert(student.firstName);
            student.lastName = Convert(student.lastName);
            student.studentId = Convert(student.studentId);
            student.birthday = Convert(student.birthday);
            student.address = Convert(student.address);
            student.remark = Convert(student.remark);
        }
        else if (model is Contact contact)
        {
            contact.contactName = Convert(contact.contactName);
            contact.contactContent = Convert(contact.contactContent);
        }
    }

    /// <summary>
    /// The models are decrypted in place; the same list is returned.
    /// </summary>
    private List<T> Decrypted<T>(List<T> models) where T : Model
    {
        var key = GetEncryptionState();
        models.ForEach(model => Crypt(key, model, false));
        return models;
    }

    private void InvalidateAll(SQLiteConnection connection) => Load(connection, null);

    private void Invalidate(IList<Type> types) => Load(_connection, types);

    private void InvalidateMetadata() => Invalidate([typeof(Metadata)]);

    private void Load(SQLiteConnection connection, IList<Type>? types)
    {
        // A null list of types reloads every cache.
        bool Reload(Type type) => types == null || types.Contains(type);
        if (Reload(typeof(Course))) _coursesWithTerms = connection.Table<Course>().ToImmutableList();
        if (Reload(typeof(CourseAncestry))) _courseAncestries = connection.Table<CourseAncestry>().ToImmutableList();
        if (Reload(typeof(Checklist))) _checklists = connection.Table<Checklist>().ToImmutableList();
        if (Reload(typeof(Appointment))) _appointments = connection.Table<Appointment>().ToImmutableList();
        if (Reload(typeof(Attendance))) _attendances = connection.Table<Attendance>().ToImmutableList();
        if (Reload(typeof(GradingRecord))) _gradingRecords = connection.Table<GradingRecord>().ToImmutableList();
        if (Reload(typeof(RemarkStatus))) _remarkStatuus = connection.Table<RemarkStatus>().ToImmutableList();
        if (Reload(typeof(AttendanceRemark))) _attendanceRemarks = connection.Table<AttendanceRemark>().ToImmutableList();
        if (Reload(typeof(Metadata))) _metadata = connection.Table<Metadata>().ToImmutableList();
    }

    public void InsertObject(Model model) => Write(model, () => _connection.Insert(model));

    public void UpdateObject(Model model) => Write(model, () => _connection.Update(model));

    /// <summary>
    /// Rows that refer to the deleted one go with it, so every cache is read again.
    /// </summary>
    public void DeleteObject(Model model)
    {
        // Every cache is reloaded after each delete, so a loop of deletes reads all tables once
        // per row.
        _connection.Delete(model);
        InvalidateAll(_connection);
    }

    /// <summary>
    /// Writes within a running transaction; the caches are read again when it is done.
    /// </summary>
    private void UpdateObject(SQLiteConnection connection, Model model)
    {
        connection.Update(model);
        // Only the type is noted here; the cache is reloaded later through
        // InvalidateNecessaryTables.
        _transactionUpdateTypes.Add(model.GetType());
    }

    /// <summary>
    /// Student and contact texts are stored encrypted while the database is; the object itself
    /// keeps the plain texts.
    /// </summary>
    private void Write(Model model, Action write)
    {
        var key = GetEncryptionState();
        // The texts are encrypted only for the write. The finally block puts the plain texts back
        // even when the write throws, and with a null key both calls do nothing.
        Crypt(key, model, true);
        try
        {
            write();
        }
        finally
        {
            Crypt(key, model, false);
        }
        // Reached only when the write succeeded. A failed write leaves the caches as they were.
        _transactionUpdateTypes.Add(model.GetType());
        InvalidateNecessaryTables();
    }

    /// <summary>
    /// Writes a row as it comes, keeping its id; a row without one gets a new id.
    /// </summary>
    private void Import(object model)
    {
        // Rows without an id get a new one. Rows with an id overwrite any row with the same id
        // instead of failing on it.
        if (model is Model { IsNew: true })
        {
            _connection.Insert(model);
        }
        else
        {
            _connection.InsertOrReplace(model);
        }
        // The caches are not reloaded per row; the type is noted for a reload after the import.
        _transactionUpdateTypes.Add(model.GetType());
    }

    /// <summary>
    /// The rows of an import go in as one transaction, with foreign keys checked only by the data.
    /// </summary>
    private void StartImport()
    {
        _applyEvents = false;
        _connection.Execute("PRAGMA foreign_keys = OFF");
        _connection.BeginTransaction();
    }

    private void FinishImport()
    {
        _connection.Commit();
        _connection.Execute("PRAGMA foreign_keys = ON");
        _applyEvents = true;
    }

    /// <summary>
    /// Applies the queued events in order, each in a transaction of its own, and returns what the
    /// handler of the last one returned.
    /// </summary>
    private Task<object> ApplyEvents()
    {
        object result = null;
        while (_events.Count > 0)
        {
            // The event leaves the queue before it is applied. If its transaction fails, that
            // event is rolled back and dropped, and the rest stay queued.
            var @event = _events[0];
            _events.RemoveAt(0);
            // result is overwritten by each event, so only the last one's value is returned.
            _connection.RunInTransaction(() => result = Apply(@event));
        }
        // The caches are reloaded once, after all events, not after each one.
        InvalidateNecessaryTables();
        return Task.FromResult(result);
    }

    private object Apply(Event @event)
    {
        // The handlers up to here return at once on a match. The events further down fall through,
        // and ApplyLessonEvents and ApplyLessonAttendanceEvent are called for every event that
        // gets that far.
        if (IsEvent<V1.AddCourse>(@event, out var addCourse))
            return AddCourse(addCourse.Title, addCourse.Color, addCourse.ImportCourseId, addCourse.GradingSystem, addCourse.ImportStudents, addCourse.ImportGradingTree);
        if (IsEvent<V1.EditCourse>(@event, out var editCourse))
            return EditCourse(editCourse.CourseId, editCourse.Title, editCourse.Id, editCourse.Color);
        if (IsEvent<V1.AddNewStudentToCourse>(@event, out var addStudent))
            return AddNewStudentToCourse(addStudent.FirstName, addStudent.LastName, addStudent.CourseId);
        if (IsEvent<V1.ImportStudentFromCsv>(@event, out var import))
            return ImportStudentFromCsv(import.CourseId, import.FirstName, import.LastName, import.StudentId, import.Birthday, import.Address, import.Phone, import.Email, import.Gender);
        if (IsEvent<V1.UpdateContact>(@event, out var updateContact))
            return UpdateContact(updateContact.ContactId, updateContact.Content, updateContact.IsNew, updateContact.Name, updateContact.Type, updateContact.StudentId);
        if (IsEvent<V1.PrepareBatchGrading>(@event, out var batchGrading))
            return PrepareBatchGrading(batchGrading.CourseId, batchGrading.GradingCriteriaId, batchGrading.StudentIds);
        if (IsEvent<V1.AddGrade>(@event, out var addGrade))
            return AddGrade(addGrade.GradingSystem, addGrade.GradingCategoryId, addGrade.Title, addGrade.Description, addGrade.Weight);
        if (IsEvent<V1.AddChildGradingCategory>(@event, out var category))
            return AddChildGradingCategory(category.Title, category.Weight, category.Description, category.ParentGradingCriteriaId, category.CourseId);
        if (IsEvent<V1.ContinueGrade>(@event, out var continueGrade))
            return ContinueGrade(continueGrade.ContinueGradingCriteriaId, continueGrade.AppointmentId, continueGrade.StudentIds, continueGrade.CourseId, continueGrade.GradeMissingStudents);
        if (IsEvent<V1.AddNewGradeAtDate>(@event, out var gradeAtDate))
            return AddNewGradeAtDate(gradeAtDate.ParentGradingCategoryId, gradeAtDate.Title, gradeAtDate.CourseId, gradeAtDate.Date, gradeAtDate.GradingKeyId, gradeAtDate.MaxPoints, gradeAtDate.Weight);
        // The handlers below return nothing.
        if (IsEvent<V1.DeleteContact>(@event, out var deleteContact))
            DeleteContact(deleteContact.ContactId);
        if (IsEvent<V1.DeleteContacts>(@event, out var deleteContacts))
            DeleteContacts(deleteContacts.StudentId);
        if (IsEvent<V1.UpdateLessonPreparations>(@event, out var preparations))
            UpdateLessonPreparations(preparations.AppointmentId, preparations.Preparations);
        if (IsEvent<V1.ChangeLessonPlan>(@event, out var lessonPlan))
            ChangeLessonPlan(lessonPlan.AppointmentId, lessonPlan.Topic, lessonPlan.Description, lessonPlan.OneNotePage);
        ApplyLessonEvents(@event);
        ApplyLessonAttendanceEvent(@event);
        // Only the grading handlers give a result to the later events; any other event that gets
        // this far yields null.
        if (ApplyGradingEvent(@event, out var gradingResult))
            return gradingResult;
        return null;
    }

    private Task<bool> PerformImport(Dictionary<IStorageFileWrapper, Type> sortedImports, string dbBackup, MetaData metadata)
    {
        return UpdateTableData(_connection, sortedImports, dbBackup, metadata);
    }

    /// <summary>
    /// Anonymized rows are written without the validity check.
    /// </summary>
    private Task CreateSyncFile<T>(IStorageFolderWrapper syncFolder, IList<T> items, bool anonymize) where T : Model
    {
        return WriteJsonFile(items, syncFolder, anonymize);
    }

    // The whole tables as the sync files take them; student and contact texts decrypted, and
    // without the encryption mark, which belongs to this device.
    private List<T> GetFromDb<T>() where T : new() => _connection.Table<T>().ToList();
    private List<Metadata> GetMetadataFromDb() => GetFromDb<Metadata>().Where(metadata => metadata.name != EncryptedMetadataName).ToList();
    private List<Student> GetStudentsFromDb() => Decrypted(GetFromDb<Student>());
    private List<Contact> GetContactsFromDb() => Decrypted(GetFromDb<Contact>());
    /// <summary>
    /// Without terms, only courses that no ancestry names as parent are listed.
    /// </summary>
    private List<Course> GetCoursesFromDb(bool withTerms) => GetFromDb<Course>().Where(course => withTerms || IsLastTerm(course)).ToList();
    private List<CourseAncestry> GetCourseAncestriesFromDb() => GetFromDb<CourseAncestry>();
    private List<CourseMembership> GetCourseMembershipsFromDb() => GetFromDb<CourseMembership>();
    private List<AppointmentRule> GetAppointmentRulesFromDb() => GetFromDb<AppointmentRule>();
    private List<Appointment> GetAppointmentsFromDb() => GetFromDb<Appointment>();
    private List<Attendance> GetAttendancesFromDb() => GetFromDb<Attendance>();
    private List<GradingCriteria> GetGradingCriteriasFromDb() => GetFromDb<GradingCriteria>();
    private List<GradingRecord> GetGradingRecordsFromDb() => GetFromDb<GradingRecord>();
    private List<Checklist> GetChecklistsFromDb() => GetFromDb<Checklist>();
    private List<ChecklistEntry> GetChecklistEntriesFromDb() => GetFromDb<ChecklistEntry>();
    private List<RemarkStatus> GetRemarkStatuusFromDb() => GetFromDb<RemarkStatus>();
    private List<AttendanceRemark> GetAttendanceRemarksFromDb() => GetFromDb<AttendanceRemark>();
    private List<GradingKey> GetGradingKeysFromDb() => GetFromDb<GradingKey>();
    public List<Holiday> GetHolidaysFromDb() => GetFromDb<Holiday>();

    // Courses and terms

    public Course GetCourse(int courseId) => _connection.Find<Course>(courseId);

    public Course GetCourse(Appointment appointment) => appointment.courseFK is int courseId ? GetCourse(courseId) : null;

    /// <summary>
    /// Without terms only the running (last) term of each course is listed.
    /// </summary>
    public IList<Course> GetCourses(bool withTerms, bool withHidden)
    {
        // Reads the cached courses, not the database.
        return _coursesWithTerms.Where(course => (withTerms || IsLastTerm(course)) && (withHidden || !course.isHidden)).ToList();
    }

    public IList<Course> GetCourses(Student student, bool withTerms)
    {
        var courseIds = _connection.Table<CourseMembership>().Where(membership => membership.studentFK == student.id).ToList().Select(membership => membership.courseFK);
        return GetCourses(withTerms, true).Where(course => courseIds.Contains(course.id)).ToList();
    }

    /// <summary>
    /// A course is the last term when no ancestry row has it as parent. If term A is the parent of
    /// term B, only B is the last term.
    /// </summary>
    public bool IsLastTerm(Course course) => !_courseAncestries.Any(courseAncestry => courseAncestry.parentId == course.id);

    /// <summary>
    /// The days of the course's first and last lesson; null when it has none.
    /// </summary>
    public void GetPeriod(Course course, out DateTime? from, out DateTime? until)
    {
        var appointments = _appointments.Where(appointment => appointment.courseFK == course.id).ToList();
        // Min and Max of an empty nullable sequence give null, so a course without lessons yields
        // null for both.
        from = appointments.Min(appointment => (DateTime?)appointment.firstDay);
        until = appointments.Max(appointment => (DateTime?)appointment.lastDay);
    }

    // Students and contacts

    public List<Student> GetStudents(Course course) => GetStudents(course.id);

    private List<Student> GetStudents(int courseId)
    {
        return Decrypted(_connection.Query<Student>("SELECT Student.* FROM Student JOIN CourseMembership ON CourseMembership.studentFK = Student.id WHERE CourseMembership.courseFK = ?", courseId));
    }

    /// <summary>
    /// The students whose first and last name contain the filter; all for an empty filter.
    /// </summary>
    public List<Student> GetStudents(string filter)
    {
        // The filter is matched against "first last", joined by one space, ignoring case under the
        // current culture. "ann sm" therefore matches Ann Smith.
        return GetStudentsFromDb().Where(student => string.IsNullOrEmpty(filter)
            || $"{student.firstName} {student.lastName}".Contains(filter, StringComparison.CurrentCultureIgnoreCase)).ToList();
    }

    public Student GetStudent(int studentId)
    {
        // An unknown id gives null; Crypt leaves a null model alone.
        var student = _connection.Find<Student>(studentId);
        DecryptStudent(GetEncryptionState(), student);
        return student;
    }

    /// <summary>
    /// The picture is read from the database, not from the given object; it is null when the
    /// student no longer exists.
    /// </summary>
    public Task<string> GetPictureAsync(Student student) => Task.FromResult(_connection.Find<Student>(student.id)?.picture);

    public Contact GetContact(int contactId)
    {
        var contact = _connection.Find<Contact>(contactId);
        DecryptContact(GetEncryptionState(), contact);
        return contact;
    }

    public List<Contact> GetContacts(Student student) => Decrypted(_connection.Table<Contact>().Where(contact => contact.studentFK == student.id).ToList());

    public List<Contact> GetEmailContacts(Student student) => GetContacts(student).Where(contact => contact.contactType == "mail").ToList();

    public List<Contact> GetPhoneContacts(Student student) => GetContacts(student).Where(contact => contact.contactType == "phone").ToList();

    public CourseMembership GetCourseMembership(Course course, Student student)
    {
        return _connection.Table<CourseMembership>().Where(membership => membership.courseFK == course.id && membership.studentFK == student.id).FirstOrDefault();
    }

    /// <summary>
    /// A student already in the course is left as is.
    /// </summary>
    public void AddStudentToCourse(int courseId, int studentId)
    {
        // The check keeps a student from having two memberships in the same course.
        if (_connection.Table<CourseMembership>().Where(membership => membership.courseFK == courseId && membership.studentFK == studentId).Count() == 0)
        {
            InsertObject(new CourseMembership { courseFK = courseId, studentFK = studentId });
        }
    }

    // Appointments and checklists

    public Appointment GetAppointment(int appointmentId) => _appointments.FirstOrDefault(appointment => appointment.id == appointmentId);

    public Appointment GetAppointment(Attendance attendance) => GetAppointment(attendance.appointmentFK);

    /// <summary>
    /// The lesson in which the student got the grade of the criteria; null when there is none.
    /// </summary>
    private Appointment GetAppointment(Course course, Student student, GradingCriteria gradingCriteria)
    {
        var gradingRecord = GetGradingRecord(gradingCriteria, GetCourseMembership(course, student));
        // A record that is not tied to an attendance gives no lesson.
        return gradingRecord?.attendanceFK is int attendanceId ? GetAppointment(GetAttendance(attendanceId)) : null;
    }

    public AppointmentRule GetAppointmentRule(Appointment appointment) => _connection.Find<AppointmentRule>(appointment.appointmentruleFK);

    private List<AppointmentRule> GetAppointmentRules(Course course) => _connection.Table<AppointmentRule>().Where(appointmentRule => appointmentRule.courseFK == course.id).ToList();

    public List<Appointment> GetAppointments() => _appointments.ToList();

    private List<ChecklistEntry> GetChecklistEntries(Checklist checklist) => _connection.Table<ChecklistEntry>().Where(entry => entry.checklistFK == checklist.id).ToList();

    // Attendance and remarks

    private Attendance GetAttendance(int attendanceId) => _attendances.FirstOrDefault(attendance => attendance.id == attendanceId);

    /// <summary>
    /// The stored attendance, or a new unsaved one (present) when the student has none yet.
    /// </summary>
    private Attendance GetAttendance(CourseMembership courseMembership, Appointment appointment)
    {
        // The new attendance is not stored here; the caller inserts it when it is new.
        return _attendances.FirstOrDefault(attendance => attendance.coursemembershipFK == courseMembership.id && attendance.appointmentFK == appointment.id)
            ?? new Attendance { coursemembershipFK = courseMembership.id, appointmentFK = appointment.id, attendancestatusFK = AttendanceStatusEnum.Present.GetDBId() };
    }

    private Attendance GetAttendance(Course course, Student student, Appointment appointment) => GetAttendance(GetCourseMembership(course, student), appointment);

    /// <summary>
    /// The stored attendance or null; read from the database unless fromCache.
    /// </summary>
    public Attendance GetAttendance(Course course, Student student, Appointment appointment, bool fromCache)
    {
        return GetAttendances(course, student, fromCache).FirstOrDefault(attendance => attendance.appointmentFK == appointment.id);
    }

    private List<Attendance> GetAttendances(Appointment appointment) => _attendances.Where(attendance => attendance.appointmentFK == appointment.id).ToList();

    public List<Attendance> GetAttendances(Course course, Appointment appointment)
    {
        var membershipIds = _connection.Table<CourseMembership>().Where(membership => membership.courseFK == course.id).ToList().Select(membership => membership.id);
        return GetAttendances(appointment).Where(attendance => membershipIds.Contains(attendance.coursemembershipFK)).ToList();
    }

    private List<Attendance> GetAttendances(CourseMembership courseMembership, bool fromCache)
    {
        IEnumerable<Attendance> attendances = fromCache ? _attendances : GetAttendancesFromDb();
        return attendances.Where(attendance => attendance.coursemembershipFK == courseMembership.id).ToList();
    }

    public List<Attendance> GetAttendances(Course course, Student student, bool fromCache)
    {
        var courseMembership = GetCourseMembership(course, student);
        // A student who is not in the course has no attendances, so an empty list is returned.
        return courseMembership == null ? [] : GetAttendances(courseMembership, fromCache);
    }

    /// <summary>
    /// The attendances that say more than "present": another status, missing homework or
    /// material, a remark or remark statuses.
    /// </summary>
    public List<Attendance> GetAttendancesWithRelevantInfo(Course course, Student student)
    {
        return GetAttendances(course, student, true).Where(attendance =>
            attendance.attendancestatusFK.GetAttendanceStatus() != AttendanceStatusEnum.Present
            || attendance.homeworkMissing || attendance.materialsMissing || !string.IsNullOrEmpty(attendance.remark)
            || GetAttendanceRemarks(attendance).Count > 0).ToList();
    }

    public List<AttendanceRemark> GetAttendanceRemarks(Attendance attendance)
    {
        return _attendanceRemarks.Where(attendanceRemark => attendanceRemark.attendanceFK == attendance?.id).ToList();
    }

    public int GetAttendanceRemarksSum(Student student, CourseMembership courseMembership, RemarkStatus remarkStatus)
    {
        return GetAttendances(courseMembership, true).Sum(attendance => GetAttendanceRemarks(attendance).Count(attendanceRemark => attendanceRemark.remarkStatusFK == remarkStatus.id));
    }

    private static int Count(List<Attendance> attendances, params AttendanceStatusEnum[] statuses)
    {
        return attendances.Count(attendance => statuses.Contains(attendance.attendancestatusFK.GetAttendanceStatus()));
    }

    /// <summary>
    /// Excused absences count as missing too, and excused lateness counts as late; the two counts
    /// below give only the excused part.
    /// </summary>
    public int GetMissingCount(List<Attendance> attendances) => Count(attendances, AttendanceStatusEnum.Missing, AttendanceStatusEnum.Excused);
    public int GetMissingWithExcuseCount(List<Attendance> attendances) => Count(attendances, AttendanceStatusEnum.Excused);
    public int GetMissingNoExcuseCount(List<Attendance> attendances) => Count(attendances, AttendanceStatusEnum.Missing);
    public int GetLateCount(List<Attendance> attendances) => Count(attendances, AttendanceStatusEnum.Late, AttendanceStatusEnum.ExcusedLate);
    public int GetLateExcusedCount(List<Attendance> attendances) => Count(attendances, AttendanceStatusEnum.ExcusedLate);
    public int GetNoHomeworkCount(List<Attendance> attendances) => attendances.Count(attendance => attendance.homeworkMissing);
    public int GetNoMaterialCount(List<Attendance> attendances) => attendances.Count(attendance => attendance.materialsMissing);

    public List<RemarkStatus> GetRemarkStatuus() => _remarkStatuus.ToList();

    // Grading

    /// <summary>
    /// The root of the course's grading tree.
    /// </summary>
    public GradingCriteria GetFinalScoreCriteria(Course course)
    {
        // The root is the course's criteria without a parent; if there are several, the first one
        // found is used.
        return _connection.Table<GradingCriteria>().Where(gradingCriteria => gradingCriteria.courseFK == course.id && gradingCriteria.gradingcriteriaFK == null).FirstOrDefault();
    }

    /// <summary>
    /// The whole grading tree of the course, parents before their children, each with its depth
    /// (root 0) in Level.
    /// </summary>
    public List<GradingCriteria> GetGradingCriterias(Course course)
    {
        // The criteria are read fresh from the database, so setting Level changes no cached
        // object.
        var gradingCriterias = GetGradingCriteriasFromDb();
        var result = gradingCriterias.Where(gradingCriteria => gradingCriteria.courseFK == course.id && gradingCriteria.gradingcriteriaFK == null).ToList();
        // result grows while the loop runs, so each added child is visited in turn. This gives the
        // order root, its children, then their children, with levels 0, 1 and 2.
        for (var i = 0; i < result.Count; i++)
        {
            var parent = result[i];
            var children = gradingCriterias.Where(gradingCriteria => gradingCriteria.gradingcriteriaFK == parent.id).ToList();
            children.ForEach(child => child.Level = parent.Level + 1);
            result.AddRange(children);
        }
        return result;
    }

    /// <summary>
    /// The direct children of the criteria.
    /// </summary>
    public List<GradingCriteria> GetGradingCriterias(GradingCriteria gradingCriteria)
    {
        return _connection.Table<GradingCriteria>().Where(child => child.gradingcriteriaFK == gradingCriteria.id).ToList();
    }

    public List<GradingCriteria> GetGradingCriterias(GradingKey gradingKey)
    {
        return _connection.Table<GradingCriteria>().Where(gradingCriteria => gradingCriteria.gradingKeyFk == gradingKey.id).ToList();
    }

    public GradingKey GetGradingKey(GradingCriteria gradingCriteria)
    {
        return gradingCriteria.gradingKeyFk is int gradingKeyId ? _connection.Find<GradingKey>(gradingKeyId) : null;
    }

    public List<GradingKey> GetGradingKeys(Course course) => _connection.Table<GradingKey>().Where(gradingKey => gradingKey.courseFK == course.id).ToList();

    public GradingRecord GetGradingRecord(GradingCriteria gradingCriteria, Attendance attendance)
    {
        return _gradingRecords.FirstOrDefault(gradingRecord => gradingRecord.gradingcriteriaFK == gradingCriteria.id && gradingRecord.attendanceFK == attendance.id);
    }

    public GradingRecord GetGradingRecord(GradingCriteria gradingCriteria, CourseMembership courseMembership)
    {
        return _gradingRecords.FirstOrDefault(gradingRecord => gradingRecord.gradingcriteriaFK == gradingCriteria.id && gradingRecord.coursemembershipFK == courseMembership?.id);
    }

    public List<GradingRecord> GetGradingRecords(GradingCriteria gradingCriteria)
    {
        return _gradingRecords.Where(gradingRecord => gradingRecord.gradingcriteriaFK == gradingCriteria.id).ToList();
    }

    public GradingSystemEnum GetGradingSystem(Course course) => GetFinalScoreCriteria(course)?.gradingsystemFK.GetGradingSystem() ?? GradingSystemEnum.Unknown;

    /// <summary>
    /// The student's record of the criteria: the given one, the stored one, or a new unsaved one
    /// dated on the lesson (today without one); Item2 tells whether it is new.
    /// </summary>
    private (GradingRecord, bool) CreateGradingRecordOnDemand(GradingCriteria gradingCriteria, GradingRecord gradingRecord,
        CourseMembership courseMembership, Attendance attendance, Appointment appointment)
    {
        // A record passed in is used as it is, even if another one is stored.
        gradingRecord ??= GetGradingRecord(gradingCriteria, courseMembership);
        if (gradingRecord != null)
        {
            return (gradingRecord, false);
        }
        gradingRecord = _modelFactory.CreateGradingRecord(gradingCriteria.id, courseMembership.id, courseMembership.studentFK);
        // An unsaved or missing attendance has no usable id, so the record is then not linked to
        // one.
        gradingRecord.attendanceFK = attendance?.IsNew == false ? attendance.id : null;
        // The record is dated on the day of the lesson's first day, without its time.
        gradingRecord.date = appointment?.firstDay.Date ?? DateTime.Today;
        return (gradingRecord, true);
    }

    /// <summary>
    /// Copies the grading categories of one course to another, parents before their children.
    /// </summary>
    public void CopyGradingTree(Course fromCourse, Course toCourse)
    {
        var newIds = new Dictionary<int, int>();
        // The tree lists parents before children, so each parent's new id is already in newIds
        // when its children are copied.
        foreach (var gradingCriteria in GetGradingCriterias(fromCourse).Where(gradingCriteria => gradingCriteria.isCategory))
        {
            var oldId = gradingCriteria.id;
            // Id 0 makes the insert create a new row with a new id instead of touching the
            // original.
            gradingCriteria.id = 0;
            // The root keeps a null course; every other copied criteria is moved to the target
            // course.
            gradingCriteria.courseFK = gradingCriteria.courseFK == null ? null : toCourse.id;
            gradingCriteria.gradingcriteriaFK = gradingCriteria.gradingcriteriaFK is int parentId ? newIds[parentId] : null;
            InsertObject(gradingCriteria);
            newIds[oldId] = gradingCriteria.id;
        }
    }

    /// <summary>
    /// Copies the grading keys of one course to another; criteria of the other course that use a
    /// copied key are moved to the copy.
    /// </summary>
    public void CopyGradingKeys(Course fromCourse, Course toCourse)
    {
        foreach (var gradingKey in GetGradingKeys(fromCourse))
        {
            var oldId = gradingKey.id;
            // Id 0 makes the insert create a new key; the original key of the source course stays.
            gradingKey.id = 0;
            gradingKey.courseFK = toCourse.id;
            InsertObject(gradingKey);
            // The target course's criteria are read again for each key, so each one sees the
            // updates made for the keys before it.
            foreach (var gradingCriteria in GetGradingCriterias(toCourse).Where(gradingCriteria => gradingCriteria.gradingKeyFk == oldId))
            {
                gradingCriteria.gradingKeyFk = gradingKey.id;
                UpdateObject(gradingCriteria);
            }
        }
    }
}
