using System.Globalization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using V1 = DrateTo.TeacherStudio.ServiceInterfaces.V1;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// A command with a handler in DataService goes there as an event; the others change the rows
/// through the data service directly.
/// </summary>
public partial class CommandService(IDataService dataService, IEventCreatorService eventCreatorService) : ICommandService
{
    /// <summary>
    /// T must match what the handler returns. A wrong T throws InvalidCastException, and a null
    /// result throws for a value type such as bool.
    /// </summary>
    private async Task<T> Send<T>(CommandEvent commandEvent)
    {
        return (T)await dataService.AddEvent(eventCreatorService.CreateEvent(commandEvent));
    }

    /// <summary>
    /// object accepts any result, so commands whose result goes unused are sent through here.
    /// </summary>
    private Task Send(CommandEvent commandEvent) => Send<object>(commandEvent);

    public Task<Course> AddCourse(string title, string color, GradingSystemEnum gradingSystem)
        => Send<Course>(new V1.AddCourse(title, color, null, gradingSystem, false, false));

    public Task<Course> EditCourse(int courseId, string title, string id, string color)
        => Send<Course>(new V1.EditCourse(courseId, title, id, color));

    public Task<Course> HideCourse(int courseId) => SetHidden(courseId, true);

    public Task<Course> ShowCourse(int courseId) => SetHidden(courseId, false);

    /// <summary>
    /// Hiding changes the row directly, with no event, and returns the same updated instance.
    /// </summary>
    private Task<Course> SetHidden(int courseId, bool isHidden)
    {
        var course = dataService.GetCourse(courseId);
        course.isHidden = isHidden;
        dataService.UpdateObject(course);
        return Task.FromResult(course);
    }

