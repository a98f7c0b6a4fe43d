using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Avalonia.Controls.Notifications;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using TeacherStudio.Avalonia.Services;

namespace TeacherStudio.Services;

/// <summary>
/// Toasts are notifications in the corner of the main window.
/// </summary>
public class ToastService : IToastService
{
    private readonly IAvaloniaTopLevelService _topLevelService;
    private WindowNotificationManager _manager;

    public ToastService(IAvaloniaTopLevelService topLevelService)
    {
        _topLevelService = topLevelService;
    }

    public void Show(string title, string message = "", ToastDuration duration = ToastDuration.Short, Action? onClick = null)
    {
        if (_manager == null)
        {
            _manager = new WindowNotificationManager(_topLevelService.TopLevel) { Position = NotificationPosition.BottomRight };
            // The new manager takes toasts once its template is applied, at the next layout pass.
            Dispatcher.UIThread.Post(() => Show(title, message, duration, onClick), DispatcherPriority.Background);
            return;
        }
        _manager.Show(new Notification(title, message, NotificationType.Information,
            duration == ToastDuration.Short ? TimeSpan.FromSeconds(3) : TimeSpan.FromSeconds(7), onClick));
    }
}

/// <summary>
/// Text files are read as UTF-8.
/// </summary>
public class ApiContractService : IApiContractService
{
    public Encoding GetSupportedEncoding() => Encoding.UTF8;
}

/// <summary>
/// Sets the culture of the process and the language of the localized texts.
/// </summary>
public class CultureService : ICultureService
{
    public void SetLanguage(string twoLetterLanguageIsoString)
    {
        var culture = new CultureInfo(twoLetterLanguageIsoString);
        CultureInfo.CurrentUICulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        ResourcesInstance.Instance.SetLanguage(twoLetterLanguageIsoString);
    }

    public string GetRegion() => RegionInfo.CurrentRegion.TwoLetterISORegionName;

    public bool IsGerman() => ResourcesInstance.Instance.Language == "de";
}

/// <summary>
/// The desktop has no camera to take a photo with.
/// </summary>
public class CameraCaptureService : ICameraCaptureService
{
    public Task<ImageCapturedEventArgs> CaptureFileAsync(uint scaledHeightOrWidth)
    {
        return Task.FromResult(new ImageCapturedEventArgs { Success = false });
    }
}

/// <summary>
/// Decodes base64 pictures to Avalonia bitmaps.
/// </summary>
public class Base64ByteToImageSourceService : IBase64ByteToImageSourceService
{
    public Task<object> ConvertAsync(string base64, int? decodePixelWidth, int? decodePixelHeight)
    {
        // A student without a picture has no image source.
        if (string.IsNullOrEmpty(base64))
            return Task.FromResult<object>(null!);
        using var stream = new MemoryStream(Convert.FromBase64String(base64));
        Bitmap bitmap = decodePixelWidth != null ? Bitmap.DecodeToWidth(stream, decodePixelWidth.Value)
            : decodePixelHeight != null ? Bitmap.DecodeToHeight(stream, decodePixelHeight.Value)
            : new Bitmap(stream);
        return Task.FromResult<object>(bitmap);
    }
}
