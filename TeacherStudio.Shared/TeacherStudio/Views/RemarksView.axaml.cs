/*
 * Code-behind for a remarks screen that writes editor text back to the bound view model. Edits are
 * saved when an editor loses focus, when a SleepMessage arrives, and when the view unloads. Each
 * remark has two editor controls, a default one and an iOS one, and every save path uses
 * OperatingSystem.IsIOS() to pick which editor's text to read.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Controls;
using TeacherStudio.Extensions;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Input.TextInput;

namespace TeacherStudio.Views;

public partial class RemarksView : UserControl
{
    public RemarksView()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Both properties cast the same DataContext to different types, and each is null when the
    /// DataContext is not that type.
    /// </summary>
    private StudentInCourseViewModel? StudentInCourse =>
        this.DataContext as StudentInCourseViewModel;

    private StudentViewModel? Student =>
        this.DataContext as StudentViewModel;


    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // When the DataContext is not a StudentInCourseViewModel, the grid is rebuilt with two
        // rows: an auto-height heading in row 0 and the general remarks editor filling the rest in
        // row 1. Either editor reference may be null, so each one is placed only if it exists.
        if (this.DataContext is not StudentInCourseViewModel)
        {
            // Reset row definitions and positions when the data context is not a student in a course
            RemarksGrid.RowDefinitions.Clear();
            RemarksGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            RemarksGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
            GeneralRemarksTextBlock.SetValue(Grid.RowProperty, 0);
            RemarksEditorDefault?.SetValue(Grid.RowProperty, 1);
            RemarksEditoriOS?.SetValue(Grid.RowProperty, 1);
            
        }
        
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // Boilerplate needed for messaging to the underlying viewmodel
        WeakReferenceMessenger.Default.Register<SleepMessage>(this,
            (r, m) => { SleepMessageReceived(); });
    }

    private void SleepMessageReceived()
    {
        // A sleep message saves all pending edits.
        SaveRemarksChanges();
    }
    

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        base.OnUnloaded(e);
        // Boilerplate needed for messaging to the underlying viewmodel
        WeakReferenceMessenger.Default.UnregisterAll(this);
        // Saving after unregistering keeps edits made just before the view unloads.
        SaveRemarksChanges();
    }

    private void CourseRemarksEditor_Unfocused(Object? sender, RoutedEventArgs e)
    {
        // Depending on the platform, select the right saving function
        if (OperatingSystem.IsIOS())
        {
            this.SaveCourseRemarksNative();
        }
        else
        {
            this.SaveCourseRemarks();
        }
        
    }

    private void SaveCourseRemarks()
    {
        // The remark is assigned only when the text differs, so unchanged text does not run the
        // view model's setter.
        if (Student.HasCourse && this.StudentInCourse.CourseRemark != this.CourseRemarksEditorDefault.Text)
        {
            this.StudentInCourse.CourseRemark = this.CourseRemarksEditorDefault.Text;
        }
    }

    private void SaveCourseRemarksNative()
    {
        if (Student.HasCourse && this.StudentInCourse.CourseRemark != this.CourseRemarksEditorIos.Text)
        {
            this.StudentInCourse.CourseRemark = this.CourseRemarksEditorIos.Text;
        }
    }

    private void RemarksEditor_Unfocused(Object? sender, RoutedEventArgs e)
    {
        // Depending on the platform, select the right saving function
        if (OperatingSystem.IsIOS())
        {
            this.SaveRemarksNative();
        }
        else
        {
            this.SaveRemarks();
        }
       
    }

    private void SaveRemarks()
    {
        // As with course remarks, the remark is written only on a real change.
        if (this.Student.Remark != this.RemarksEditorDefault.Text)
        {
            this.Student.Remark = this.RemarksEditorDefault.Text;
        }
    }
    
    private void SaveRemarksNative()
    {
        if (this.Student.Remark != this.RemarksEditoriOS.Text)
        {
            this.Student.Remark = this.RemarksEditoriOS.Text;
        }
    }

    /// <summary>
    /// Save all changes in the screen to their respective viewmodels
    /// </summary>
    public void SaveRemarksChanges()
    {
        
        
        // Nothing is saved when the DataContext is not a StudentViewModel.
        if (Student != null)
        {
            // Depending on the platform, select the right saving function
            if (OperatingSystem.IsIOS())
            {
                this.SaveRemarksNative();
                this.SaveCourseRemarksNative();
            }
            else
            {
                this.SaveRemarks();
                this.SaveCourseRemarks();
            }
        }
    }
    
}
