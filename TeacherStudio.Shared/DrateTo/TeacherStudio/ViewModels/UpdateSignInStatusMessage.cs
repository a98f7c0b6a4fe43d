using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Sent when a sign-in or sign-out for the cause finished.
/// </summary>
public record UpdateSignInStatusMessage(OAuthLoginCause Cause);