    /// <summary>
    /// Deletes every term of the course; rows that belong to a term go with it.
    /// </summary>
    public Task DeleteCourse(int courseId, bool deleteStudents)
    {
        // SelectMany runs lazily, so students are gathered and deleted while the terms still
        // exist. The terms are deleted after that.
        var terms = dataService.GetTerms(courseId);
        if (deleteStudents)
        {
            // DistinctBy deletes a student who sits in several terms only once.
            foreach (var student in terms.SelectMany(term => dataService.GetStudents(term)).DistinctBy(student => student.id))
            {
                dataService.DeleteObject(student);
            }
        }
        foreach (var term in terms)
        {
            dataService.DeleteObject(term);
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Deletes the courses one after another and always keeps their students.
    /// </summary>
    public async Task DeleteCourses(List<int> courseIds)
    {
        foreach (var courseId in courseIds)
        {
            await DeleteCourse(courseId, false);
        }
    }

    /// <summary>
    /// The new term takes the course's title, colour, students, grading tree and keys.
    /// </summary>
    public Task<Course> ContinueCourse(int courseId)
    {
        var course = dataService.GetCourse(courseId);
        // The new term copies title, colour and courseId from the course it continues.
        var term = new Course { title = course.title, courseColor = course.courseColor, courseId = course.courseId };
        // Inserted first so that term.id exists for the ancestry row and the memberships below.
        dataService.InsertObject(term);
        dataService.InsertObject(new CourseAncestry { courseId = term.id, parentId = course.id });
        foreach (var student in dataService.GetStudents(course))
        {
            dataService.AddStudentToCourse(term.id, student.id);
        }
        dataService.CopyGradingTree(course, term);
        dataService.CopyGradingKeys(course, term);
        return Task.FromResult(term);
    }

    public Task DeleteTerm(int courseId)
    {
        dataService.DeleteObject(dataService.GetCourse(courseId));
        return Task.CompletedTask;
    }

    public Task<Student> AddNewStudentToCourse(string firstName, string lastName, Course course)
        => Send<Student>(new V1.AddNewStudentToCourse(firstName, lastName, course.id));

    public Task<IEnumerable<(Course course, Student student)>> AddStudentsToCourse(int courseId, List<int> studentIds)
    {
        var course = dataService.GetCourse(courseId);
        foreach (var studentId in studentIds)
        {
            dataService.AddStudentToCourse(courseId, studentId);
        }
        // ToList runs the GetStudent lookups now, once per id, with duplicates included.
        return Task.FromResult<IEnumerable<(Course course, Student student)>>(studentIds.Select(studentId => (course, dataService.GetStudent(studentId))).ToList());
    }

    public Task<Student> ImportStudentFromCsv(int courseId, string firstName, string lastName, string studentId, string birthday, string address, string phone, string email, string gender)
        => Send<Student>(new V1.ImportStudentFromCsv(courseId, firstName, lastName, studentId, birthday, address, phone, email, gender));

    public Task UpdateStudent(int studentId, string firstName, string lastName, string id, bool hasBirthday, DateTime? birthday, string address, string image, Gender gender)
    {
        return ChangeStudent(studentId, student =>
        {
            student.firstName = firstName;
            student.lastName = lastName;
            student.studentId = id;
            // Stored as text, with a four-digit year and two-digit month and day split by hyphens,
            // whatever the culture. It is null when hasBirthday is false or no date is given.
            student.birthday = hasBirthday ? birthday?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : null;
            student.address = address;
            student.picture = image;
            // Gender is stored by its int value, so renumbering the enum changes what saved rows
            // mean.
            student.gender = (int)gender;
        });
    }

    public Task<Student> ChangeAddress(int studentId, string address) => ChangeStudent(studentId, student => student.address = address);

    /// <summary>
    /// The updated student is still returned, typed here as a plain Task.
    /// </summary>
    public Task ChangeStudentPicture(int studentId, string image) => ChangeStudent(studentId, student => student.picture = image);

    public Task DeleteStudentPicture(int studentId) => ChangeStudent(studentId, student => student.picture = null);

    private Task<Student> ChangeStudent(int studentId, Action<Student> change)
    {
        var student = dataService.GetStudent(studentId);
        change(student);
        dataService.UpdateObject(student);
        return Task.FromResult(student);
    }

    public Task DeleteStudent(int studentId)
    {
        dataService.DeleteObject(dataService.GetStudent(studentId));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Deletes in list order, one at a time.
    /// </summary>
    public async Task DeleteStudents(List<int> studentIds)
    {
        foreach (var studentId in studentIds)
        {
            await DeleteStudent(studentId);
        }
    }

    /// <summary>
    /// The type strings "mail" and "phone" must match between adding and changing a contact.
    /// </summary>
    public Task AddEmail(int studentId, string name, string content) => AddContact(studentId, name, content, "mail");

    public Task AddPhone(int studentId, string name, string content) => AddContact(studentId, name, content, "phone");

    private Task AddContact(int studentId, string name, string content, string type)
    {
        // Adding goes straight to the data service, not through an UpdateContact event.
        dataService.InsertObject(new Contact { studentFK = studentId, contactName = name, contactContent = content, contactType = type });
        return Task.CompletedTask;
    }

    public Task<Contact> ChangeEmail(int contactId, string name, string content) => ChangeContact(contactId, name, content, "mail");

    public Task<Contact> ChangePhone(int contactId, string name, string content) => ChangeContact(contactId, name, content, "phone");

    /// <summary>
    /// Keeps the contact's student and marks the contact as not new.
    /// </summary>
    private Task<Contact> ChangeContact(int contactId, string name, string content, string type)
        => Send<Contact>(new V1.UpdateContact(contactId, content, false, name, type, dataService.GetContact(contactId).studentFK));

    public Task DeleteContact(int contactId) => Send(new V1.DeleteContact(contactId));

    public Task DeleteContacts(int studentId) => Send(new V1.DeleteContacts(studentId));

    public Task ChangeLessonPreparations(int appointmentId, string preparations)
        => Send(new V1.UpdateLessonPreparations(appointmentId, preparations));

    /// <summary>
    /// Passes the current OneNote page, so changing the lesson plan does not clear it.
    /// </summary>
    public Task UpdateLessonPlan(int appointmentId, string topic, string description)
        => Send(new V1.ChangeLessonPlan(appointmentId, topic, description, dataService.GetAppointment(appointmentId).oneNotePage));

    /// <summary>
    /// A null page removes the link and keeps topic and description.
    /// </summary>
    public Task<Appointment> RemoveOneNotePage(int appointmentId) => ChangeOneNotePage(appointmentId, null);

    public Task<List<PrepareBatchGradeStudent>> PrepareBatchGrading(int courseId, int gradingCriteriaId, List<int> studentIds)
        => Send<List<PrepareBatchGradeStudent>>(new V1.PrepareBatchGrading(courseId, gradingCriteriaId, studentIds));

    public Task<GradingCriteria> AddGrade(GradingSystemEnum gradingSystem, int gradingCategoryId, string title, string description, int weight)
        => Send<GradingCriteria>(new V1.AddGrade(gradingSystem, gradingCategoryId, title, description, weight));

    public Task<GradingCriteria> AddGradingCategory(int courseId, int parentGradingCriteriaId, string title, string description, int weight)
        => Send<GradingCriteria>(new V1.AddChildGradingCategory(title, weight, description, parentGradingCriteriaId, courseId));

    public Task<bool> ContinueGrade(int continueGradingCriteriaId, int appointmentId, IList<int> studentIds, int courseId, bool gradeMissingStudents)
        => Send<bool>(new V1.ContinueGrade(continueGradingCriteriaId, appointmentId, studentIds, courseId, gradeMissingStudents));

    public Task<GradingCriteria> AddNewGradeAtDate(int parentGradingCategoryId, string title, int courseId, DateTime date, int gradingKeyId, int maxPoints, int weight)
        => Send<GradingCriteria>(new V1.AddNewGradeAtDate(parentGradingCategoryId, title, courseId, date, gradingKeyId, maxPoints, weight));
}
