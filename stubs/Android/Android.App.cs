// Stands in for Android.App (Mono.Android): the application context, activities and their
// attribute. The context is the one Context of this program; the activities are created and
// started by the host program (Host/) and by StartActivity.
using Android.OS;

namespace Android.App;

public static class Application
{
    public static Content.Context Context { get; } = new Content.Context();
}

public class Activity : Content.Context
{
    /// <summary>
    /// The intent the activity was started with or last given.
    /// </summary>
    public Content.Intent? Intent { get; set; }

    protected virtual void OnCreate(Bundle? savedInstanceState)
    {
    }

    protected virtual void OnNewIntent(Content.Intent? intent)
    {
    }

    /// <summary>
    /// Android's part: the system calls these on the activity.
    /// </summary>
    public void PerformCreate(Bundle? savedInstanceState) => OnCreate(savedInstanceState);

    public void PerformNewIntent(Content.Intent intent)
    {
        Intent = intent;
        OnNewIntent(intent);
    }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ActivityAttribute : Attribute
{
    public string? Label { get; set; }
    public string? Theme { get; set; }
    public string? Icon { get; set; }
    public bool MainLauncher { get; set; }
    public Content.PM.LaunchMode LaunchMode { get; set; }
    public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
}
