using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using TeacherStudio.Avalonia.Services;
using TeacherStudio.Services;
using TeacherStudio.Views;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// The search page the shell's menu opens, the feedback in the settings' about tab and the photo
/// on the student's edit page, with the platform services XFIoC and MacOsIoC add for them.
/// </summary>
[Collection("HOME")]
public class SearchFeedbackPhotoTests : IDisposable
{
    /// <summary>
    /// The picker writes these bytes unchanged and the thumbnail copies them as they are. The
    /// stored picture is therefore this same text.
    /// </summary>
    const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

    readonly DataLayerServices _app = new();
    readonly ServiceDescriptor[] _platform =
    [
        ServiceDescriptor.Singleton<ICultureService, CultureService>(),
        ServiceDescriptor.Singleton<IPackageService, NoStore>(),
        ServiceDescriptor.Singleton<IStoreAppService, NoStore>(),
        ServiceDescriptor.Singleton<ICameraCaptureService, CameraCaptureService>(),
        ServiceDescriptor.Singleton<IBase64ByteToImageSourceService, Base64ByteToImageSourceService>(),
        ServiceDescriptor.Singleton<IPicturePickerService, PngPicker>(),
    ];

    /// <summary>
    /// This collection is static and shared by every test in the collection.
    /// </summary>
    static IServiceCollection Services => IoC.Services;

    public SearchFeedbackPhotoTests()
    {
        // The services are added before _app.Start builds its provider from the collection.
        foreach (var service in _platform) Services.Add(service);
    }

    public void Dispose()
    {
        // The same descriptor instances are removed, so the next test starts without them.
        foreach (var service in _platform) Services.Remove(service);
        _app.Dispose();
    }

    ShellStandIns Shell => (ShellStandIns)_app.Get<INavigationService>();

    [AvaloniaFact]
    public async Task SearchFindsStudentCourseAndLessonAndOpensThem()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Biologie 9a", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        var greta = await _app.Commands.AddNewStudentToCourse("Greta", "Lindqvist", course);
        var lesson = _app.Data.AddLesson(course, new DateTime(2027, 1, 4));
        await _app.Commands.UpdateLessonPlan(lesson.id, "Photosynthese", string.Empty);

        var page = new SearchView();
        await page.Init(null);
        var query = page.FindControl<TextBox>("QueryBox");

        query.Text = "Greta";
        Open(page, "StudentsList", "Greta Lindqvist");
        // The search matches part of a title, not just its beginning.
        query.Text = "logie 9";
        Open(page, "CoursesList", "Biologie 9a");
        query.Text = "synthese";
        // The lesson is found by its plan text but listed under its course's title.
        Open(page, "AppointmentsList", "Biologie 9a");

