using Avalonia.Controls;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

/// <summary>
/// The feedback part of the settings' about tab, over the app's one FeedbackViewModel.
/// </summary>
public partial class FeedbackView : UserControl
{
    public FeedbackView()
    {
        InitializeComponent();
        DataContext = IoC.GetService<FeedbackViewModel>();
    }
}
