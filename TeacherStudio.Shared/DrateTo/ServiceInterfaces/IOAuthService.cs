namespace DrateTo.ServiceInterfaces;

/// <summary>
/// Why a sign-in happens; stored as int while the browser is away. Each purpose keeps its own
/// refresh token, so the names callers use for one purpose share its value: cloud storage
/// (sync, backup, adding an account), OneNote (sharing notes, importing pages) and the calendar.
/// </summary>
public enum OAuthLoginCause
{
    None = 0,
    CloudStorage = None,
    Backup = None,
    AddAccount = None,
    OneNote = 1,
    Sync = OneNote,
    NoteShare = OneNote,
    Import = OneNote,
    Calendar = 2,
    SignInToCalendar = Calendar,
    Schedule = Calendar
}

public interface IOAuthService
{
    string AccessToken { get; set; }
    string TokenUri { get; }
    string RevokeUri { get; }
    Dictionary<string, string> GetAccessTokenForm(OAuthLoginCause cause, string code);
    Dictionary<string, string> GetRefreshTokenForm(OAuthLoginCause cause, string refreshToken);
    Task<(WebAuthenticationResponse, string, string)> PerformLogin(OAuthLoginCause cause);
}
