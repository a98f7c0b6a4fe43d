using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// Sign-in to the cloud services: whether the sync account is signed in, and how an attempt
/// ended.
/// </summary>
public partial interface ISyncState
{
    bool IsSignedIn { get; }
    Task StartSignIn(OAuthLoginCause cause);
    void FinishSignIn(OAuthLoginCause cause);
    void SignInSuccessful(OAuthLoginCause cause);
    void SignOutSuccessful(OAuthLoginCause cause);
    Task SignInFailed(string message);
    void SignInFailedSilent();
    void LogException();
}
