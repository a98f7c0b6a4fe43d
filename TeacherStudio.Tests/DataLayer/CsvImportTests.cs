using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using TeacherStudio.Avalonia.Services;
using Xunit;

namespace TeacherStudio.Tests;

[Collection("HOME")]
public class CsvImportTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [Fact]
    public async Task StudentsAreImportedFromCsvIntoACourse()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Physik", "#ff388e3c", GradingSystemEnum.Germany1To6);
        // The column names in the app's language, in another order and case than the hint's.
        var header = string.Join(",", Resources.CSVImportStudentLastName.ToUpper(), Resources.CSVImportStudentFirstName, Resources.CSVImportStudentAddress,
            Resources.CSVImportStudentBirthday, Resources.CSVImportStudentEmail, Resources.CSVImportStudentPhone, Resources.CSVImportStudentGender, Resources.CSVImportStudentId);
        var file = Path.Combine(_app.Storage.Path, "students.csv");
        // The quoted address keeps its comma. The row without a first name and the empty line add
        // no students.
        await File.WriteAllLinesAsync(file, [
            header,
            "Jones,Jennifer,\"14543 Bostonstreet, Boston\",03/31/1987,jennifer@mail.example,45643356,f,J-1",
            "Miller,,15435 Denver,06/23/1984,ben@mail.example,4857843784,m,J-2",
            "Madlock,Max,,,,,m,",
            "",
        ]);

        var lines = await _app.Get<ICSVParserService>().ParseStudents(new MobileStorageFileWrapper(file));
        foreach (var line in lines)
        {
            await _app.Commands.ImportStudentFromCsv(course.id, line.FirstName, line.LastName, line.StudentId, line.Birthday, line.Address, line.Phone, line.Email, line.Gender);
        }

        // Sorted by last name, so index 0 is the first row and index 1 the third.
        var students = _app.Data.GetStudents(course).OrderBy(student => student.lastName).ToList();
        Assert.Equal(["Jennifer Jones", "Max Madlock"], students.Select(student => student.firstName + " " + student.lastName));
        var jennifer = students[0];
        // The gender letters f and m map to the Gender values.
        Assert.Equal(("14543 Bostonstreet, Boston", "03/31/1987", "J-1", (int)Gender.Female), (jennifer.address, jennifer.birthday, jennifer.studentId, jennifer.gender));
        // Email and phone are stored as contact rows, not as student fields. A student without
        // them has no contacts.
        Assert.Equal("jennifer@mail.example", Assert.Single(_app.Data.GetEmailContacts(jennifer)).contactContent);
        Assert.Equal("45643356", Assert.Single(_app.Data.GetPhoneContacts(jennifer)).contactContent);
        Assert.Empty(_app.Data.GetContacts(students[1]));
        Assert.Equal((int)Gender.Male, students[1].gender);
    }
}