        // Shell.Pages records the navigations in order; a lesson opens through the lesson page
        // with its course and lesson ids.
        Assert.Equal([$"student {greta.id}", $"course {course.id}", $"Views.CourseDetailView {course.id}___{lesson.id}"], Shell.Pages);
    }

    /// <summary>
    /// Opens the single result in the list, through the button its item template makes.
    /// </summary>
    static void Open(SearchView page, string list, string result)
    {
        var results = page.FindControl<ItemsControl>(list);
        var item = Assert.Single(results.Items);
        // The control is built from the item template by hand. It is given the item as DataContext
        // so the button's Content and Command bind.
        var control = results.ItemTemplate!.Build(item)!;
        control.DataContext = item;
        // The template's root may itself be the button.
        var button = control as Button ?? control.GetLogicalDescendants().OfType<Button>().Single();
        Assert.Equal(result, button.Content);
        // A button without a command is clicked, so its click handler runs instead.
        if (button.Command != null) button.Command.Execute(null);
        else button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
    }

    [AvaloniaFact]
    public async Task FeedbackSendsAMailToSupport()
    {
        await _app.Start();
        var feedback = new AboutView().GetLogicalDescendants().OfType<FeedbackView>().Single();

        feedback.FindControl<Button>("SendMailButton").Command.Execute(null);

        Assert.Equal("support@app.example TeacherStudio-Feedback-MacOS-1.0", Assert.Single(Shell.Mails));
    }

    [AvaloniaFact]
    public async Task TheAboutPagesLicenceLinkOpensThroughTheLauncher()
    {
        await _app.Start();
        var about = new AboutView();
        // The about view is shown in a window with the settings as its data. The loop waits up to
        // 1 s for the links to appear.
        new Window { DataContext = _app.Get<SettingsViewModel>(), Content = about }.Show();
        for (var tries = 0; tries < 50 && !about.GetLogicalDescendants().OfType<HyperlinkButton>().Any(); tries++)
            await Task.Delay(20);

        var eula = about.GetLogicalDescendants().OfType<HyperlinkButton>().Single(link => (string)link.Content == Resources.Eula);
        // The button's own parameter is passed, as a click would pass it.
        eula.Command.Execute(eula.CommandParameter);

        Assert.Equal("http://app-vendor.example/end-user-license-agreement-englisch/", Assert.Single(((NoLauncher)_app.Get<ILauncherService>()).Launched).AbsoluteUri);
    }

    [AvaloniaFact]
    public async Task AChosenPhotoIsSavedShownAndDeleted()
    {
        await _app.Start();
        _app.Get<ITeacherStudioSettingsService>().ShowStudentsPictures = true;
        var course = await _app.Commands.AddCourse("Biologie 9a", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        var greta = await _app.Commands.AddNewStudentToCourse("Greta", "Lindqvist", course);

        await EditAndSave(greta, "ChoosePhotoButton");
        Assert.Equal(Png, await _app.Data.GetPictureAsync(greta));
        var avatar = _app.Get<IRequestScopeFactory>().CreateStudentAvatar(_app.Data.GetStudent(greta.id));
        await avatar.LoadPicture();
        Assert.NotNull(avatar.ImageSource);

        await EditAndSave(greta, "DeletePhotoButton");
        Assert.Null(await _app.Data.GetPictureAsync(greta));
    }

    async Task EditAndSave(Student student, string photoButton)
    {
        var page = new EditStudentView();
        await page.Init(student.id.ToString());
        var edit = (EditStudentViewModel)page.DataContext;
        var picture = edit.Image;
        page.FindControl<Button>(photoButton).Command.Execute(null);
        // This waits, up to 1 s, until the image differs from the one before and has finished
        // loading.
        for (var tries = 0; tries < 50 && (edit.Image == picture || edit.IsLoadingImage); tries++)
            await Task.Delay(20);
        // The picture as stored before saving. The loop below waits until saving changes it, and
        // gives up silently after 1 s.
        var saved = await _app.Data.GetPictureAsync(student);
        page.FindControl<Button>("SaveButton").Command.Execute(null);
        for (var tries = 0; tries < 50 && await _app.Data.GetPictureAsync(student) == saved; tries++)
            await Task.Delay(20);
    }

    /// <summary>
    /// Hands over a PNG file as the picture picker does; its thumbnail is the file as it is (Maui's
    /// image scaling has no implementation outside the platform builds).
    /// </summary>
    class PngPicker : IPicturePickerService
    {
        public Task<IStorageFileWrapper> ChoosePicture()
        {
            // Each call gets a new temporary folder, so the file name can always be photo.png.
            var path = Path.Combine(Directory.CreateTempSubdirectory("ts-photo").FullName, "photo.png");
            File.WriteAllBytes(path, Convert.FromBase64String(Png));
            return Task.FromResult<IStorageFileWrapper>(new MobileStorageFileWrapper(path));
        }

        public Task<IStorageFileWrapper> ChooseAndCropPicture(int cropWidth, int cropHeight) => Task.FromResult<IStorageFileWrapper>(null);
        public Task<byte[]> GetBytes(IStorageFileWrapper storageFile) => File.ReadAllBytesAsync(storageFile.Path);

        public async Task<MemoryStream> CreateThumbnaiImage(Stream sourceStream, int requestedMinSide)
        {
            var thumbnail = new MemoryStream();
            // The copy starts from the source's current position, and the returned stream is left
            // at its end.
            await sourceStream.CopyToAsync(thumbnail);
            return thumbnail;
        }
    }

    class NoStore : IPackageService, IStoreAppService
    {
        public string FamilyName => string.Empty;
        public Task LaunchReviewPage() => Task.CompletedTask;
    }
}
