using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// The changes the user makes; each one is written at once.
/// </summary>
public partial interface ICommandService
{
    Task<Course> AddCourse(string title, string color, GradingSystemEnum gradingSystem);
    Task<Course> EditCourse(int courseId, string title, string id, string color);
    Task<Course> HideCourse(int courseId);
    Task<Course> ShowCourse(int courseId);
    /// <summary>
    /// deleteStudents decides whether the course's students are deleted along with it.
    /// </summary>
    Task DeleteCourse(int courseId, bool deleteStudents);
    Task DeleteCourses(List<int> courseIds);
    Task<Course> ContinueCourse(int courseId);
    Task DeleteTerm(int courseId);

    Task<Student> AddNewStudentToCourse(string firstName, string lastName, Course course);
    Task<IEnumerable<(Course course, Student student)>> AddStudentsToCourse(int courseId, List<int> studentIds);
    /// <summary>
    /// Fields arrive as raw CSV text, so birthday is a string here, unlike in UpdateStudent.
    /// </summary>
    Task<Student> ImportStudentFromCsv(int courseId, string firstName, string lastName, string studentId, string birthday, string address, string phone, string email, string gender);
    Task UpdateStudent(int studentId, string firstName, string lastName, string id, bool hasBirthday, DateTime? birthday, string address, string image, Gender gender);
    Task<Student> ChangeAddress(int studentId, string address);
    Task ChangeStudentPicture(int studentId, string image);
    Task DeleteStudentPicture(int studentId);
    Task DeleteStudent(int studentId);
    Task DeleteStudents(List<int> studentIds);

    Task AddEmail(int studentId, string name, string content);
    Task AddPhone(int studentId, string name, string content);
    Task<Contact> ChangeEmail(int contactId, string name, string content);
    Task<Contact> ChangePhone(int contactId, string name, string content);
    Task DeleteContact(int contactId);
    /// <summary>
    /// Takes a student id and removes all of that student's contacts.
    /// </summary>
    Task DeleteContacts(int studentId);

    Task ChangeLessonPreparations(int appointmentId, string preparations);
    Task UpdateLessonPlan(int appointmentId, string topic, string description);
    Task<Appointment> RemoveOneNotePage(int appointmentId);

    Task<List<PrepareBatchGradeStudent>> PrepareBatchGrading(int courseId, int gradingCriteriaId, List<int> studentIds);
    Task<GradingCriteria> AddGrade(GradingSystemEnum gradingSystem, int gradingCategoryId, string title, string description, int weight);
    Task<GradingCriteria> AddGradingCategory(int courseId, int parentGradingCriteriaId, string title, string description, int weight);
    Task<bool> ContinueGrade(int continueGradingCriteriaId, int appointmentId, IList<int> studentIds, int courseId, bool gradeMissingStudents);
    /// <summary>
    /// Creates a grade on a given date, unlike AddGrade, with its key, maximum points and weight.
    /// </summary>
    Task<GradingCriteria> AddNewGradeAtDate(int parentGradingCategoryId, string title, int courseId, DateTime date, int gradingKeyId, int maxPoints, int weight);
}
