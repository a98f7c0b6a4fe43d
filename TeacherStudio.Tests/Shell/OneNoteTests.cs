/*
 * Drives a lesson's OneNote link end to end against a local cloud folder. InitializeAsync writes
 * page files under the folder's onenote tree and starts the app with Device as launcher and
 * message box. Linked then signs in through the browser leg and answers the page picker dialog.
 * Each fact acts on the resulting planning view model and checks the stored appointment, the
 * preview or what Device recorded. Until polls because the commands finish asynchronously.
 */
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using DrateTo.TeacherStudio.XamarinForms.Services;
using Microsoft.Extensions.DependencyInjection;
using TeacherStudio.Services;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// A lesson's OneNote page through its planning tab (CourseAppointmentLessonPlanningViewModel as the
/// lesson page creates it) against stubs/CloudServer, whose folder holds the notebooks: sign in
/// through the browser leg, link a page in the picker, then open, refresh, remove, sign out.
/// </summary>
[Collection("HOME")]
public class OneNoteTests : IAsyncLifetime
{
    /// <summary>
    /// xUnit builds a new instance for every fact, so each test gets its own app and Device; _cloud
    /// is only set once InitializeAsync runs.
    /// </summary>
    readonly DataLayerServices _app = new();
    readonly Device _device = new();
    LocalCloud _cloud;

    public async Task InitializeAsync()
    {
        // The cloud has to run before any Page call, because Page and the direct writes below
        // build their paths from its Folder.
        _cloud = await LocalCloud.Start();
        Page("me/Mathe/Klasse 7/Brüche.html", "<p>Erweitern &amp; Kürzen</p><img src=\"tafel.png\"><object data-attachment=\"blatt.pdf\" type=\"application/pdf\" data=\"blatt.pdf\">");
        // The picture and the attachment are written beside the page file under the names its
        // markup refers to, so the preview can inline the one and list the other.
        File.WriteAllBytes(Path.Combine(_cloud.Folder, "onenote/me/Mathe/Klasse 7/tafel.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg=="));
        File.WriteAllText(Path.Combine(_cloud.Folder, "onenote/me/Mathe/Klasse 7/blatt.pdf"), "%PDF");
        // A second page under the teams tree rather than under me, used by the teams tests.
        Page("teams/Fachschaft Mathe/Material/Geometrie/Dreiecke.html", "<p>Winkelsumme</p>");
        // The app starts only after the page files exist; Device stands in for both launcher and
        // message box, so launches and prompts are answered in-process.
        await _app.Start(services => services.AddSingleton<ILauncherService>(_device).AddSingleton<IMessageBoxService>(_device)
            .AddSingleton<IWebAuthenticationService, WebAuthenticationService>().AddSingleton<AvaloniaMediaFileConverter>().AddSingleton<IPicturePickerService, AvaloniaPicturePickerService>());
    }

    public async Task DisposeAsync()
    {
        // Disposed in the reverse of the start order in InitializeAsync.
        _app.Dispose();
        await _cloud.DisposeAsync();
    }

    void Page(string path, string html)
    {
        // Creates any missing parent folders first; GetDirectoryName cannot be null here because
        // the combined path always has a folder part.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_cloud.Folder, "onenote", path))!);
        File.WriteAllText(Path.Combine(_cloud.Folder, "onenote", path), html);
    }

    static async Task Until(Func<bool> done)
    {
        // Up to 100 polls 50 ms apart, roughly five seconds; the final assert makes a condition
        // that never came true fail instead of passing silently.
        for (var i = 0; i < 100 && !done(); i++)
        {
            await Task.Delay(50);
        }
        Assert.True(done());
    }

