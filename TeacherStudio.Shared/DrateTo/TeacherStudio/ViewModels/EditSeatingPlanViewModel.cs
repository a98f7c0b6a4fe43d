using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.Models.Factories;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The seating plan editor of a course: the students without a seat on one side, the seats in rows
/// and columns on the other. A student is chosen first, then the seat; each change is stored at once.
/// </summary>
public class EditSeatingPlanViewModel : ObservableObject
{
    // The plan is at least this wide and this deep, and one row deeper than the students need.
    private const int MinColumns = 6;
    private const int MinRows = 4;

    private readonly IDataService _dataService;
    private readonly IModelFactory _modelFactory;
    private readonly INavigationService _navigationService;
    private readonly IContentDialogService _contentDialogService;
    private readonly IRequestScopeFactory _requestScopeFactory;

    private Course _course;
    private List<Seat> _seats;
    private Dictionary<int, CourseMembership> _memberships;
    private StudentViewModel? _selectedStudent;
    private RelayCommand<SeatViewModel>? _seatStudentCommand;
    private RelayCommand? _unseatStudentCommand;
    private RelayCommand? _doneCommand;

    public EditSeatingPlanViewModel(IDataService dataService, IModelFactory modelFactory, INavigationService navigationService, IContentDialogService contentDialogService, IRequestScopeFactory requestScopeFactory)
    {
        _dataService = dataService;
        _modelFactory = modelFactory;
        _navigationService = navigationService;
        _contentDialogService = contentDialogService;
        _requestScopeFactory = requestScopeFactory;
    }

    public void Init(int courseId)
    {
        _course = _dataService.GetCourse(courseId);
        Students = _dataService.GetStudents(_course).Select(_requestScopeFactory.CreateStudent).OrderBy(student => student.DisplayName).ToList();
        _memberships = Students.ToDictionary(student => student.Student.id, student => _dataService.GetCourseMembership(_course, student.Student));
        _seats = _dataService.GetSeats(_course);

        var placed = Students.Select(student => (student, seat: GetSeat(student)))
            .Where(pair => pair.seat?.column != null && pair.seat.row != null).ToList();
        Columns = Math.Max(MinColumns, placed.Select(pair => pair.seat!.column!.Value + 1).DefaultIfEmpty(0).Max());
        var rows = Math.Max(MinRows, Math.Max((Students.Count + Columns - 1) / Columns + 1, placed.Select(pair => pair.seat!.row!.Value + 1).DefaultIfEmpty(0).Max()));
        Seats = Enumerable.Range(0, rows).SelectMany(row => Enumerable.Range(0, Columns).Select(column => new SeatViewModel
        {
            Column = column,
            Row = row,
            Student = placed.FirstOrDefault(pair => pair.seat!.column == column && pair.seat.row == row).student
        })).ToList();
        UnseatedStudents = new ObservableCollection<StudentViewModel>(Students.Where(student => Seats.All(seat => seat.Student != student)));
    }

    public string Title => _course.title;

    public List<StudentViewModel> Students { get; private set; }

    public bool HasNoStudents => Students.Count == 0;

    public ObservableCollection<StudentViewModel> UnseatedStudents { get; private set; }

    /// <summary>
    /// The seats row by row, Columns to a row.
    /// </summary>
    public List<SeatViewModel> Seats { get; private set; }

    public int Columns { get; private set; }

    /// <summary>
    /// The student the next seat is for, chosen from the unseated students or on a seat.
    /// </summary>
    public StudentViewModel? SelectedStudent
    {
        get => _selectedStudent;
        set => SetProperty(ref _selectedStudent, value);
    }

    /// <summary>
    /// Seats the chosen student there; whoever sat there loses the seat. Without a chosen student
    /// the one on the seat is chosen, to be moved or unseated.
    /// </summary>
    public RelayCommand<SeatViewModel> SeatStudentCommand => _seatStudentCommand ??= new RelayCommand<SeatViewModel>(seat =>
    {
        if (SelectedStudent == null || seat.Student == SelectedStudent)
        {
            SelectedStudent = seat.Student == SelectedStudent ? null : seat.Student;
            return;
        }
        if (seat.Student != null)
        {
            Unseat(seat);
        }
        var student = SelectedStudent;
        var from = Seats.FirstOrDefault(other => other.Student == student);
        if (from != null)
            from.Student = null;
        else
            UnseatedStudents.Remove(student);
        seat.Student = student;
        Store(student, seat.Column, seat.Row);
        SelectedStudent = null;
    });

    public RelayCommand UnseatStudentCommand => _unseatStudentCommand ??= new RelayCommand(() =>
    {
        var seat = Seats.FirstOrDefault(seat => seat.Student != null && seat.Student == SelectedStudent);
        if (seat != null)
        {
            Unseat(seat);
        }
        SelectedStudent = null;
    });

    /// <summary>
    /// Leaves the editor; an empty or incomplete plan is shown only when the user wants to go on.
    /// </summary>
    public RelayCommand DoneCommand => _doneCommand ??= new RelayCommand(async () =>
    {
        if (Students.Count > 0 && UnseatedStudents.Count == Students.Count
            && await _contentDialogService.ShowConfirmationDialog(Resources.EmptySeatingPlanWarningTitle, Resources.EmptySeatingPlanWarningText, Resources.Yes, Resources.No) != DialogResult.Primary)
            return;
        if (UnseatedStudents.Count > 0 && UnseatedStudents.Count < Students.Count
            && await _contentDialogService.ShowConfirmationDialog(Resources.IncompleteSeatingPlanWarningTitle, Resources.IncompleteSeatingPlanWarningText, Resources.Yes, Resources.No) != DialogResult.Primary)
            return;
        await _navigationService.GoBack();
    });

    private void Unseat(SeatViewModel seat)
    {
        var student = seat.Student!;
        seat.Student = null;
        UnseatedStudents.Add(student);
        Store(student, null, null);
    }

    private Seat? GetSeat(StudentViewModel student) => _seats.FirstOrDefault(seat => seat.courseMembershipFK == _memberships[student.Student.id].id);

    /// <summary>
    /// No column and row leave the member's seat unplaced.
    /// </summary>
    private void Store(StudentViewModel student, int? column, int? row)
    {
        var seat = GetSeat(student);
        if (seat == null)
        {
            seat = _modelFactory.CreateSeatingPlan(_memberships[student.Student.id], column, row);
            _dataService.InsertObject(seat);
            _seats.Add(seat);
        }
        else
        {
            seat.column = column;
            seat.row = row;
            _dataService.UpdateObject(seat);
        }
    }
}
