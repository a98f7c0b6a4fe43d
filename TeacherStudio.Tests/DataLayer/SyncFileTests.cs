using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using Xunit;

namespace TeacherStudio.Tests;

[Collection("HOME")]
public class SyncFileTests
{
    static readonly DateTime Day = new(2026, 3, 2);

    // Each app has its own settings id; the sync password is the same.
    static async Task<DataLayerServices> StartApp()
    {
        var app = await new DataLayerServices().Start();
        var settings = app.Get<ITeacherStudioSettingsService>();
        settings.SyncPassword = app.Get<IEncryptionService>().Encrypt(settings.Id, "geheim");
        return app;
    }

    // A course with two students, one lesson, Anna's attendance and Ben's grade.
    static async Task<Course> AddCourseWithData(DataLayerServices app, string title)
    {
        var course = await app.Commands.AddCourse(title, "#ff388e3c", GradingSystemEnum.Germany1To6);
        var anna = await app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);
        var ben = await app.Commands.AddNewStudentToCourse("Ben", "Schulz", course);
        var lesson = app.Data.AddLesson(course, Day);
        lesson.descriptionShort = "Optik";
        app.Data.UpdateObject(lesson);
        var annaInCourse = app.Data.GetCourseMembership(course, anna);
        // The attendance is inserted directly, with status Missing in its database form from
        // GetDBId.
        app.Data.InsertObject(new Attendance { appointmentFK = lesson.id, coursemembershipFK = annaInCourse.id, attendancestatusFK = AttendanceStatusEnum.Missing.GetDBId(), remark = "krank" });
        // AddCourse gives the course its grading criteria, and the grade goes to the last of them.
        var criteria = app.Data.GetGradingCriterias(course).Last();
        app.Data.InsertObject(new GradingRecord { gradingcriteriaFK = criteria.id, coursemembershipFK = app.Data.GetCourseMembership(course, ben).id, studentFk = ben.id, date = Day, grade = 2, remark = "gut" });
        return course;
    }

    // The sync file is written in one app and imported in a fresh one, as between two devices.
    static async Task<DataLayerServices> CarryOver(DataLayerServices source, bool anonymize)
    {
        var syncFile = await source.Get<IBackupService>().CreateSyncFile(anonymize, false);
        // An anonymised file gets the localised "Anonymized" word after an underscore, before the
        // ".tssync" extension.
        Assert.EndsWith((anonymize ? "_" + DrateTo.TeacherStudio.Localization.Resources.Anonymized : "") + ".tssync", syncFile.Name);
        var bytes = await File.ReadAllBytesAsync(syncFile.Path);
        // The source is disposed before the target starts, so the target receives nothing but the
        // copied bytes.
        source.Dispose();

        var target = await StartApp();
        // Extract is given a name inside the target's storage folder, so the file is placed there
        // first.
        await File.WriteAllBytesAsync(Path.Combine(target.Storage.Path, "received.tssync"), bytes);
        await target.Get<IBackupService>().Extract("received.tssync", false);
        return target;
    }

    [Fact]
    public async Task SyncFileCarriesTheDataIntoAFreshDatabase()
    {
        var source = await StartApp();
        await AddCourseWithData(source, "Physik");

        using var target = await CarryOver(source, false);

        var course = Assert.Single(target.Data.GetCourses(false, false));
        Assert.Equal("Physik", course.title);
        var students = target.Data.GetStudents(course).OrderBy(student => student.firstName).ToList();
        Assert.Equal(["Anna Meyer", "Ben Schulz"], students.Select(student => student.firstName + " " + student.lastName));
        var lesson = Assert.Single(target.Data.GetAppointments());
        Assert.Equal((Day, "Optik"), (lesson.firstDay, lesson.descriptionShort));
        // Students are sorted by first name, so index 0 is Anna and index 1 is Ben.
        var attendance = target.Data.GetAttendance(course, students[0], lesson, false);
        Assert.Equal((AttendanceStatusEnum.Missing.GetDBId(), "krank"), (attendance.attendancestatusFK, attendance.remark));
        var grade = Assert.Single(target.Data.GetGradingCriterias(course).SelectMany(target.Data.GetGradingRecords));
        Assert.Equal((students[1].id, 2, Day, "gut"), (grade.studentFk, grade.grade, grade.date, grade.remark));
    }

    [Fact]
    public async Task AnonymisedSyncFileLeavesOutNamesAndRemarks()
    {
        var source = await StartApp();
        await AddCourseWithData(source, "Physik");

        using var target = await CarryOver(source, true);

        var course = Assert.Single(target.Data.GetCourses(false, false));
        // Anonymising replaces first and last names with numbers. Order makes the check
        // independent of which student got which number.
        Assert.Equal(["0 0", "1 1"], target.Data.GetStudents(course).Select(student => student.firstName + " " + student.lastName).Order());
        var grade = Assert.Single(target.Data.GetGradingCriterias(course).SelectMany(target.Data.GetGradingRecords));
        // The grade survives, but the remark is dropped.
        Assert.Equal((2, null), (grade.grade, grade.remark));
    }

    [Fact]
    public async Task SyncFolderOfDataModel17IsUpgraded()
    {
        var source = await StartApp();
        var course = await AddCourseWithData(source, "Physik");
        var lesson = source.Data.GetAppointments().Single();
        var anna = source.Data.GetStudents(course).Single(student => student.firstName == "Anna");
        var criteria = source.Data.GetGradingCriterias(course).Last();
        var attendance = source.Data.GetAttendance(course, anna, lesson, false);
        // This extra grade is tied to Anna's attendance and has no date of its own. It is the
        // record the upgrade must fill in.
        source.Data.InsertObject(new GradingRecord { gradingcriteriaFK = criteria.id, coursemembershipFK = attendance.coursemembershipFK, attendanceFK = attendance.id, studentFk = anna.id, grade = 4 });
        var folder = await source.Data.CreateSyncFiles(false);
        source.Dispose();
        // Before data model 18, grading records had neither a date nor a student.
        var records = Path.Combine(folder.FullPath, "GradingRecord.json");
        // Each "date" and "studentFk" field is removed together with its trailing comma, as in a
        // data model 17 file. For example, {"id":3,"date":"2026-03-02T00:00:00","grade":4} becomes
        // {"id":3,"grade":4}.
        File.WriteAllLines(records, File.ReadAllLines(records).Select(line => System.Text.RegularExpressions.Regex.Replace(line, "\"(date|studentFk)\":[^,}]*,?", "")));

        using var target = await StartApp();
        // Version 17 in the metadata makes the restore run the upgrade to 18.
        Assert.True(await target.Data.RestoreFromSyncFolder(folder, new MetaData { protocolVersion = 1, datamodelVersion = 17 }));

        var read = target.Data.GetGradingCriterias(target.Data.GetCourses(false, false).Single()).SelectMany(target.Data.GetGradingRecords);
        // Only grade 4 is checked, which leaves out Ben's grade 2. The student and the lesson's
        // day must be recovered through the attendance.
        Assert.Equal([(anna.id, 4, Day)], read.Where(record => record.grade == 4).Select(record => (record.studentFk, record.grade.Value, record.date)));
        Assert.Equal(18, target.Data.DetermineDataModelVersion());
    }

    [Fact]
    public async Task AFailedImportIsReportedAndKeepsTheData()
    {
        var source = await StartApp();
        await source.Commands.AddCourse("Physik", "#ff388e3c", GradingSystemEnum.Germany1To6);
        var folder = await source.Data.CreateSyncFiles(false);
        source.Dispose();
        // An extra "{" line makes Course.json unreadable, so the restore must fail.
        File.AppendAllLines(Path.Combine(folder.FullPath, "Course.json"), ["{"]);

        using var target = await StartApp();
        await target.Commands.AddCourse("Kunst", "#ff388e3c", GradingSystemEnum.Germany1To6);
        // On failure the restore returns false and leaves the target's own course in place.
        Assert.False(await target.Data.RestoreFromSyncFolder(folder, new MetaData { protocolVersion = 1, datamodelVersion = 18 }));

        Assert.Equal(["Kunst"], target.Data.GetCourses(false, false).Select(course => course.title));
    }

    [Fact]
    public async Task ImportOfFiveCoursesIsCancelledWithoutLicence()
    {
        var source = await StartApp();
        foreach (var title in new[] { "Physik", "Chemie", "Biologie", "Mathematik", "Deutsch" })
        {
            await source.Commands.AddCourse(title, "#ff388e3c", GradingSystemEnum.Germany1To6);
        }
        var syncFile = await source.Get<IBackupService>().CreateSyncFile(false, false);
        var bytes = await File.ReadAllBytesAsync(syncFile.Path);
        source.Dispose();

        using var target = await StartApp();
        await target.Commands.AddCourse("Kunst", "#ff388e3c", GradingSystemEnum.Germany1To6);
        await File.WriteAllBytesAsync(Path.Combine(target.Storage.Path, "received.tssync"), bytes);
        await target.Get<IBackupService>().Extract("received.tssync", false);

        Assert.Equal(["Kunst"], target.Data.GetCourses(false, false).Select(course => course.title));
        Assert.Contains(((MacStandIns)target.Get<IMessageBoxService>()).Messages, message => message.EndsWith(DrateTo.TeacherStudio.Localization.Resources.SyncErrorNoLicense));
    }
}