    // A lesson's planning tab, signed in to OneNote, with the given page of the notebook linked.
    async Task<CourseAppointmentLessonPlanningViewModel> Linked(string notebook, string page)
    {
        // Every call adds its own course, so the lesson below is the only appointment in it.
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        // Start and end date are equal with Once repetition, so a single lesson is expected and
        // index 0 on the next line picks it.
        await _app.Commands.AddLessons(course.id, "R101", new(2027, 1, 4), new(2027, 1, 4), new(8, 0, 0), new(8, 45, 0), AppointmentRuleRepetitionEnum.Once, false);
        var planning = _app.Get<IRequestScopeFactory>().CreateCourseAppointmentLessonPlanning(course, _app.Data.GetAppointments(course, false)[0]);
        // Sign-in takes two steps: confirming has the planning open the authorize address through
        // Device, which stores the redirect, and ContinueBrowserLogin finishes with that redirect.
        await planning.ConfirmConnectionToOneNote();
        await planning.ContinueBrowserLogin(_device.Redirect);
        Assert.True(planning.IsSignedIn);

        ((ShellStandIns)_app.Get<IContentDialogService>()).Answer = dialog =>
        {
            // The notebook list and then the page list fill asynchronously, so each is waited for
            // up to five seconds before anything is selected.
            var select = (SelectOneNotePageViewModel)dialog;
            SpinWait.SpinUntil(() => select.Notebooks.Any(item => item.Notebook.DisplayName == notebook), 5000);
            select.SelectedNotebook = select.Notebooks.First(item => item.Notebook.DisplayName == notebook);
            // The first section is taken; each notebook written in InitializeAsync keeps its pages
            // in one section folder.
            select.SelectedSection = select.Sections[0];
            SpinWait.SpinUntil(() => select.Pages.Count > 0, 5000);
            select.SelectedPage = select.Pages.First(item => item.Page.Title == page);
            return true;
        };
        // Linking loads the preview in the background; the helper returns only once HTML is
        // present and loading has stopped, so callers start from a settled state.
        planning.LinkOneNotePageCommand.Execute(null);
        await Until(() => planning.PreviewHtml != null && !planning.IsLoadingHtml);
        return planning;
    }

    [Fact]
    public async Task LinkingATeamsPageKeepsItWithTheLesson()
    {
        var planning = await Linked("Material", "Dreiecke");

        // The stored link ends with a team marker and the encoded team folder, so the link read
        // back from the data layer still names the team.
        Assert.EndsWith("|team|" + CloudServer.Server.Encode("teams/Fachschaft Mathe"), _app.Data.GetAppointment(planning.Appointment.id).oneNotePage);
        Assert.Equal("Dreiecke", planning.DisplayTitle);
    }

    [Fact]
    public async Task ATeamsSectionListsItsPagesPastTheFirstHundred()
    {
        // With these, the section holds 101 pages, and every Blatt name sorts before Dreiecke, so
        // the picker finds Dreiecke only if it reads past a first block of one hundred.
        for (var i = 0; i < 100; i++)
        {
            Page($"teams/Fachschaft Mathe/Material/Geometrie/Blatt {i:000}.html", "<p></p>");
        }

        Assert.Equal("Dreiecke", (await Linked("Material", "Dreiecke")).DisplayTitle);
    }

    [Fact]
    public async Task TheLinkedPageShowsItsTextPictureAndAttachment()
    {
        var planning = await Linked("Mathe", "Brüche");

        // The text keeps its HTML escaping, the picture is inlined as a data URI built from the
        // file beside the page, and the object element becomes one listed attachment.
        Assert.Contains("Erweitern &amp; Kürzen", planning.PreviewHtml);
        Assert.Contains("src=\"data:image/png;base64,iVBORw0KGgo", planning.PreviewHtml);
        Assert.Equal(["blatt.pdf"], planning.OneNoteFiles.Select(file => file.DisplayName));
    }

    [Fact]
    public async Task OpenHandsTheOneNoteAddressToTheLauncher()
    {
        var planning = await Linked("Mathe", "Brüche");

        planning.OpenOneNotePageCommand.Execute(null);

        // Device records every non-https address as launched, so waiting for the onenote scheme
        // tells the client launch apart from the sign-in leg.
        await Until(() => _device.Launched?.Scheme == "onenote");
        // The page path arrives percent-encoded: the space as %20 and ü as its UTF-8 bytes %C3%BC.
        Assert.EndsWith("/onenote/me/Mathe/Klasse%207/Br%C3%BCche.html", _device.Launched.AbsoluteUri);
    }

