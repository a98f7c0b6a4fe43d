/*
 * Code-behind for a data grid that shows per-student performance: it takes the
 * students-performance view model from the DataContext, loads its students and rebuilds the grid's
 * columns to match. A DataContext change leads to UpdateDataContext, then LoadStudents(true), then
 * UpdateColumns. While the view is loaded it listens for messenger messages that recalculate,
 * reload or batch-grade through the same view model. Unloading drops every registration and sets a
 * flag, so the next load rebuilds the whole table. Column order is fixed: student image, display
 * name, six count columns, then one column for each grade or remark-status header item.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.Enums;
using DrateTo.Helpers;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using TeacherStudio.CrossPlatform.Helpers;

namespace TeacherStudio.Views;
using Avalonia = global::Avalonia;

public partial class CourseDetailStudentsPerformanceView : UserControl
{
    private CommunityToolkit.Mvvm.ComponentModel.ObservableObject _term = null;

    public CourseDetailStudentsPerformanceView()
    {
        InitializeComponent();
        this.DataContextChanged += CourseDetailStudentsPerformanceView_DataContextChanged;
    }

    /// <summary>
    /// Set only in OnUnloaded and cleared on every load, so the first load skips the recalculation
    /// and the DataContext change handler does the initial fill.
    /// </summary>
    private bool _hasBeenInitializedButUnloaded = false;
    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        if (_hasBeenInitializedButUnloaded)
        {
            // Started without awaiting, so the message registrations below happen before the
            // reload finishes.
            RecalculateAllGrades();
        }
        _hasBeenInitializedButUnloaded = false;

        // Each registration is keyed by this view and removed by UnregisterAll in OnUnloaded. The
        // messenger rejects a second registration of the same message type for the same recipient,
        // so every load must be paired with an unload. Handlers run only while the view is loaded.
        WeakReferenceMessenger.Default.Register<AttendanceChangedMessage>(this, (r, m) => AttendanceChangedMessageReceived(m));
        WeakReferenceMessenger.Default.Register<RecalculateGradesMessage>(this, (r, m) => RecalculateGradesMessageReceived(m));
        WeakReferenceMessenger.Default.Register<ShowAllGradesChangedMessage>(this, (r, m) => ShowAllGradesChangedMessageReceived(m));
        WeakReferenceMessenger.Default.Register<ToggleShowGradesTableMessage>(this, (r, m) => ToggleShowGradesTableMessageReceived(m));
        WeakReferenceMessenger.Default.Register<ReloadTableRowStudentGradesMessage>(this, (r, m) => ReloadTableRowStudentGradesMessageReceived(m));
        WeakReferenceMessenger.Default.Register<StartBatchGradingMessage>(this, (r, m) => StartBatchGradingMessageReceived(m));
    }



    private async void AttendanceChangedMessageReceived(AttendanceChangedMessage msg)
    {
        await StudentsPerformance.AttendanceChanged(msg);
    }
    private async void RecalculateGradesMessageReceived(RecalculateGradesMessage msg)
    {
        await RecalculateAllGrades();
    }
    /// <summary>
    /// Existing cells are reloaded only once SortedStudents has been filled. The students are then
    /// reloaded and the columns rebuilt, because the header items drive which grade columns exist.
    /// </summary>
    private async Task RecalculateAllGrades()
    {
        if (StudentsPerformance.SortedStudents != null)
        {
            StudentsPerformance.ReloadCells();
        }
        await StudentsPerformance.LoadStudents(true);
        await UpdateColumns();
    }

    private void ToggleShowGradesTableMessageReceived(ToggleShowGradesTableMessage msg)
    {
    }
    private async void ShowAllGradesChangedMessageReceived(ShowAllGradesChangedMessage msg)
    {
        if (this.DataContext == null)
            return;

        // Force lets a sender rebuild headers, cells and columns even before any students are
        // loaded.
        if (StudentsPerformance.SortedStudents != null || msg.Force)
        {
            StudentsPerformance.LoadHeaderCells();
            StudentsPerformance.ReloadCells();
            await UpdateColumns();
        }
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        base.OnUnloaded(e);
        WeakReferenceMessenger.Default.UnregisterAll(this);
        _hasBeenInitializedButUnloaded = true;
    }

    private async void StartBatchGradingMessageReceived(StartBatchGradingMessage msg)
    {
        await StudentsPerformance.PerformBatchGrading(msg.Course, msg.GradingCriteria);
    }

    private async void ReloadTableRowStudentGradesMessageReceived(ReloadTableRowStudentGradesMessage msg)
    {
        // Refreshes one student's row in place without rebuilding the columns.
        StudentsPerformance.UpdateStudentGrades(msg.Student);
    }
    private async void GradeChangedMessageReceived(GradeViewModel msg)
    {
        await RecalculateAllGrades();
    }

    /// <summary>
    /// Null when there is no DataContext or it is of another type, and callers such as
    /// UpdateDataContext and UpdateColumns test for that. A CourseViewModel context throws
    /// NotSupportedException instead of returning null.
    /// </summary>
    public StudentsPerformanceViewModel StudentsPerformance
    {
        get
        {
            if (this.DataContext == null)
                return null;
            if (this.DataContext is CourseViewModel)
                throw new NotSupportedException("Ergibt das echt Sinn?");
            if (this.DataContext is CourseDetailTermViewModel term)
                return term.StudentsPerformance;
            return null;
        }
    }

    /// <summary>
    /// _term becomes null when the DataContext is not an ObservableObject. Loading and column
    /// building happen only when the context yields a students-performance view model.
    /// </summary>
    private async Task UpdateDataContext()
    {
        if (this.DataContext != null)
        {
            _term = this.DataContext as CommunityToolkit.Mvvm.ComponentModel.ObservableObject;
            var studentsPerformance = this.StudentsPerformance;
            if (studentsPerformance != null)
            {
                await studentsPerformance.LoadStudents(true);
                await UpdateColumns();
            }
        }
    }

    /// <summary>
    /// Rebuilds every column from scratch. A fixed column whose template resource is missing is
    /// skipped, and the dynamic columns are added only when both cell templates are found.
    /// </summary>
    private async Task UpdateColumns()
    {
        var studentsPerformance = this.StudentsPerformance;
        if (studentsPerformance != null)
        {
            // Clearing first keeps repeated calls, such as one per message, from stacking
            // duplicate columns.
            StudentsPerformanceDataGrid.Columns.Clear();

            if (StudentsPerformanceDataGrid.Resources.TryGetResource("StudentImageDataTemplate",null, out var image))
            {
                // The `as` cast yields a null CellTemplate if the resource is not a DataTemplate.
                var column = new DataGridTemplateColumn()
                {
                    Header = DrateTo.TeacherStudio.Localization.Resources.Student,
                    HeaderTemplate = this.TextHeaderTemplate,
                    CellTemplate = image as Avalonia.Markup.Xaml.Templates.DataTemplate
                };
                StudentsPerformanceDataGrid.Columns.Add(column);
            }


            // This column sets only a HeaderTemplate and no Header text.
            if (StudentsPerformanceDataGrid.Resources.TryGetResource("DisplayNameHeaderTemplate", null, out var name))
            {
                var column = new DataGridTemplateColumn()
                {
                    HeaderTemplate = this.TextHeaderTemplate,
                    CellTemplate = name as Avalonia.Markup.Xaml.Templates.DataTemplate
                };
                StudentsPerformanceDataGrid.Columns.Add(column);
            }


            // Each count column binds to a string property on the row item, named by the second
            // argument.
            AddTextColumn(DrateTo.TeacherStudio.Localization.Resources.RemarksMissingNoExcuse, "MissingNoExcuseCountString");
            AddTextColumn(DrateTo.TeacherStudio.Localization.Resources.RemarksExcused, "MissingWithExcuseCountString");
            AddTextColumn(DrateTo.TeacherStudio.Localization.Resources.RemarksLate, "LateCountString");
            AddTextColumn(DrateTo.TeacherStudio.Localization.Resources.RemarksExcusedLate, "LateExcusedCountString");

            AddTextColumn(DrateTo.TeacherStudio.Localization.Resources.RemarksNoHomework, "NoHomeworkCountString");
            AddTextColumn(DrateTo.TeacherStudio.Localization.Resources.RemarksNoMaterial, "NoMaterialCountString");

            if (StudentsPerformanceDataGrid.Resources.TryGetResource("StudentPerformanceGradeCellTemplate", null, out var cellResource))
            {
                if (StudentsPerformanceDataGrid.Resources.TryGetResource("StudentPerformanceRemarkStatusCellTemplate", null, out var remark))
                {
                    // Header items are read from index 6 on, and CellIndex is shifted back by 6.
                    // For example, the item at index 8 gets CellIndex 2. Items of any type other
                    // than Grade or RemarkStatus get no column.
                    for (int i = 6; i < studentsPerformance.HeaderItems.Count; i++)
                    {
                        var item = studentsPerformance.HeaderItems[i];
                        if (item.Type == StudentPerformanceCellType.Grade)
                        {
                            var column = new DataGridCellTemplateColumn()
                            {
                                Header = item,
                                HeaderTemplate = this.GradeHeaderTemplate,
                                CellTemplate = cellResource as Avalonia.Markup.Xaml.Templates.DataTemplate,
                                CellIndex = (i - 6)
                            };
                            StudentsPerformanceDataGrid.Columns.Add(column);
                        }
                        if (item.Type == StudentPerformanceCellType.RemarkStatus)
                        {
                            // Remark-status columns appear only when there is at least one
                            // student. SortedStudents must be non-null here, because Any throws on
                            // a null source.
                            if (studentsPerformance.SortedStudents.Any())
                            {
                                var column = new DataGridCellTemplateColumn()
                                {
                                    Header = item,
                                    HeaderTemplate = this.RemarkStatusHeaderTemplate,
                                    CellTemplate = remark as Avalonia.Markup.Xaml.Templates.DataTemplate,
                                    CellIndex = (i - 6)
                                };
                                StudentsPerformanceDataGrid.Columns.Add(column);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the reload without awaiting it, so the event returns before students and columns are
    /// ready.
    /// </summary>
    private async void CourseDetailStudentsPerformanceView_DataContextChanged(object sender, EventArgs e)
    {
        UpdateDataContext();
    }

    #region DataGrid mit Term-Anzeige

    /// <summary>
    /// Header and cell templates are looked up once in the grid's resources and then cached.
    /// </summary>
    private global::Avalonia.Markup.Xaml.Templates.DataTemplate _textHeaderTemplate;
    private global::Avalonia.Markup.Xaml.Templates.DataTemplate _attendanceHeaderTemplate;
    private global::Avalonia.Markup.Xaml.Templates.DataTemplate _gradeHeaderTemplate;
    private global::Avalonia.Markup.Xaml.Templates.DataTemplate _remarkStatusHeaderTemplate;
    private global::Avalonia.Markup.Xaml.Templates.DataTemplate _attendanceCellTemplate;

    private global::Avalonia.Markup.Xaml.Templates.DataTemplate TextHeaderTemplate
    {
        get
        {
            // Null serves as the "not cached" marker, so a missing resource is looked up again on
            // every access and the property keeps returning null.
            if (_textHeaderTemplate == null)
            {
                if (StudentsPerformanceDataGrid.Resources.TryGetResource("TextHeaderTemplate", null, out var res))
                    _textHeaderTemplate = res as global::Avalonia.Markup.Xaml.Templates.DataTemplate;
            }
            return _textHeaderTemplate;
        }
    }

    private global::Avalonia.Markup.Xaml.Templates.DataTemplate AttendanceHeaderTemplate
    {
        get
        {
            if (_attendanceHeaderTemplate == null)
            {
                if (StudentsPerformanceDataGrid.Resources.TryGetResource("AttendanceHeaderTemplate", null, out var res))
                    _attendanceHeaderTemplate = res as global::Avalonia.Markup.Xaml.Templates.DataTemplate;
            }
            return _attendanceHeaderTemplate;
        }
    }

    private global::Avalonia.Markup.Xaml.Templates.DataTemplate GradeHeaderTemplate
    {
        get
        {
            if (_gradeHeaderTemplate == null)
            {
                if (StudentsPerformanceDataGrid.Resources.TryGetResource("GradeHeaderTemplate", null, out var res))
                    _gradeHeaderTemplate = res as global::Avalonia.Markup.Xaml.Templates.DataTemplate;
            }
            return _gradeHeaderTemplate;
        }
    }

    private global::Avalonia.Markup.Xaml.Templates.DataTemplate RemarkStatusHeaderTemplate
    {
        get
        {
            if (_remarkStatusHeaderTemplate == null)
            {
                if (StudentsPerformanceDataGrid.Resources.TryGetResource("RemarkStatusHeaderTemplate", null, out var res))
                    _remarkStatusHeaderTemplate = res as global::Avalonia.Markup.Xaml.Templates.DataTemplate;
            }
            return _remarkStatusHeaderTemplate;
        }
    }

    private global::Avalonia.Markup.Xaml.Templates.DataTemplate AttendanceCellTemplate
    {
        get
        {
            if (_attendanceCellTemplate == null)
            {
                if (StudentsPerformanceDataGrid.Resources.TryGetResource("StudentPerformanceAttendanceCellTemplate", null, out var res))
                    _attendanceCellTemplate = res as global::Avalonia.Markup.Xaml.Templates.DataTemplate;
            }
            return _attendanceCellTemplate;
        }
    }

    /// <summary>
    /// The header string goes through the shared text header template, and the cell shows the bound
    /// property of each row's item as text.
    /// </summary>
    private void AddTextColumn(string header, string bindingPath)
    {
        var column = new DataGridTextColumn()
        {
            Header = header,
            Binding = new Avalonia.Data.Binding(bindingPath),
            HeaderTemplate = this.TextHeaderTemplate
        };
        StudentsPerformanceDataGrid.Columns.Add(column);
    }

    /// <summary>
    /// Builds a template column whose header and cells use the attendance templates. Either
    /// template may be null if its resource is absent.
    /// </summary>
    private void AddAttendanceColumn(object header)
    {
        var column = new DataGridTemplateColumn()
        {
            Header = header,
            HeaderTemplate = this.AttendanceHeaderTemplate,
            CellTemplate = this.AttendanceCellTemplate
        };
        StudentsPerformanceDataGrid.Columns.Add(column);
    }

    #endregion

    /// <summary>
    /// Tapping a row's avatar runs that student's ShowCommand. Nothing happens when the avatar's
    /// DataContext is not a StudentPerformanceViewModel.
    /// </summary>
    private void Avatar_OnTapped(object sender, TappedEventArgs e)
    {
        if (sender is Controls.AvatarControl control)
        {
            if (control.DataContext is StudentPerformanceViewModel vm)
                vm.ShowCommand.Execute(null);
        }
    }

    /// <summary>
    /// Same action as Avatar_OnTapped, but for any tapped control whose DataContext is a student
    /// row.
    /// </summary>
    private void InputElement_OnTapped(object sender, TappedEventArgs e)
    {
        if (sender is Control control)
        {
            if (control.DataContext is StudentPerformanceViewModel vm)
                vm.ShowCommand.Execute(null);
        }
    }
}
