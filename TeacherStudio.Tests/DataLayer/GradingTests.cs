using System.Globalization;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.Services;
using DrateTo.TeacherStudio.ViewModels;
using Xunit;

namespace TeacherStudio.Tests;

[Collection("HOME")]
public class GradingTests : IDisposable
{
    readonly DataLayerServices _app = new();
    readonly DateTime _day = new(2024, 3, 11);

    public void Dispose() => _app.Dispose();

    /// <summary>
    /// A new GradingDataService is built on every call, so the tree reflects the database at that
    /// moment. The tests call Tree again after adding a category.
    /// </summary>
    List<GradingCriteria> Tree(Course course) => new GradingDataService(_app.Data).GetCourseGradingTree(course).GradingCriterias;

    /// <summary>
    /// A new grade in the category, dated, and the student's grade (a scale position) in it.
    /// </summary>
    async Task<GradingCriteria> Grade(Course course, GradingCriteria category, CourseMembership membership, int grade, int gradingKeyId = -1, int maxPoints = -1)
    {
        // AddNewGradeAtDate makes a record for every member of the course. The helper only sets
        // the grade, so the membership must belong to this course. The last argument is the
        // weight.
        var gradingCriteria = await _app.Commands.AddNewGradeAtDate(category.id, "Test", course.id, _day, gradingKeyId, maxPoints, 1);
        var gradingRecord = _app.Data.GetGradingRecord(gradingCriteria, membership);
        gradingRecord.grade = grade;
        _app.Data.UpdateObject(gradingRecord);
        return gradingCriteria;
    }