    [Fact]
    public async Task SteppingOntoALessonWithALinkedPageEnablesLaunch()
    {
        var linked = await Linked("Mathe", "Brüche");
        var course = _app.Data.GetCourse(linked.Appointment.courseFK.Value);
        // A second single lesson on a later day; the lesson page is opened on this one, which has
        // no link.
        await _app.Commands.AddLessons(course.id, "R101", new(2027, 1, 11), new(2027, 1, 11), new(8, 0, 0), new(8, 45, 0), AppointmentRuleRepetitionEnum.Once, false);
        var next = _app.Data.GetAppointments(course, false).Single(lesson => lesson.id != linked.Appointment.id);
        // The lesson page (LessonView) on the lesson without a page, then what ‹ does on the UI thread.
        var page = _app.Get<CourseAppointmentViewModel>();
        page.Init($"Views.CourseDetailView___{course.id}___{next.id}");
        await page.LoadItems();
        var enabled = page.Planning.OpenOneNotePageCommand.CanExecute(null);
        // enabled changes only through CanExecuteChanged, so the later assertion passes only if
        // switching lessons raises that event.
        page.Planning.OpenOneNotePageCommand.CanExecuteChanged += (sender, args) => enabled = page.Planning.OpenOneNotePageCommand.CanExecute(null);
        Assert.False(enabled);

        // Index minus one is the earlier, linked lesson.
        page.SelectedItem = page.Items[page.SelectedItemIndex - 1];

        Assert.True(enabled);
        page.Planning.OpenOneNotePageCommand.Execute(null);
        await Until(() => _device.Launched?.Scheme == "onenote");
    }

    [Fact]
    public async Task RefreshShowsThePageAsItIsNow()
    {
        var planning = await Linked("Mathe", "Brüche");
        // The page file is overwritten after linking, so only a fresh fetch can show the new text.
        Page("me/Mathe/Klasse 7/Brüche.html", "<p>Hauptnenner</p>");

        planning.RefreshOneNotePageCommand.Execute(null);

        await Until(() => planning.PreviewHtml.Contains("Hauptnenner"));
    }

    [Fact]
    public async Task RemovingTheLinkLeavesTheLessonWithoutPage()
    {
        var planning = await Linked("Mathe", "Brüche");

        planning.RemoveOneNotePageCommand.Execute(null);

        // Removal runs asynchronously, so the flag is polled before the stored appointment is
        // checked.
        await Until(() => !planning.HasOneNoteLink);
        Assert.Null(_app.Data.GetAppointment(planning.Appointment.id).oneNotePage);
        Assert.False(planning.ShowWebView);
    }

    [Fact]
    public async Task SignOutForgetsTheSignIn()
    {
        var planning = await Linked("Mathe", "Brüche");

        planning.LogoutOneNoteCommand.Execute(null);

        // Checked right after Execute with no polling, so the flag, the stored refresh token and
        // the link command must all change synchronously.
        Assert.Equal((false, "", false), (planning.IsSignedIn, _app.Get<ITeacherStudioSettingsService>().OneNoteRefreshToken, planning.LinkOneNotePageCommand.CanExecute(null)));
        // The lesson still holds its link, so the view reports signed out with a page.
        Assert.True(planning.IsSignedOutWithPage);
    }

    /// <summary>
    /// The browser (it opens the authorize address and keeps where the sign-in sends it back), the
    /// OneNote client (the address it is handed) and the message box, answering yes.
    /// </summary>
    class Device : ILauncherService, IMessageBoxService
    {
        public Uri Redirect { get; private set; }
        public Uri Launched { get; private set; }

        public async Task<bool> LaunchUriAsync(Uri uri)
        {
            // Only https addresses count as the browser sign-in; any other scheme, such as
            // onenote, is recorded as a client launch.
            if (uri.Scheme != "https")
            {
                Launched = uri;
                return true;
            }
            // Follows the sign-in against the local cloud and keeps the address it redirects to,
            // which Linked passes to ContinueBrowserLogin.
            Redirect = await LocalCloud.SignIn(uri);
            return true;
        }

        /// <summary>
        /// Files are never opened, and every message box answers OK or Yes, so confirmations in the
        /// flow go ahead.
        /// </summary>
        public Task<bool> LaunchFileAsync(IStorageFileWrapper file) => Task.FromResult(false);
        public Task<MessagingResult> ShowAsync(string message, string title) => Task.FromResult(MessagingResult.OK);
        public Task<MessagingResult> ShowAsync(string message, string title, MessagingButtons buttons) => Task.FromResult(MessagingResult.Yes);
    }
}
