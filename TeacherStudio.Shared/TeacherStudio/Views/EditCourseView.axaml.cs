using Avalonia.Controls;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

public partial class EditCourseView : UserControl
{
    public EditCourseView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is EditCourseViewModel editCourse)
            ColorBox.SelectedItem = editCourse.CourseColors.FirstOrDefault(color => color.ColorString() == editCourse.Color);
    }

    // The view model keeps the colour as its string; the list offers the CourseColor values.
    private void ColorBox_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (DataContext is EditCourseViewModel editCourse && ColorBox.SelectedItem is CourseColor color)
            editCourse.Color = color.ColorString();
    }
}
