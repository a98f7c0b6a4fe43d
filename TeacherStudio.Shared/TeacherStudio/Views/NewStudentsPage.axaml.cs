/*
 * Swaps the page content between students views as the size class changes, and passes navigation
 * parameters to the first wide view shown. Init stores the parameter and sets a one-shot flag that
 * InitNavigation clears.
 */
#nullable enable
using System;
using System.Threading.Tasks;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using TeacherStudio.Controls;
using TeacherStudio.Services;

namespace TeacherStudio.Views;

public partial class NewStudentsPage : ResponsiveUserControl, IPage
{
    private string? _navigationParams;
    private bool _firstNavigation;
    
    public NewStudentsPage()
    {
        InitializeComponent();
    }
    
    public async Task Init(object parameter)
    {
        // A non-string parameter becomes null.
        _navigationParams = parameter as string;
        _firstNavigation = true;
    }

    private Type GetWideStudentViewTypeForDevice()
    {
        // Phones keep LegacyStudentsView even when wide; other idioms get NewStudentsView.
        if (DeviceInfo.Current.Idiom == DeviceIdiom.Phone)
        {
            return typeof(LegacyStudentsView);
        }

        return typeof(NewStudentsView);
    }
    
    protected override void SizeChangedToLandscape()
    {
        if (TrySwitchToView(GetWideStudentViewTypeForDevice(), Content, out var view))
        {
            InitNavigation(view);
            Content = view;
        }
    }

    private async Task InitNavigation(object content)
    {
        // The flag clears after the first wide switch even if no NewStudentsView received the
        // parameter.
        if (_firstNavigation)
        {
            if (content is NewStudentsView NewStudentsView)
            {
                await NewStudentsView.Init(_navigationParams);
            }
        }
        _firstNavigation = false;
    }
    
    protected override void SizeChangedToWidescreen()
    {
        if (TrySwitchToView(GetWideStudentViewTypeForDevice(), Content, out var view))
        {
            InitNavigation(view);
            Content = view;
        }
    }

    protected override void SizeChangedToPortrait()
    {
        // Portrait skips InitNavigation, so the flag survives until a later wide switch.
        if (TrySwitchToView(typeof(LegacyStudentsView), Content, out var view))
        {
            Content = view;
        }
    }
}
