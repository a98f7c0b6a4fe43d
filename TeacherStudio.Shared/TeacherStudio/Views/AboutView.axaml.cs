using System.Text.RegularExpressions;
using Avalonia.Controls;
using Avalonia.Media;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

public partial class AboutView : UserControl
{
    public AboutView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The markdown's few forms: a "#" line is a heading, a "[text](address)" line a link that runs
    /// OpenHyperlinkCommand, a "- " line a list entry, every other line text.
    /// </summary>
    protected override async void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is not AboutSettingsViewModel about)
        {
            return;
        }
        var lines = (await about.GetAllMarkdown()).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0);
        MarkdownPanel.Children.Clear();
        foreach (var line in lines)
        {
            var link = Regex.Match(line, @"^\[(.+)\]\((.+)\)$");
            MarkdownPanel.Children.Add(link.Success
                ? new HyperlinkButton { Content = link.Groups[1].Value, Command = about.OpenHyperlinkCommand, CommandParameter = link.Groups[2].Value }
                : line.StartsWith('#')
                    ? new TextBlock { Text = line.TrimStart('#', ' '), FontWeight = FontWeight.Bold, FontSize = 20 }
                    : new SelectableTextBlock { Text = line.StartsWith("- ") ? "• " + line[2..] : line, TextWrapping = TextWrapping.Wrap });
        }
    }
}
