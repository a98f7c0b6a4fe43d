using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// The app's SQLite data: opening and upgrading the file, reads, and the writes of the commands.
/// </summary>
public partial interface IDataService
{
    string DBName { get; }
    event EventHandler Initialized;

    Task InitConnection(Func<string, bool, Task> backupDb);
    Task OpenConnection();
    Task CloseConnection();
    /// <summary>
    /// backupDb may be null here, unlike in InitConnection.
    /// </summary>
    Task UpdateDB(Func<string, bool, Task>? backupDb, bool force, int? version);
    int? DetermineDataModelVersion();
    Task DeleteDatabase();
    Task LoadInMemory();
    Task<string> ResetConnection(int dbVersion);
    Task ReconnectToDBBackup(string dbFilename);
    Task<bool> RestoreFromSyncFolder(IStorageFolderWrapper folder, MetaData metadata);
    /// <summary>
    /// anonymize selects an anonymized copy for the sync files.
    /// </summary>
    Task<IStorageFolderWrapper> CreateSyncFiles(bool anonymize);

    bool IsEncrypted();
    Task EncryptDatabase();
    Task DecryptDatabase();

    Task<object> AddEvent(Event @event);
    void InsertObject(Model model);
    void UpdateObject(Model model);
    void DeleteObject(Model model);
    void AddStudentToCourse(int courseId, int studentId);
    void CopyGradingTree(Course fromCourse, Course toCourse);
    void CopyGradingKeys(Course fromCourse, Course toCourse);

    Course GetCourse(int courseId);
    Course GetCourse(Appointment appointment);
    IList<Course> GetCourses(bool withTerms, bool withHidden);
    IList<Course> GetCourses(Student student, bool withTerms);
    Course? GetRootCourse(Course course);
    IList<Course> GetTerms(Course course);
    IList<Course> GetTerms(int courseId);
    bool HasTerms(Course course);
    bool IsLastTerm(Course course);
    void GetPeriod(Course course, out DateTime? from, out DateTime? until);

    List<Student> GetStudents(Course course);
    List<Student> GetStudents(string filter);
    Student GetStudent(int studentId);
    Task<string> GetPictureAsync(Student student);
    Contact GetContact(int contactId);
    List<Contact> GetContacts(Student student);
    List<Contact> GetEmailContacts(Student student);
    List<Contact> GetPhoneContacts(Student student);
    CourseMembership GetCourseMembership(Course course, Student student);

    Appointment GetAppointment(int appointmentId);
    Appointment GetAppointment(Attendance attendance);
    AppointmentRule GetAppointmentRule(Appointment appointment);
    List<Appointment> GetAppointments();
    bool HasAppointments();
    bool HasAppointments(Course course);
    bool IsDoubleLesson(Appointment appointment);
    bool IsBlockingLessons(Appointment appointment);
    Checklist? GetTodoList(Appointment appointment);
    string GetTodos(Checklist checklist);

    Attendance GetAttendance(Course course, Student student, Appointment appointment, bool fromCache);
    List<Attendance> GetAttendances(Course course, Appointment appointment);
    List<Attendance> GetAttendances(Course course, Student student, bool fromCache);
    List<Attendance> GetAttendancesWithRelevantInfo(Course course, Student student);
    List<AttendanceRemark> GetAttendanceRemarks(Attendance attendance);
    int GetAttendanceRemarksSum(Student student, CourseMembership courseMembership, RemarkStatus remarkStatus);
    /// <summary>
    /// These counters look only at the list passed in and do no query of their own.
    /// </summary>
    int GetMissingCount(List<Attendance> attendances);
    int GetLateCount(List<Attendance> attendances);
    int GetLateExcusedCount(List<Attendance> attendances);
    int GetNoHomeworkCount(List<Attendance> attendances);
    int GetMissingWithExcuseCount(List<Attendance> attendances);
    int GetMissingNoExcuseCount(List<Attendance> attendances);
    int GetNoMaterialCount(List<Attendance> attendances);
    List<RemarkStatus> GetRemarkStatuus();
    List<RemarkStatus> GetRemarkStatuses(Attendance attendance);
    List<RemarkStatus> GetRemarkStatuses(Student student, CourseMembership courseMembership);

    GradingCriteria GetFinalScoreCriteria(Course course);
    List<GradingCriteria> GetGradingCriterias(Course course);
    List<GradingCriteria> GetGradingCriterias(GradingCriteria gradingCriteria);
    List<GradingCriteria> GetGradingCriterias(GradingKey gradingKey);
    GradingKey GetGradingKey(GradingCriteria gradingCriteria);
    List<GradingKey> GetGradingKeys(Course course);
    /// <summary>
    /// A record can be found per lesson through the attendance or per course through the
    /// membership.
    /// </summary>
    GradingRecord GetGradingRecord(GradingCriteria gradingCriteria, Attendance attendance);
    GradingRecord GetGradingRecord(GradingCriteria gradingCriteria, CourseMembership courseMembership);
    List<GradingRecord> GetGradingRecords(GradingCriteria gradingCriteria);
    GradingSystemEnum GetGradingSystem(Course course);
    /// <summary>
    /// Examined at all in the membership versus examined in this one lesson.
    /// </summary>
    bool HasBeenExamined(GradingCriteria gradingCriteria, CourseMembership courseMembership);
    bool HasBeenExaminedInThisLesson(GradingCriteria gradingCriteria, Attendance attendance);
    bool HasGrades(Course course, Appointment appointment);
    /// <summary>
    /// Callers that pass no key or maximum get -1 for both, and a weight of 1.
    /// </summary>
    AddNewGradeResult AddNewGrade(int parentGradingCategoryId, string title, int appointmentId, IList<int> studentIds, int courseId, bool gradeMissingStudents, int gradingKeyId = -1, int maxPoints = -1, int weight = 1);

    List<Holiday> GetHolidaysFromDb();
}
