using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces.V1;

// The commands as stored events, each carrying what DataService's handler of the same name takes.

public class HolidaysChanged(string holiday) : CommandEvent
{
    /// <summary>
    /// CommandService.ChangeHolidays fills this from its region argument.
    /// </summary>
    public string Holiday { get; } = holiday;
}

/// <summary>
/// Every property is get-only and is set from the constructor, so an event cannot change once it is
/// built.
/// </summary>
public class AddCourse(string title, string color, int? importCourseId, GradingSystemEnum gradingSystem, bool importStudents, bool importGradingTree) : CommandEvent
{
    public string Title { get; } = title;
    public string Color { get; } = color;
    /// <summary>
    /// CommandService.AddCourse sends no import course here, and false for both import flags.
    /// </summary>
    public int? ImportCourseId { get; } = importCourseId;
    public GradingSystemEnum GradingSystem { get; } = gradingSystem;
    public bool ImportStudents { get; } = importStudents;
    public bool ImportGradingTree { get; } = importGradingTree;
}

public class EditCourse(int courseId, string title, string id, string color) : CommandEvent
{
    public int CourseId { get; } = courseId;
    public string Title { get; } = title;
    public string Id { get; } = id;
    public string Color { get; } = color;
}

public class AddNewStudentToCourse(string firstName, string lastName, int courseId) : CommandEvent
{
    public string FirstName { get; } = firstName;
    public string LastName { get; } = lastName;
    public int CourseId { get; } = courseId;
}

public class ImportStudentFromCsv(int courseId, string firstName, string lastName, string studentId, string birthday, string address, string phone, string email, string gender) : CommandEvent
{
    public int CourseId { get; } = courseId;
    public string FirstName { get; } = firstName;
    public string LastName { get; } = lastName;
    public string StudentId { get; } = studentId;
    public string Birthday { get; } = birthday;
    public string Address { get; } = address;
    public string Phone { get; } = phone;
    public string Email { get; } = email;
    public string Gender { get; } = gender;
}

/// <summary>
/// CommandService.ChangeContact sends IsNew false, a Type of "mail" or "phone", and the StudentId
/// of the existing contact.
/// </summary>
public class UpdateContact(int contactId, string content, bool isNew, string name, string type, int studentId) : CommandEvent
{
    public int ContactId { get; } = contactId;
    public string Content { get; } = content;
    public bool IsNew { get; } = isNew;
    public string Name { get; } = name;
    public string Type { get; } = type;
    public int StudentId { get; } = studentId;
}

public class DeleteContact(int contactId) : CommandEvent
{
    public int ContactId { get; } = contactId;
}

public class DeleteContacts(int studentId) : CommandEvent
{
    public int StudentId { get; } = studentId;
}

public class UpdateLessonPreparations(int appointmentId, string preparations) : CommandEvent
{
    public int AppointmentId { get; } = appointmentId;
    public string Preparations { get; } = preparations;
}

/// <summary>
/// The event sets all three fields at once. A caller changing one must pass the appointment's
/// current values for the others, as CommandService does.
/// </summary>
public class ChangeLessonPlan(int appointmentId, string topic, string description, string oneNotePage) : CommandEvent
{
    public int AppointmentId { get; } = appointmentId;
    public string Topic { get; } = topic;
    public string Description { get; } = description;
    public string OneNotePage { get; } = oneNotePage;
}

public class PrepareBatchGrading(int courseId, int gradingCriteriaId, List<int> studentIds) : CommandEvent
{
    public int CourseId { get; } = courseId;
    public int GradingCriteriaId { get; } = gradingCriteriaId;
    /// <summary>
    /// This is the caller's list object, not a copy, so changing that list later changes the event.
    /// </summary>
    public List<int> StudentIds { get; } = studentIds;
}

public class AddGrade(GradingSystemEnum gradingSystem, int gradingCategoryId, string title, string description, int weight) : CommandEvent
{
    public GradingSystemEnum GradingSystem { get; } = gradingSystem;
    public int GradingCategoryId { get; } = gradingCategoryId;
    public string Title { get; } = title;
    public string Description { get; } = description;
    public int Weight { get; } = weight;
}

public class AddChildGradingCategory(string title, int weight, string description, int parentGradingCriteriaId, int courseId) : CommandEvent
{
    public string Title { get; } = title;
    public int Weight { get; } = weight;
    public string Description { get; } = description;
    public int ParentGradingCriteriaId { get; } = parentGradingCriteriaId;
    public int CourseId { get; } = courseId;
}

public class ContinueGrade(int continueGradingCriteriaId, int appointmentId, IList<int> studentIds, int courseId, bool gradeMissingStudents) : CommandEvent
{
    public int ContinueGradingCriteriaId { get; } = continueGradingCriteriaId;
    public int AppointmentId { get; } = appointmentId;
    /// <summary>
    /// This is also the caller's list itself, not a copy.
    /// </summary>
    public IList<int> StudentIds { get; } = studentIds;
    public int CourseId { get; } = courseId;
    public bool GradeMissingStudents { get; } = gradeMissingStudents;
}

public class AddNewGradeAtDate(int parentGradingCategoryId, string title, int courseId, DateTime date, int gradingKeyId, int maxPoints, int weight) : CommandEvent
{
    public int ParentGradingCategoryId { get; } = parentGradingCategoryId;
    public string Title { get; } = title;
    public int CourseId { get; } = courseId;
    public DateTime Date { get; } = date;
    public int GradingKeyId { get; } = gradingKeyId;
    public int MaxPoints { get; } = maxPoints;
    public int Weight { get; } = weight;
}
