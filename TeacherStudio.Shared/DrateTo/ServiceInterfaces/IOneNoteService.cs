namespace DrateTo.ServiceInterfaces;

public interface IOneNoteService : IOAuthService
{
    /// <summary>
    /// Completes the OAuth sign-in from the redirect URI with the state and verifier kept from the
    /// login step.
    /// </summary>
    WebAuthenticationResponse ContinueLogin(Uri uri, string state, string codeVerifier);
    Task LaunchClient(string pageId);
    Task<List<Notebook>> GetHierarchy(bool force = false);
    Task<List<OneNotePage>> GetPagesFromSection(string sectionId);
    Task<Sharepoint.Site?> GetRootSite();
    Task<List<Notebook>> GetHierarchyBySite(string id, bool force = false);
    Task<List<OneNotePage>> GetPagesFromSectionInSite(string siteId, string sectionId);
    /// <summary>
    /// Pages in a SharePoint site or a team are addressed with that container's id as well as the
    /// section or page id.
    /// </summary>
    Task<List<OneNotePage>> GetPagesFromSectionInTeam(string teamId, string sectionId);
    Task<OneNotePage> GetPage(string id);
    Task<OneNotePage> GetPageBySite(string siteId, string id);
    Task<OneNotePage> GetPageByTeam(string teamId, string id);
    /// <summary>
    /// Returns the page HTML together with its ink as InkML, once for each of the three addressing
    /// forms.
    /// </summary>
    Task<(string html, string inkml)> GetPageHtmlContentWithInkml(string id);
    Task<(string html, string inkml)> GetPageHtmlContentWithInkmlBySite(string siteId, string id);
    Task<(string html, string inkml)> GetPageHtmlContentWithInkmlByTeam(string teamId, string id);
}