    [Fact]
    public async Task DefaultTreeChildCategoryAndGradeAtADate()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Englisch 8c", "#ff4caf50", GradingSystemEnum.Germany1To6);
        var anna = await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);
        await _app.Commands.AddNewStudentToCourse("Ben", "Otto", course);

        var tree = Tree(course);
        Assert.Equal([Resources.FinalScore, Resources.Participation, Resources.WrittenExams, Resources.Tests, Resources.Homework, Resources.OralParticipation, Resources.Presentations],
            tree.Select(c => c.title));
        // The list is ordered by level, not depth first. Both level-1 categories come before the
        // level-2 ones, and the new level-2 category appears at the end.
        Assert.Equal([0, 1, 1, 2, 2, 2, 2], tree.Select(c => c.Level));
        Assert.All(tree, c => Assert.True(c.isCategory));

        // The last argument is the weight, checked below as 3.
        var category = await _app.Commands.AddGradingCategory(course.id, tree[2].id, "Klausuren", "zwei im Halbjahr", 3);
        Assert.Equal((3, tree[2].id, true), (category.weight, category.gradingcriteriaFK, category.isCategory));
        Assert.Equal(("Klausuren", 2), (Tree(course).Last().title, Tree(course).Last().Level));

        var exam = await _app.Commands.AddNewGradeAtDate(category.id, "Klausur 1", course.id, _day, -1, -1, 2);
        Assert.Equal(("Klausur 1", 2, false, GradingSystemEnum.Germany1To6), (exam.title, exam.weight, exam.isCategory, exam.gradingsystemFK.GetGradingSystem()));
        var records = _app.Data.GetGradingRecords(exam);
        Assert.Equal(2, records.Count);
        // Every student of the course gets a record dated at the given day, with no grade and no
        // attendance yet.
        Assert.All(records, r => Assert.Equal((_day, (int?)null, (int?)null), (r.date, r.attendanceFK, r.grade)));

        var record = _app.Data.GetGradingRecord(exam, _app.Data.GetCourseMembership(course, anna));
        Assert.Equal("nachgeschrieben", (await _app.Commands.ChangeGradeRemark(record.id, "nachgeschrieben")).remark);
        Assert.Equal("nachgeschrieben", _app.Data.GetGradingRecord(exam, _app.Data.GetCourseMembership(course, anna)).remark);
    }

    [Fact]
    public async Task GradeForALessonAndBatchGrading()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Französisch", "#ff9c27b0", GradingSystemEnum.Germany1To6);
        var anna = await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);
        var ben = await _app.Commands.AddNewStudentToCourse("Ben", "Otto", course);
        var lesson = _app.Data.AddLesson(course, _day);
        // 0 means the student has no attendance in the lesson yet. One is made and marked missing.
        await _app.Commands.UpdateAttendance(_app.Data.GetCourseMembership(course, ben).id, lesson.id, 0, AttendanceStatusEnum.Missing);

        // Everyone is graded but the missing student.
        var result = _app.Data.AddNewGrade(Tree(course)[3].id, "Vokabeltest", lesson.id, [], course.id, false);
        // Even with an empty student list there is exactly one record, because the missing student
        // is left out.
        Assert.True(result.Graded);
        var record = Assert.Single(_app.Data.GetGradingRecords(result.GradingCriteria));
        var attendance = _app.Data.GetAttendance(course, anna, lesson, false);
        Assert.Equal((anna.id, attendance.id, _day), (record.studentFk, record.attendanceFK, record.date));
        Assert.True(_app.Data.HasBeenExaminedInThisLesson(result.GradingCriteria, attendance));

        // Batch grading finds Anna's record in her lesson and makes Ben one.
        var batch = await _app.Commands.PrepareBatchGrading(course.id, result.GradingCriteria.id, [anna.id, ben.id]);
        var annas = batch.Single(s => s.Student.id == anna.id);
        Assert.Equal((record.id, lesson.id, attendance.id), (annas.GradingRecord.id, annas.Appointment.id, annas.Attendance.id));
        var bens = batch.Single(s => s.Student.id == ben.id);
        // The student without a record in the lesson gets one dated today, not on the lesson day,
        // and with no lesson.
        Assert.Equal((DateTime.Today, (Appointment)null), (bens.GradingRecord.date, bens.Appointment));
        Assert.NotNull(_app.Data.GetGradingRecord(result.GradingCriteria, _app.Data.GetCourseMembership(course, ben)));

        // A student who joins later is graded in the next lesson.
        var carl = await _app.Commands.AddNewStudentToCourse("Carl", "Park", course);
        var next = _app.Data.AddLesson(course, _day.AddDays(7));
        // ContinueGrade returns true when it grades. The new record takes the next lesson's date
        // and the attendance in it.
        Assert.True(await _app.Commands.ContinueGrade(result.GradingCriteria.id, next.id, [carl.id], course.id, false));
        var carls = _app.Data.GetGradingRecord(result.GradingCriteria, _app.Data.GetCourseMembership(course, carl));
        Assert.Equal((_day.AddDays(7), _app.Data.GetAttendance(course, carl, next, false).id), (carls.date, carls.attendanceFK));
    }

    [Fact]
    public async Task GradingKeysTurnPointsAndPercentIntoGrades()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Physik", "#ff607d8b", GradingSystemEnum.Germany1To6);
        var membership = _app.Data.GetCourseMembership(course, await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course));
        var points = new GradingKey { courseFK = course.id, name = "Klassenarbeit", maxPoints = 20 };
        var percent = new GradingKey { courseFK = course.id, name = "Prozent", usePercent = true };
        _app.Data.InsertObject(points);
        _app.Data.InsertObject(percent);
        var tests = Tree(course)[3];
        var calculation = new GradeCalculationService();
        // The key and record are read again on each call, so the maximum changed below shows in
        // the next call.
        string Display(GradingCriteria c) => calculation.GetDirectDisplayGradeOfGradingRecord(GradingSystemEnum.Germany1To6, c, _app.Data.GetGradingKey(c), _app.Data.GetGradingRecord(c, membership));

        // 15 of 20 points: 0.25 * 5 steps = 1.25, grade 2. Of 40 points: 0.625 * 5 = 3.125, grade 4.
        var ofKey = await Grade(course, tests, membership, 15, points.id, 20);
        var of40 = await Grade(course, tests, membership, 15, points.id, 40);
        // 90 %: 0.1 * 5 = 0.5, rounded to grade 2.
        var ofPercent = await Grade(course, tests, membership, 90, percent.id);
        // A maximum equal to the key's own is stored as null. Only a differing maximum, 40, is
        // kept on the grade.
        Assert.Equal((null, 40), (ofKey.gradingKeyMaxPoints, of40.gradingKeyMaxPoints));
        Assert.Equal(("2", "4", "2"), (Display(ofKey), Display(of40), Display(ofPercent)));

        // 15 of 30 points: 0.5 * 5 = 2.5, grade 4.
        points.maxPoints = 30;
        _app.Data.UpdateObject(points);
        // The first grade holds no maximum of its own, so it follows the key's new 30.
        Assert.Equal("4", Display(ofKey));

        // Deleting the key also deletes the grades made with it and their records. The percent
        // grade stays.
        await _app.Commands.DeleteGradingKey(points.id);
        Assert.Equal(["Prozent"], _app.Data.GetGradingKeys(course).Select(k => k.name));
        Assert.DoesNotContain(_app.Data.GetGradingCriterias(course), c => c.id == ofKey.id || c.id == of40.id);
        Assert.Empty(_app.Data.GetGradingRecords(ofKey));
        Assert.Equal("2", Display(ofPercent));
    }

    [Fact]
    public async Task FinalGradeIsTheWeightedAverageRoundedAsTheSettingsSay()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Chemie", "#ff795548", GradingSystemEnum.Germany1To6);
        var anna = await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);
        var ben = await _app.Commands.AddNewStudentToCourse("Ben", "Otto", course);
        var membership = _app.Data.GetCourseMembership(course, anna);
        var tree = Tree(course);
        var (final, written, tests, homework) = (tree[0], tree[2], tree[3], tree[4]);
        // The project is a weight-2 category directly under the final score, beside the two
        // default children.
        var project = await _app.Commands.AddGradingCategory(course.id, final.id, "Projekt", "", 2);
        // Positions: 0 is grade 1. Tests (1 + 3) / 2 = 2, homework 0, so participation (2 + 0) / 2 = 1;
        // written exams 2; project (1 + 2) / 2 = 1.5 with weight 2: final (1 + 2 + 2 * 1.5) / 4 = 1.5.
        await Grade(course, tests, membership, 1);
        await Grade(course, tests, membership, 3);
        await Grade(course, homework, membership, 0);
        await Grade(course, written, membership, 2);
        await Grade(course, project, membership, 1);
        await Grade(course, project, membership, 2);
        var system = _app.Data.GetGradingSystem(course);
        double Final(GradeCalculationBehavior behavior, RoundingBehavior rounding) => system.GetEffectiveGrade(membership, final, _app.Data, behavior, rounding);

        Assert.Equal(1.5, Final(GradeCalculationBehavior.Exact, RoundingBehavior.Real), 9);
        var settings = _app.Get<ITeacherStudioSettingsService>();
        // Without favouring students, 1.5 rounds to position 2, shown as "3". With favouring, it
        // rounds to position 1, shown as "2".
        settings.FavorStudentsWhenRounding = false;
        Assert.Equal("3", system.GetDisplayValue(system.GetRoundedGrade(1.5, settings.GetRoundingBehavior())));
        settings.FavorStudentsWhenRounding = true;
        Assert.Equal("2", system.GetDisplayValue(system.GetRoundedGrade(1.5, settings.GetRoundingBehavior())));
        settings.FavorStudentsWhenRounding = false;
        // The same 1.5 on the 15-point scale shows "13" or "14", depending on the rounding.
        Assert.Equal(("13", "14"), (GradingSystemEnum.Germany15Points.GetDisplayValue(GradingSystemEnum.Germany15Points.GetRoundedGrade(1.5, RoundingBehavior.Real)),
            GradingSystemEnum.Germany15Points.GetDisplayValue(GradingSystemEnum.Germany15Points.GetRoundedGrade(1.5, RoundingBehavior.RealPreferBetterGrade))));

        // Every category rounded to a grade: project 1.5 gives 2, final (1 + 2 + 4) / 4 = 1.75 gives 2;
        // in the student's favour project 1, final (1 + 2 + 2) / 4 = 1.25 gives 1.
        Assert.Equal(2, Final(GradeCalculationBehavior.RoundGrade, RoundingBehavior.Real));
        Assert.Equal(1, Final(GradeCalculationBehavior.RoundGrade, RoundingBehavior.RealPreferBetterGrade));
        // Truncated: project 1, final (1 + 2 + 2) / 4 = 1.25 gives 1.
        Assert.Equal(1, Final(GradeCalculationBehavior.Trunc, RoundingBehavior.Real));
        // The exact format prints two decimals, and the rounded format prints none.
        Assert.Equal(("1.50", "2"), (string.Format(CultureInfo.InvariantCulture, GradeCalculationBehavior.Exact.GetGradeFormat(), 1.5),
            string.Format(CultureInfo.InvariantCulture, GradeCalculationBehavior.RoundGrade.GetGradeFormat(), 2.0)));

        // A grade given to the written exams (0) overwrites their calculated 2: final (1 + 0 + 3) / 4 = 1.
        _app.Data.InsertObject(new GradingRecord { gradingcriteriaFK = written.id, coursemembershipFK = membership.id, studentFk = anna.id, date = _day, grade = 0 });
        Assert.Equal(1, Final(GradeCalculationBehavior.Exact, RoundingBehavior.Real), 9);
        // GetCumulativeGrade still yields the calculated values: 2 for written exams and 1.5 for
        // the final score. GetEffectiveGrade, in contrast, now takes the direct 0.
        Assert.Equal(2, system.GetCumulativeGrade(membership, written, true, _app.Data, GradeCalculationBehavior.Exact, RoundingBehavior.Real, null), 9);
        Assert.Equal(1.5, system.GetCumulativeGrade(membership, final, false, _app.Data, GradeCalculationBehavior.Exact, RoundingBehavior.Real, null), 9);

        // A student without any grade gets double.MinValue, not 0, because 0 is a real position
        // (grade 1).
        Assert.Equal(double.MinValue, system.GetEffectiveGrade(_app.Data.GetCourseMembership(course, ben), final, _app.Data, GradeCalculationBehavior.Exact, RoundingBehavior.Real));
    }

    /// <summary>
    /// The grade dialog (ChooseGradeTemplate) of batch grading: the chosen grade is stored and is
    /// the final score the performance table shows.
    /// </summary>
    [Fact]
    public async Task GradeChosenInTheDialogIsTheFinalScore()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7a", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        var anna = await _app.Commands.AddNewStudentToCourse("Anna", "Berg", course);
        var quiz = await _app.Commands.AddNewGradeAtDate(Tree(course)[3].id, "Quiz", course.id, _day, -1, -1, 1);
        var factory = _app.Get<IRequestScopeFactory>();
        var student = Assert.Single(await _app.Commands.PrepareBatchGrading(course.id, quiz.id, [anna.id]));
        var grade = factory.CreateStudentInCourseAppointmentGrade(course, student.Appointment, student.Student, student.Attendance, student.GradingCriteria,
            student.GradingRecord, student.CourseMembership);
        // The six choices are shown as position plus one.
        Assert.Equal(["1", "2", "3", "4", "5", "6"], grade.GradesToChoose.Select(choice => choice.Title));

        // Choosing index 1 stores position 1, shown as "2". The final score computed from it shows
        // "2" as well.
        grade.ChooseGradeCommand.Execute(grade.GradesToChoose[1]);

        Assert.Equal("2", grade.DisplayGrade);
        Assert.Equal("2", factory.CreateGrade(course, anna, _app.Data.GetFinalScoreCriteria(course)).DisplayGrade);
    }

    /// <summary>
    /// The course table's category header "Add grade": the grade is stored under the category with the
    /// grading key chosen in its dialog; the final score's header offers no grade.
    /// </summary>
    [Fact]
    public async Task CategoryHeaderAddsAGradeWithTheChosenKey()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7a", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        var gradingKey = new GradingKey { courseFK = course.id, name = "KA 20P", maxPoints = 20 };
        _app.Data.InsertObject(gradingKey);
        var category = Tree(course).Last();
        var table = _app.Get<IRequestScopeFactory>().CreateStudentsPerformance(course);
        // HeaderItems is filled by LoadHeaderCells, so that call must run first.
        table.LoadHeaderCells();
        ((ShellStandIns)_app.Get<IContentDialogService>()).Answer = dialog =>
        {
            var addGrade = (AddGradeAtDateDialogViewModel)dialog;
            addGrade.SelectedGradingKey = addGrade.GradingKeys[1];
            addGrade.SaveNewGradeCommand.Execute(null);
            return true;
        };

        // The final score header has no menu entries, while a category header has exactly one.
        Assert.Empty(table.HeaderItems.Single(header => header.GradingCriteria?.id == Tree(course)[0].id).MenuItems);
        var addGradeEntry = Assert.Single(table.HeaderItems.Single(header => header.GradingCriteria?.id == category.id).MenuItems);
        // The command is awaited so that the dialog and the save finish before the checks.
        await ((CommunityToolkit.Mvvm.Input.IAsyncRelayCommand)addGradeEntry.Command).ExecuteAsync(null);

        var grade = Assert.Single(_app.Data.GetGradingCriterias(category));
        Assert.Equal(gradingKey.id, grade.gradingKeyFk);
        Assert.Equal(string.Format(Resources.NewGradeName, category.title), grade.title);
    }
}
