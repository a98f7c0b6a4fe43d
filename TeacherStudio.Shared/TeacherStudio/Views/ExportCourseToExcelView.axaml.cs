/*
 * Avalonia user control whose constructor only loads its paired XAML layout.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace TeacherStudio.Views;

public partial class ExportCourseToExcelView : UserControl
{
    public ExportCourseToExcelView()
    {
        InitializeComponent();
    }
}
