using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using SQLite;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// Classes in the same xUnit collection never run in parallel with each other.
/// </summary>
[Collection("HOME")]
public class DatabaseTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for every test, so each test has its own services, and Dispose
    /// runs after each one.
    /// </summary>
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    string DbPath => Path.Combine(_app.Storage.Path, _app.Data.DBName);

    [Fact]
    public async Task DatabaseIsCreatedOnFirstStartAndReopenedOnTheNext()
    {
        await _app.Start();
        Assert.True(File.Exists(DbPath));
        Assert.Equal(18, _app.Get<ITeacherStudioSettingsService>().DataModelVersion);
        var course = await _app.Commands.AddCourse("Physik", "#ff388e3c", GradingSystemEnum.Germany1To6);

        // The second Start opens the existing file. The course added before must still be there,
        // and the version and the seven default criteria must be unchanged.
        await _app.Start();

        Assert.Equal("Physik", Assert.Single(_app.Data.GetCourses(false, false)).title);
        Assert.Equal(18, _app.Data.DetermineDataModelVersion());
        Assert.Equal(7, _app.Data.GetGradingCriterias(course).Count);
    }

    [Fact]
    public async Task DatabaseIsEncryptedAndDecrypted()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Physik", "#ff388e3c", GradingSystemEnum.Germany1To6);
        var student = await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);
        await _app.Commands.AddEmail(student.id, "Anna", "anna@example.org");

        // The checks below read the file through a plain SQLite connection. Encrypted fields must
        // not appear there, while the data layer still returns the plain values.
        await _app.Data.EncryptDatabase();

        Assert.True(_app.Data.IsEncrypted());
        Assert.DoesNotContain("Meyer", StoredTexts());
        Assert.DoesNotContain("anna@example.org", StoredTexts());
        Assert.Equal("Meyer", _app.Data.GetStudent(student.id).lastName);
        // A change made while the database is encrypted must also be stored encrypted.
        await _app.Commands.ChangeAddress(student.id, "Ring 2");
        Assert.DoesNotContain("Ring 2", StoredTexts());
        Assert.Equal("anna@example.org", Assert.Single(_app.Data.GetContacts(student)).contactContent);

        await _app.Data.DecryptDatabase();

        Assert.False(_app.Data.IsEncrypted());
        Assert.Contains("Meyer", StoredTexts());
        Assert.Contains("Ring 2", StoredTexts());
        Assert.Contains("anna@example.org", StoredTexts());
    }

    // The texts as the file holds them.
    List<string> StoredTexts()
    {
        using var connection = new SQLiteConnection(DbPath);
        // UNION ALL keeps duplicates and returns the three columns as one list of strings.
        return connection.QueryScalars<string>("SELECT lastName FROM Student UNION ALL SELECT address FROM Student UNION ALL SELECT contactContent FROM Contact");
    }

    [Fact]
    public async Task DemoDataIsCreatedAndRemoved()
    {
        await _app.Start();

        await _app.Get<IDemoDataService>().CreateDemoData();

        var courses = _app.Data.GetCourses(false, false);
        Assert.Equal(6, courses.Count);
        Assert.Equal(18, _app.Data.GetStudents(courses.Single(c => c.title == "Deutsch 6.1")).Count);
        Assert.All(courses, course => Assert.True(_app.Data.GetStudents(course).Count >= 18));

        await _app.Data.DeleteDatabase();

        Assert.Empty(_app.Data.GetCourses(true, true));
        Assert.Empty(_app.Data.GetStudents(""));
        Assert.True(_app.Get<ITeacherStudioSettingsService>().DatabaseHasBeenDeleted);
        // Starting again after the delete must not bring any data back.
        await _app.Start();
        Assert.Empty(_app.Data.GetCourses(true, true));
    }
}
