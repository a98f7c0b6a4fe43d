/*
 * Student item control whose constructor only loads its XAML-defined layout.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace TeacherStudio.Views;

public partial class StudentItemView : UserControl
{
    public StudentItemView()
    {
        InitializeComponent();
    }
}
