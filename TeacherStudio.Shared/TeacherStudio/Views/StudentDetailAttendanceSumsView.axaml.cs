/*
 * Avalonia user control whose code-behind only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class StudentDetailAttendanceSumsView : UserControl
{
    public StudentDetailAttendanceSumsView()
    {
        // Builds the controls declared in markup, so it must run first.
        InitializeComponent();
    }
}
