// Stands in for the Android part of Microsoft.Maui.Essentials, which its net10.0 build lacks:
// Platform.Init and Platform.CurrentActivity (C# 14 static extensions, as the net10.0 build has a
// Platform class of its own), and sharing, which sends the file to another app through an intent
// (the launcher of Android.Content.Context).
using Microsoft.Maui.ApplicationModel.DataTransfer;

public static class MauiPlatformShim
{
    static Android.App.Activity? currentActivity;

    extension(Microsoft.Maui.ApplicationModel.Platform)
    {
        public static Android.App.Activity? CurrentActivity => currentActivity;

        public static void Init(Android.App.Activity activity, Android.OS.Bundle? bundle)
        {
            currentActivity = activity;
            typeof(Share).GetMethod("SetDefault", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)!
                .Invoke(null, [new IntentShare()]);
        }
    }

    class IntentShare : IShare
    {
        public Task RequestAsync(ShareTextRequest request)
        {
            Send(new Android.Content.Intent(Android.Content.Intent.ActionSend).SetType("text/plain").PutExtra("android.intent.extra.TEXT", request.Text ?? request.Uri ?? ""), request.Title);
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareFileRequest request)
        {
            Send(FileIntent(request.File!), request.Title);
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareMultipleFilesRequest request)
        {
            foreach (var file in request.Files!)
            {
                Send(FileIntent(file), request.Title);
            }
            return Task.CompletedTask;
        }

        static Android.Content.Intent FileIntent(ShareFile file) =>
            new Android.Content.Intent(Android.Content.Intent.ActionSend)
                .SetType(Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(file.FullPath)) ?? "*/*")
                .PutExtra(Android.Content.Intent.ExtraStream, new Uri(file.FullPath).AbsoluteUri);

        static void Send(Android.Content.Intent intent, string? title)
        {
            (currentActivity ?? Android.App.Application.Context).StartActivity(intent.PutExtra(Android.Content.Intent.ExtraTitle, title ?? ""));
        }
    }
}
