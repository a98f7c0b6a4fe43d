using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The seating plan shown in a lesson: the lesson's student rows on the seats of the course's plan,
/// as far as the plan reaches; students without a seat are not shown.
/// </summary>
public class LessonDetailSeatingPlanViewModel : ObservableObject
{
    private readonly IDataService _dataService;

    public LessonDetailSeatingPlanViewModel(IDataService dataService)
    {
        _dataService = dataService;
    }

    public void Init(Course course, List<LessonDetailStudentRowViewModel> students)
    {
        var placed = _dataService.GetSeats(course).Where(seat => seat.column != null && seat.row != null).ToList();
        var rows = students.Select(student => (student, membershipId: _dataService.GetCourseMembership(course, student.Lesson.Student)?.id))
            .Select(pair => (pair.student, seat: placed.FirstOrDefault(seat => seat.courseMembershipFK == pair.membershipId)))
            .Where(pair => pair.seat != null).ToList();
        Columns = Math.Max(1, rows.Select(pair => pair.seat!.column!.Value + 1).DefaultIfEmpty(0).Max());
        var rowCount = rows.Select(pair => pair.seat!.row!.Value + 1).DefaultIfEmpty(0).Max();
        Seats = Enumerable.Range(0, rowCount).SelectMany(row => Enumerable.Range(0, Columns).Select(column => new SeatViewModel
        {
            Column = column,
            Row = row,
            Lesson = rows.FirstOrDefault(pair => pair.seat!.column == column && pair.seat.row == row).student
        })).ToList();
    }

    /// <summary>
    /// The seats row by row, Columns to a row.
    /// </summary>
    public List<SeatViewModel> Seats { get; private set; }

    public int Columns { get; private set; }

    public bool HasNoSeats => Seats.Count == 0;
}
