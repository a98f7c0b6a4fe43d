using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Selectable calendar entry; IsSelected raises change notification so a bound checkbox and the
/// view model stay in step.
/// </summary>
public class CalendarViewModel: ObservableObject
{
    private string _title;
    private string _id;
    private bool _isSelected;

    public CalendarViewModel(string title, string id, bool isSelected)
    {
        _title = title;
        _id = id;
        _isSelected = isSelected;

    }
    public string Title { get => _title; set => SetProperty(ref _title, value); }
    public string Id { get => _id; set => SetProperty(ref _id, value); }
    public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
}
