using ClosedXML.Excel;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Avalonia.Services;
using Xunit;

namespace TeacherStudio.Tests;

[Collection("HOME")]
public class ExcelTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    // The sheets as ExportCourseToExcelViewModel builds them (course book, attendance, grades
    // overview), through the calls it makes on the Excel service.
    [Fact]
    public async Task CourseIsExportedToAnExcelFile()
    {
        await _app.Start();
        // The date has no time part because the course book cell is read back with GetDateTime and
        // compared with it.
        var day = new DateTime(2026, 3, 2);
        var course = await _app.Commands.AddCourse("Physik", "#ff388e3c", GradingSystemEnum.Germany1To6);
        var anna = await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);
        var ben = await _app.Commands.AddNewStudentToCourse("Ben", "Schulz", course);
        var lesson = _app.Data.AddLesson(course, day);
        lesson.descriptionShort = "Optik";
        _app.Data.UpdateObject(lesson);
        _app.Data.InsertObject(new Attendance { appointmentFK = lesson.id, coursemembershipFK = _app.Data.GetCourseMembership(course, anna).id, attendancestatusFK = AttendanceStatusEnum.Missing.GetDBId() });
        // This is the last criterion of the default tree. The record is put straight under it.
        var criteria = _app.Data.GetGradingCriterias(course).Last();
        _app.Data.InsertObject(new GradingRecord { gradingcriteriaFK = criteria.id, coursemembershipFK = _app.Data.GetCourseMembership(course, ben).id, studentFk = ben.id, date = day, grade = 2 });
        // The students are sorted by first name, so attendance rows start at row 3 in a fixed
        // order. The first student is on row 3 and the second on row 4.
        var students = _app.Data.GetStudents(course).OrderBy(student => student.firstName).ToList();

        // The file is read back with ClosedXML, which opens .xlsx workbooks.
        var workbook = _app.Get<IExcelService>().CreateWorkbook(Resources.ExcelExportIncludeCourseBook, ExcelVersion.Excel2007);
        // CreateWorkbook already made this sheet, so this call must return it. Adding another
        // would break the three-sheet check.
        var courseBook = workbook.GetOrCreateWorksheet(Resources.ExcelExportIncludeCourseBook);
        courseBook.SetText(1, 1, Resources.CourseBookDate);
        // This header cell is read back with a text rotation of 90.
        courseBook.SetText(1, 2, Resources.CourseBookSinglePeriod, true);
        courseBook.SetVerticalAlignment(1, 2);
        courseBook.SetBold(1, 1, true);
        courseBook.SetDate(2, 1, lesson.firstDay);
        // The lesson made by AddLesson lasts 45 minutes, as the read-back expects.
        courseBook.SetNumber(2, 2, (lesson.endTime - lesson.startTime).TotalMinutes);
        courseBook.CenterHorizontal(2, 2);
        courseBook.SetText(2, 4, lesson.descriptionShort);
        courseBook.SetText(2, 6, "a) " + anna.firstName + " " + anna.lastName);
        courseBook.AutoFitColumns();

        var attendanceSheet = workbook.GetOrCreateWorksheet(Resources.Attendance);
        attendanceSheet.SetText(1, 1, course.title + " " + Resources.Attendance);
        attendanceSheet.SetBold(1, 1, true);
        attendanceSheet.SetVerticalAlignment(1, 3);
        attendanceSheet.SetDate(1, 3, lesson.firstDay);
        for (int i = 0; i < students.Count; i++)
        {
            attendanceSheet.SetText(i + 3, 1, students[i].firstName);
            attendanceSheet.SetText(i + 3, 2, students[i].lastName);
            var attendance = _app.Data.GetAttendance(course, students[i], lesson, false);
            if (attendance != null)
            {
                attendanceSheet.SetText(i + 3, 3, attendance.attendancestatusFK.GetAttendanceStatus().GetReportAcronym());
            }
            attendanceSheet.CenterHorizontal(i + 3, 3);
        }
        // AutoFitRow, IncreaseRowHeight and Merge take a zero-based row, so 0 here is row 1.
        attendanceSheet.AutoFitRow(0);
        attendanceSheet.IncreaseRowHeight(0, 20);
        attendanceSheet.SetText(students.Count + 4, 1, Resources.ReportAttendanceLegend);
        // With two students, the legend goes to row 6 and Merge(5) merges that same row. Cell (6,
        // 1) checks this.
        attendanceSheet.Merge(students.Count + 3);
        attendanceSheet.AutoFitColumns();

        var grades = workbook.GetOrCreateWorksheet(Resources.GradesOverview);
        grades.SetText(1, 1, course.title + " " + Resources.GradesOverview);
        grades.Merge(0);
        var record = Assert.Single(_app.Data.GetGradingRecords(criteria));
        grades.SetDate(2, 3, record.date);
        var grade = criteria.gradingsystemFK.GetGradingSystem().GetDisplayValue(criteria, _app.Data.GetGradingKey(criteria), record);
        // The grade row is the student's index plus 4. The graded student is at index 1, so the
        // grade goes on row 5, read back at (5, 3).
        grades.SetText(students.IndexOf(students.Single(student => student.id == record.studentFk)) + 4, 3, grade);
        // Palette slot 10 must be set before SetBackground refers to it by that index. The cell is
        // read back with this ARGB colour.
        workbook.SetPaletteColor(10, 255, 56, 142, 60);
        grades.SetBackground(workbook, 5, 3, 10);

        var file = Path.Combine(_app.Storage.Path, "Physik.xlsx");
        await workbook.Save(new MobileStorageFileWrapper(file));
        // The file is only read after the workbook has been saved and closed.
        workbook.Close();

        using var read = new XLWorkbook(file);
        Assert.Equal([Resources.ExcelExportIncludeCourseBook, Resources.Attendance, Resources.GradesOverview], read.Worksheets.Select(sheet => sheet.Name));
        var readBook = read.Worksheet(Resources.ExcelExportIncludeCourseBook);
        Assert.Equal((day, 45.0, "Optik", "a) Anna Meyer"), (readBook.Cell(2, 1).GetDateTime(), readBook.Cell(2, 2).GetDouble(), readBook.Cell(2, 4).GetString(), readBook.Cell(2, 6).GetString()));
        Assert.Equal(90, readBook.Cell(1, 2).Style.Alignment.TextRotation);
        var readAttendance = read.Worksheet(Resources.Attendance);
        Assert.Equal(("Anna", "Meyer", AttendanceStatusEnum.Missing.GetReportAcronym()), (readAttendance.Cell(3, 1).GetString(), readAttendance.Cell(3, 2).GetString(), readAttendance.Cell(3, 3).GetString()));
        // The second student has no attendance, so the status cell stays an empty string.
        Assert.Equal(("Ben", "Schulz", ""), (readAttendance.Cell(4, 1).GetString(), readAttendance.Cell(4, 2).GetString(), readAttendance.Cell(4, 3).GetString()));
        Assert.True(readAttendance.Cell(6, 1).IsMerged());
        var readGrades = read.Worksheet(Resources.GradesOverview);
        Assert.NotEmpty(grade);
        Assert.Equal((day, grade), (readGrades.Cell(2, 3).GetDateTime(), readGrades.Cell(5, 3).GetString()));
        Assert.Equal(XLColor.FromArgb(255, 56, 142, 60), readGrades.Cell(5, 3).Style.Fill.BackgroundColor);
        // "Show calculated Grades" adds the calculated grade in brackets, on the scale (position 2 is a 3).
        var calculated = _app.Get<IRequestScopeFactory>().CreateGrade(course, ben, criteria);
        Assert.Equal("3 (3.00)", calculated.DisplayGrade + " (" + calculated.DisplayRealGrade + ")");
    }
}
