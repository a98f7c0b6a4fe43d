/*
 * Wraps OneNote, SharePoint site and Teams calls to Microsoft Graph behind the app's OneNote
 * service interface. Each data method builds a fresh Refit client whose handler takes its bearer
 * token from the AccessToken property, so callers set that property before calling anything here.
 * Notebook hierarchies go through the caching service under fixed keys, with the site id appended
 * for SharePoint. A fetch is written back to the cache only when it comes from the network, and
 * the key is invalidated when the fetch throws. Most methods swallow errors and return an empty
 * list, empty string or null, so a caller can't tell a failure from no data. Page listings fetch a
 * first batch and then follow the server's next links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Refit;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using Newtonsoft.Json;

namespace DrateTo.CrossPlatform.Services
{
    public class OneNoteService : MicrosoftCloudService, IOneNoteService
    {
        /// <summary>
        /// Base address of the v1.0 client; the paging loops also strip this prefix from server
        /// next links so they can be sent as relative paths through the same client.
        /// </summary>
        string _oneNoteBaseUri = "https://graph.microsoft.com/v1.0";
        string _oneNoteBetaBaseUri = "https://graph.microsoft.com/beta";
        string _legacyOneNoteBaseUri = "https://www.onenote.com/api/v1.0";
        /// <summary>
        /// Fixed cache key for the personal notebook hierarchy used by GetHierarchy.
        /// </summary>
        const string personalNotebooksCacheId = "onenotenotebooks";
        /// <summary>
        /// Prefix only: GetHierarchyBySite appends the site id, so id "abc" is cached under
        /// "sharepointnotebooksabc".
        /// </summary>
        const string sharePointNotebooksCacheId = "sharepointnotebooks";
        ICachingService _cachingService;
        IWebAuthenticationService _webAuthenticationService;
        ILauncherService _launcherService;

        public OneNoteService(IWebAuthenticationService webAuthenticationService, ILauncherService launcherService, ICachingService cachingService,  IPlatformService platformService) : base (webAuthenticationService, platformService)
        {
            _webAuthenticationService = webAuthenticationService;
            _launcherService = launcherService;
            _cachingService = cachingService;
        }
        /// <summary>
        /// Nothing in this class assigns it; GetToken returns it to AuthenticatedHttpClientHandler
        /// for every client built below, so it has to hold a valid token before any Graph call.
        /// </summary>
        public string AccessToken { get; set; }
        async Task<string> GetToken()
        {
            return AccessToken;
        }

        /// <summary>
        /// Creates a new HttpClient and Refit proxy on each call, so every request in the methods
        /// below goes through its own client bound to the v1.0 base address.
        /// </summary>
        IOneNoteApi GetOneNoteApi()
        {
            var httpClient = new HttpClient(new AuthenticatedHttpClientHandler(GetToken))
            { BaseAddress = new Uri(_oneNoteBaseUri) };

            return RestService.For<IOneNoteApi>(httpClient);
        }

        IOneNoteApi GetLegacyOneNoteApi()
        {
            var httpClient = new HttpClient(new AuthenticatedHttpClientHandler(GetToken))
            { BaseAddress = new Uri(_legacyOneNoteBaseUri) };

            return RestService.For<IOneNoteApi>(httpClient);
        }

        IOneNoteApi GetOneNoteBetaApi()
        {
            var httpClient = new HttpClient(new AuthenticatedHttpClientHandler(GetToken))
            { BaseAddress = new Uri(_oneNoteBetaBaseUri) };

            return RestService.For<IOneNoteApi>(httpClient);
        }

        /// <summary>
        /// The response element of the tuple is always null here; only the state and code verifier
        /// from the browser launch are returned, for the caller to hand back to ContinueLogin when
        /// the redirect arrives.
        /// </summary>
        public async virtual Task<(WebAuthenticationResponse authenticationResponse, string state, string codeVerifier)> PerformLogin(string authorizeUrl, string clientId, string clientSecret, string redirectUri, string callbackUri, string accessTokenUrl, string scopes)
        {
            var result = await _webAuthenticationService.LaunchBrowserLogin(authorizeUrl, clientId, clientSecret, redirectUri, callbackUri, accessTokenUrl, scopes);
            return (null, result.state, result.codeVerifier);
        }

        public async Task<bool> PerformLogout(string clientId, string redirectUri)
        {
            // Uses the logging handler without the token handler, since the logout request needs
            // no bearer token.
            var httpClient = new HttpClient(new HttpLoggingHandler());
            var uri = "https://login.live.com/oauth20_logout.srf?client_id=" + clientId + "&redirect_uri=" + redirectUri;

            var result = await httpClient.PostAsync(uri, new StringContent(string.Empty));
            // The result only reports whether the logout endpoint answered with a success status;
            // no local token or cache is cleared here.
            return result.IsSuccessStatusCode; 
        }

        /// <summary>
        /// Any exception, or a null response, yields an empty list rather than an error.
        /// </summary>
        public async Task<List<Notebook>> GetNotebooks()
        {
            try
            {
                var notebooks = await GetOneNoteApi().GetNotebooks();

                if(notebooks != null)
                {
                    return notebooks.Value;
                }
            }  catch (Exception)
            {
            }
            return new List<Notebook>();
        }

        /// <summary>
        /// Returns null when the request throws.
        /// </summary>
        public async Task<DrateTo.ServiceInterfaces.Sharepoint.Site?> GetRootSite()
        {
            try
            {
                return await GetOneNoteApi().GetRootSite();
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Only the site is returned; if either of the two requests throws, the result is null.
        /// </summary>
        public async Task<DrateTo.ServiceInterfaces.Sharepoint.Site?> GetSite(string id)
        {
            try
            {
                var site = await GetOneNoteApi().GetSite(id);
                var onenote = await GetOneNoteApi().GetOneNote(id);
                return site;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns null when the request throws.
        /// </summary>
        public async Task<DrateTo.ServiceInterfaces.Sharepoint.Organization?> GetOrganization()
        {
            try
            {
                return await GetOneNoteApi().GetOrganization();
            }
            catch (Exception)
            {
            }
            return null;
        }


        /// <summary>
        /// With force false, the cached hierarchy is returned when present and no request is made;
        /// a cache miss or force true fetches from Graph and caches that result. Any exception
        /// clears the cache entry and yields an empty list.
        /// </summary>
        public async Task<List<Notebook>> GetHierarchy(bool force = false)
        {

            try
            {
                Notebooks? notebooks = null;
                bool refresh = false;
                if (force)
                {
                    refresh = true;
                }
                else
                {
                    notebooks = await _cachingService.GetObject<Notebooks>(personalNotebooksCacheId);
                    // A null read from the cache marks a miss, which triggers the network fetch
                    // below.
                    refresh = notebooks == null;
                }
                if (refresh)
                {
                    notebooks = await GetOneNoteApi().GetHierarchy();
                }

                if (notebooks != null)
                {
                    if(refresh)
                    {
                        // Only freshly fetched data is written, so a cache hit is not rewritten.
                        await _cachingService.InsertObject(personalNotebooksCacheId, notebooks);
                    }
                    return notebooks.Value;
                }
            } catch (Exception)
            {
                // Clearing the key makes the next non-forced call fetch again instead of serving
                // stale data.
                await _cachingService.Invalidate(personalNotebooksCacheId);
            }
            return new List<Notebook>();
        }

        /// <summary>
        /// The cache key includes the site id, so each site keeps its own cached result until
        /// forced or invalidated. A refresh gathers notebooks from every
        /// joined team, then from the site, keeping only notebooks with at least one section or
        /// section group. A failure in any single team or the site discards the whole result and
        /// clears the cache.
        /// </summary>
        public async Task<List<Notebook>> GetHierarchyBySite(string id, bool force = false)
        {
            try
            {
                Notebooks? notebooks = null;
                bool refresh = false;
                if (force)
                {
                    refresh = true;
                }
                else
                {
                    // A cache hit here skips every team and site request below.
                    notebooks = await _cachingService.GetObject<Notebooks>(sharePointNotebooksCacheId + id);
                    refresh = notebooks == null;
                }

                if (refresh)
                {
                    notebooks = new Notebooks();
                    notebooks.Value = new List<Notebook>();

                    // Teams are read first, so the combined list holds team notebooks before site
                    // notebooks.
                    var teams = await GetOneNoteApi().GetJoinedTeams();

                    foreach (var team in teams.Value)
                    {
                        Notebooks teamNotebooks = await GetOneNoteApi().GetHierarchyByGroupId(team.Id);

                        // Every notebook of the team is tagged with the team id before filtering,
                        // so callers can route later page requests through the team.
                        foreach (var teamNotebook in teamNotebooks.Value)
                        {
                            teamNotebook.IsTeamsNotebook = true;
                            teamNotebook.TeamsId = team.Id;
                        }
                        // A notebook with zero sections and zero section groups is dropped; for
                        // example a team with three notebooks, one of them empty, contributes two.
                        notebooks.Value.AddRange(teamNotebooks.Value.Where(notebook => notebook.Sections.Count > 0 || notebook.SectionGroups.Count > 0));
                    }

                    var siteNotebooks = await GetOneNoteApi().GetHierarchyBySite(id);

                    // Site notebooks are tagged with the site id passed in, for later site-scoped
                    // page requests.
                    foreach (var siteNotebook in siteNotebooks.Value)
                    {
                        siteNotebook.IsSiteNotebook = true;
                        siteNotebook.SiteId = id;
                    }
                    notebooks.Value.AddRange(siteNotebooks.Value.Where(notebook => notebook.Sections.Count > 0 || notebook.SectionGroups.Count > 0));

                }

                if (notebooks != null)
                {
                    if (refresh)
                    {
                        // The combined team and site list is cached under the per-site key only
                        // after every request has succeeded.
                        await _cachingService.InsertObject(sharePointNotebooksCacheId + id, notebooks);
                    }
                    return notebooks.Value;
                }
            }
            catch (Exception)
            {
                await _cachingService.Invalidate(sharePointNotebooksCacheId + id);
            }
            return new List<Notebook>();
        }

        /// <summary>
        /// Only ApiException is caught here; any other exception reaches the caller, unlike most
        /// methods in this class.
        /// </summary>
        public async Task<List<OneNotePage>> GetPagesFromNotebook(string notebookId)
        {
            try
            {
                var pages = await GetOneNoteApi().GetPagesFromNotebook(notebookId);
                if(pages != null)
                {
                    return pages.Value;
                }
            }
            catch(ApiException)
            {
            }
            return new List<OneNotePage>();
        }

        /// <summary>
        /// The first request returns up to 100 pages. A full batch of exactly 100 is taken to mean
        /// more exist, so a second request starts at offset 100, and from there the server's next
        /// links are followed until one is missing. A first batch of 99 is returned as is. Only
        /// ApiException is caught.
        /// </summary>
        public async Task<List<OneNotePage>> GetPagesFromSectionInSite(string siteId, string sectionId)
        {
            try
            {
                var results = await GetOneNoteApi().GetMaximumPagesFromSectionInSite(siteId, sectionId);
                if (results != null)
                {
                    if(results.Value.Count == 100)
                    {
                        // The third argument is the skip count, matching the 100 pages already
                        // fetched.
                        var nextResults = await GetOneNoteApi().GetPagesFromSectionInSite(siteId, sectionId, 100);
                        if (nextResults != null)
                        {
                            results.Value.AddRange(nextResults.Value);
                            // The first next link loses the base address and the literal
                            // "&skip=100" before it is followed; later links only lose the base
                            // address.
                            string? nextLink = nextResults.NextLink?.Replace(_oneNoteBaseUri, "").Replace("&skip=100", "");

                            // Loops until a response has no next link; each batch is appended in
                            // server order to the first result's list.
                            while (!string.IsNullOrEmpty(nextLink))
                            {
                                nextResults = await GetOneNoteApi().GetPagesFromSectionViaNextLink(nextLink);
                                results.Value.AddRange(nextResults.Value);
                                nextLink = nextResults.NextLink?.Replace(_oneNoteBaseUri, "");
                            }
                        }
                    }
                    return results.Value;
                }
            }
            catch(ApiException)
            {
            }
            return new List<OneNotePage>();
        }

        /// <summary>
        /// Same paging as GetPagesFromSectionInSite, with the team id in place of the site id: a
        /// full first batch of 100 leads to a request skipping 100, then next links are followed.
        /// </summary>
        public async Task<List<OneNotePage>> GetPagesFromSectionInTeam(string teamId, string sectionId)
        {
            try
            {
                var results = await GetOneNoteApi().GetMaximumPagesFromSectionInTeam(teamId, sectionId);
                if (results != null)
                {
                    if (results.Value.Count == 100)
                    {
                        var nextResults = await GetOneNoteApi().GetPagesFromSectionInTeam(teamId, sectionId, 100);
                        if (nextResults != null)
                        {
                            results.Value.AddRange(nextResults.Value);
                            // As in the site variant, the first next link is trimmed of the base
                            // address and "&skip=100"; later links only lose the base address.
                            string? nextLink = nextResults.NextLink?.Replace(_oneNoteBaseUri, "").Replace("&skip=100", "");

                            while (!string.IsNullOrEmpty(nextLink))
                            {
                                nextResults = await GetOneNoteApi().GetPagesFromSectionViaNextLink(nextLink);
                                results.Value.AddRange(nextResults.Value);
                                nextLink = nextResults.NextLink?.Replace(_oneNoteBaseUri, "");
                            }
                        }
                    }
                    return results.Value;
                }
            }
            catch (ApiException)
            {
            }
            return new List<OneNotePage>();
        }

        /// <summary>
        /// Same paging as the site and team variants, for a section addressed without a site or
        /// team.
        /// </summary>
        public async Task<List<OneNotePage>> GetPagesFromSection(string sectionId)
        {
            try
            {
                var results = await GetOneNoteApi().GetMaximumPagesFromSection(sectionId);
                if (results != null)
                {
                    if (results.Value.Count == 100)
                    {
                        var nextResults = await GetOneNoteApi().GetPagesFromSection(sectionId, 100);
                        if (nextResults != null)
                        {
                            results.Value.AddRange(nextResults.Value);
                            string? nextLink = nextResults.NextLink?.Replace(_oneNoteBaseUri, "").Replace("&skip=100", "");

                            while (!string.IsNullOrEmpty(nextLink))
                            {
                                nextResults = await GetOneNoteApi().GetPagesFromSectionViaNextLink(nextLink);
                                results.Value.AddRange(nextResults.Value);
                                nextLink = nextResults.NextLink?.Replace(_oneNoteBaseUri, "");
                            }
                        }
                    }
                    return results.Value;
                }
            }
            catch (ApiException)
            {
            }
            return new List<OneNotePage>();
        }

        /// <summary>
        /// Follows section next links until none remains, then adds the notebook's section groups
        /// to the same list and sorts the whole by display name. If the section group response is
        /// null, the method falls through and returns an empty list.
        /// </summary>
        public async Task<List<OneNoteSection>> GetSections(string notebook)
        {
            try
            {
                var result = await GetOneNoteApi().GetSectionsFromNotebook(notebook);
                if (result != null)
                {
                    // The base address is removed so the link can be sent through the client's
                    // relative routes.
                    string? nextLink = result.NextLink?.Replace(_oneNoteBaseUri, "");

                    while (!string.IsNullOrEmpty(nextLink))
                    {
                        Sections nextResult = await GetOneNoteApi().GetSectionsFromNotebookViaNextLink(nextLink);
                        result.Value.AddRange(nextResult.Value);
                        nextLink = nextResult.NextLink?.Replace(_oneNoteBaseUri, "");
                    }
                    var list = result.Value;

                    var sectionGroupResult = await GetOneNoteApi().GetSectionGroupsFromNotebook(notebook);
                    if (sectionGroupResult != null)
                    {
                        list.AddRange(sectionGroupResult.Value);
                        // OrderBy is stable, so a section and a section group with the same name
                        // keep sections first.
                        return list.OrderBy(section => section.DisplayName).ToList();
                    }
                }
            }
            catch(Exception) 
            {
            }
            
            return new List<OneNoteSection>();
        }

        public async Task<List<OneNoteSection>> GetSectionsInSite(string siteId)
        {
            try
            {
                var result = await GetOneNoteApi().GetSectionsFromSite(siteId);
            }
            catch (Exception)
            {
            }
            return new List<OneNoteSection>();
        }

        /// <summary>
        /// Returns an empty string when the request throws.
        /// </summary>
        public async Task<string> GetPageHtmlContent(string id)
        {
            try
            {
                return await GetOneNoteApi().GetPageHtmlContent(id);
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        public async Task<string> GetPageHtmlContentBySite(string siteId, string id)
        {
            try
            {
                return await GetOneNoteApi().GetPageHtmlContentBySite(siteId, id);
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        public async Task<string> GetPageHtmlContentByTeam(string teamId, string id)
        {
            try
            {
                return await GetOneNoteApi().GetPageHtmlContentByTeam(teamId, id);
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// The response body carries both the page HTML and its InkML; FromUntil is applied with
        /// each part's opening and closing tags to split them. Any exception gives two empty
        /// strings.
        /// </summary>
        public async Task<(string html, string inkml)> GetPageHtmlContentWithInkml(string id)
        {
            try
            {
                var result = await GetOneNoteApi().GetPageHtmlContentWithInkml(id);

                string html = result.FromUntil("<html", "</html>");
                string inkml = result.FromUntil("<inkml:ink", "</inkml:ink>");

                return (html, inkml);
            }
            catch (Exception)
            {
            }
            return (string.Empty, string.Empty);
        }

        /// <summary>
        /// Same split as GetPageHtmlContentWithInkml, for a page addressed through a site.
        /// </summary>
        public async Task<(string html, string inkml)> GetPageHtmlContentWithInkmlBySite(string siteId, string id)
        {
            try
            {
                var result = await GetOneNoteApi().GetPageHtmlContentWithInkmlBySite(siteId, id);

                string html = result.FromUntil("<html", "</html>");
                string inkml = result.FromUntil("<inkml:ink", "</inkml:ink>");

                return (html, inkml);
            }
            catch (Exception)
            {

            }
            return (string.Empty, string.Empty);
        }

        /// <summary>
        /// Same split as GetPageHtmlContentWithInkml, for a page addressed through a team.
        /// </summary>
        public async Task<(string html, string inkml)> GetPageHtmlContentWithInkmlByTeam(string teamId, string id)
        {
            try
            {
                var result = await GetOneNoteApi().GetPageHtmlContentWithInkmlByTeam(teamId, id);

                string html = result.FromUntil("<html", "</html>");
                string inkml = result.FromUntil("<inkml:ink", "</inkml:ink>");

                return (html, inkml);
            }
            catch (Exception)
            {

            }
            return (string.Empty, string.Empty);
        }

        /// <summary>
        /// Returns null when the request throws.
        /// </summary>
        public async Task<PagePreview?> GetPagePreview(string id)
        {
            try
            {
                return await GetOneNoteApi().GetPagePreview(id);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns null when the request throws; LaunchClient relies on this to do nothing for an
        /// unknown page.
        /// </summary>
        public async Task<OneNotePage?> GetPage(string id)
        {
            try
            {
                return await GetOneNoteApi().GetPage(id);
            }
            catch (Exception)
            {
            }
            return null;
        }

        public async Task<OneNotePage?> GetPageBySite(string siteId, string id)
        {
            try
            {
                return await GetOneNoteApi().GetPageBySite(siteId, id);
            }
            catch (Exception)
            {
            }
            return null;
        }

        public async Task<OneNotePage?> GetPageByTeam(string teamId, string id)
        {
            try
            {
                return await GetOneNoteApi().GetPageByTeam(teamId, id);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Looks the page up through GetPage, so a failed lookup launches nothing and raises no
        /// error.
        /// </summary>
        public async Task LaunchClient(string pageId)
        {
            var page = await GetPage(pageId);
            if(page != null)
            {
                var pageUrl = page.Links.OneNoteClientUrl.Href;
                if(PlatformService.IsXF)
                {
                    pageUrl = pageUrl.Replace("onenote://", "onenote-cmd://");
                }
                await _launcherService.LaunchUriAsync(new Uri(pageUrl));
            }
        }

        /// <summary>
        /// Parses the redirect using the state and code verifier returned by PerformLogin, so it
        /// has to follow that call; nothing here sets AccessToken.
        /// </summary>
        public WebAuthenticationResponse? ContinueLogin(Uri uri, string state, string codeVerifier)
        {
            return _webAuthenticationService.ParseResponse(uri, state, codeVerifier);
        }
    }
}
