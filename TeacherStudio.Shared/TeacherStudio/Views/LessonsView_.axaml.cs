/*
 * When the control's data context becomes a student-in-course view model, awaits that model's
 * attendance load, then fills the remark-status list with only the statuses that have an icon.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ViewModels;
using System;
using System.Linq;

namespace TeacherStudio.Views;

public partial class LessonsView : UserControl
{
    public LessonsView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private StudentInCourseViewModel? StudentInCourse => DataContext as StudentInCourseViewModel;

    private async void OnDataContextChanged(object? sender, EventArgs e)
    {
        // Any other data context, including null, leaves the list's current items unchanged.
        if (DataContext is StudentInCourseViewModel)
        {
            await StudentInCourse?.LoadAttendances();
            var remarkStatuses = StudentInCourse?.RemarkStatuus?.Where(remarkStatus =>
                remarkStatus.HasIcon).ToList();

            // Stays null when the model has no remark statuses.
            RemarkStatusesItemsControl.ItemsSource = remarkStatuses;
        }
    }
}
