using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using Xunit;

namespace TeacherStudio.Tests;

[Collection("HOME")]
public class StudentTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [Fact]
    public async Task StudentsAreAddedUpdatedAndDeleted()
    {
        await _app.Start();
        var math = await _app.Commands.AddCourse("Mathe", "#ff03a9f4", GradingSystemEnum.Germany1To6);
        var art = await _app.Commands.AddCourse("Kunst", "#ffff9800", GradingSystemEnum.Germany1To6);
        var anna = await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", math);
        var ben = await _app.Commands.AddNewStudentToCourse("Ben", "Schulz", math);

        // Anna and Ben stay in Mathe while joining Kunst. The pairs come back in the order of the
        // ids given.
        var added = await _app.Commands.AddStudentsToCourse(art.id, [anna.id, ben.id]);

        Assert.Equal([(art.id, anna.id), (art.id, ben.id)], added.Select(pair => (pair.course.id, pair.student.id)));
        Assert.Equal(["Anna", "Ben"], _app.Data.GetStudents(art).Select(s => s.firstName).Order());
        // Courses come back in the order they were added, Mathe before Kunst.
        Assert.Equal([math.id, art.id], _app.Data.GetCourses(anna, false).Select(c => c.id));
        Assert.True(_app.Get<ICourseMembershipDataService>().GetAllStudents().Single(s => s.Student.id == ben.id).IsMember(art));

        await _app.Commands.UpdateStudent(anna.id, "Hanna", "Maier", "17", true, new DateTime(2012, 4, 3), "Hauptstr. 1", null, Gender.Female);
        var read = _app.Data.GetStudent(anna.id);
        // Gender is kept as an int, so the enum is cast for the comparison.
        Assert.Equal(("Hanna", "Maier", "17", "Hauptstr. 1", (int)Gender.Female), (read.firstName, read.lastName, read.studentId, read.address, read.gender));
        // The birthday is read through GetBirthday rather than a plain field.
        Assert.Equal(new DateTime(2012, 4, 3), read.GetBirthday());
        // ChangeAddress hands back the updated student.
        Assert.Equal("Ring 2", (await _app.Commands.ChangeAddress(anna.id, "Ring 2")).address);

        // Deleting the students also removes them from every course.
        await _app.Commands.DeleteStudents([anna.id, ben.id]);
        Assert.Empty(_app.Data.GetStudents(math));
        Assert.Empty(_app.Data.GetStudents(""));
    }

    [Fact]
    public async Task ContactsAreAddedChangedAndDeleted()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe", "#ff03a9f4", GradingSystemEnum.Germany1To6);
        var student = await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);

        await _app.Commands.AddEmail(student.id, "Mutter", "mutter@example.org");
        await _app.Commands.AddPhone(student.id, "Vater", "0123 456");
        var mail = Assert.Single(_app.Data.GetEmailContacts(student));
        var phone = Assert.Single(_app.Data.GetPhoneContacts(student));
        Assert.Equal(("Mutter", "mutter@example.org"), (mail.contactName, mail.contactContent));

        var changed = await _app.Commands.ChangeEmail(mail.id, "Eltern", "eltern@example.org");
        // An e-mail contact is stored with the type "mail".
        Assert.Equal(("Eltern", "eltern@example.org", "mail"), (changed.contactName, changed.contactContent, changed.contactType));
        Assert.Equal("0789", (await _app.Commands.ChangePhone(phone.id, "Vater", "0789")).contactContent);
        Assert.Equal("eltern@example.org", Assert.Single(_app.Data.GetEmailContacts(student)).contactContent);

        await _app.Commands.DeleteContact(phone.id);
        // DeleteContact removes only the given entry, so the e-mail stays.
        Assert.Equal(mail.id, Assert.Single(_app.Data.GetContacts(student)).id);
        await _app.Commands.AddPhone(student.id, "Vater", "0123 456");
        // DeleteContacts takes a student id and removes all of that student's contacts, mail and
        // phone alike.
        await _app.Commands.DeleteContacts(student.id);
        Assert.Empty(_app.Data.GetContacts(student));
    }
}
