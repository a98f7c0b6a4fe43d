using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ViewModels;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Each sign-in, sign-out and finished attempt is announced with UpdateSignInStatusMessage, so
/// the views of its cause read their state again.
/// </summary>
public partial class SyncState
{
    private bool _isSignedIn;

    public bool IsSignedIn
    {
        get => _isSignedIn;
        private set => SetProperty(ref _isSignedIn, value);
    }

    /// <summary>
    /// An attempt starts signed out, so only a sign-in during it counts.
    /// </summary>
    public Task StartSignIn(OAuthLoginCause cause)
    {
        IsSignedIn = false;
        return Task.CompletedTask;
    }

    public void FinishSignIn(OAuthLoginCause cause) => WeakReferenceMessenger.Default.Send(new UpdateSignInStatusMessage(cause));

    public void SignInSuccessful(OAuthLoginCause cause)
    {
        IsSignedIn = true;
        WeakReferenceMessenger.Default.Send(new UpdateSignInStatusMessage(cause));
    }

    public void SignOutSuccessful(OAuthLoginCause cause)
    {
        IsSignedIn = false;
        WeakReferenceMessenger.Default.Send(new UpdateSignInStatusMessage(cause));
    }

    public async Task SignInFailed(string message)
    {
        IsSignedIn = false;
        await messageBoxService.ShowAsync(message, Resources.SyncLoginFailed);
    }

    public void SignInFailedSilent() => IsSignedIn = false;

    /// <summary>
    /// A failed run keeps its step, which the error message shows next; the run itself ends.
    /// </summary>
    public void LogException() => IsSyncInProgress = false;
}
