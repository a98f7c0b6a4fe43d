using Avalonia.Controls;
using Avalonia.Interactivity;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using TeacherStudio.Services;

namespace TeacherStudio.Views;

/// <summary>
/// Shows the course document ShowPrintPreviewCommand built and saves it; the navigation parameter
/// is the document and the file name joined by "___".
/// </summary>
public partial class CoursePrintPreviewView : UserControl, IPage
{
    private string _document;
    private string _fileName;

    public CoursePrintPreviewView()
    {
        InitializeComponent();
    }

    public Task Init(object parameter)
    {
        // The file name follows the last "___"; the document's remarks may hold "___" themselves.
        var text = parameter.ToString()!;
        var separator = text.LastIndexOf("___", StringComparison.Ordinal);
        _document = text[..separator];
        _fileName = text[(separator + 3)..];
        FileNameText.Text = _fileName;
        WebView.Html = _document;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Nothing is written when the user cancels the picker.
    /// </summary>
    public async Task Save()
    {
        IFileSavePicker savePicker = IoC.GetService<IFileSavePickerService>().CreateFileSavePicker();
        savePicker.FileTypeChoices.Add("HTML", new List<string> { ".html" });
        savePicker.DefaultFileExtension = ".html";
        savePicker.SuggestedFileName = _fileName;
        using var file = await savePicker.PickSaveFileAsync();
        if (file != null)
        {
            await file.WriteTextAsync(_document);
        }
    }

    private async void SaveButton_OnClick(object? sender, RoutedEventArgs e)
    {
        await Save();
    }
}
