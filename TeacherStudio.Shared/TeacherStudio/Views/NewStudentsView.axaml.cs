using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class NewStudentsView : UserControl
{
    public NewStudentsView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// navigationParams as StudentView takes them; null shows the list alone.
    /// </summary>
    public async Task Init(string? navigationParams)
    {
        await Students.Init(null!);
        if (navigationParams != null)
        {
            await Student.Init(navigationParams);
        }
    }
}
