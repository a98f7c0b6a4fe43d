using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface IOauthLoginService
{
    Task Login(IOAuthService oauthService, OAuthLoginCause cause);
    Task<bool> ContinueOAuthLogin(IOAuthService oauthService, WebAuthenticationResponse response, OAuthLoginCause cause);
    Task<bool> RefreshAccessToken(IOAuthService oauthService, OAuthLoginCause cause);
}
