using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces.Sharepoint;
using DrateTo.ServiceInterfaces;

namespace DrateTo.CrossPlatform.Services;

[Headers("Authorization: Bearer")]
public interface IOneNoteApi
{
    [Get("/me/onenote/notebooks")]
    Task<Notebooks> GetNotebooks();

    [Get("/sites/root")]
    Task<Site> GetRootSite();

    [Get("/sites/{id}")]
    Task<Site> GetSite(string id);

    [Get("/organization")]
    Task<Organization> GetOrganization();

    /// <summary>
    /// siteId is not used by the route template; only sharepointUrl fills the FromUrl segment.
    /// </summary>
    [Get("/myorganization/sites/FromUrl(url='{sharepointUrl}')/onenote/notebooks")]
    Task<Notebooks> GetSharepointNotebooks(string sharepointUrl, string siteId);
    
    [Get("/sites/{id}/onenote")]
    Task<Site> GetOneNote(string id);

    [Get("/sites/{id}/sites")]
    Task<Site> GetSites(string id);

    [Get("/sites/{siteid}/lists/{listId}/columns")]
    Task<Column>  GetColumns(string siteid, string listid);

    /// <summary>
    /// The template names {siteId} and {listId}, but the parameters are siteid and listid; Refit
    /// matches these names without regard to case.
    /// </summary>
    [Get("/sites/{siteId}/lists/{listId}/items?expand=fields")]
    Task<DrateTo.ServiceInterfaces.Sharepoint.Items> GetListItems(string siteid, string listid);

    [Get("/sites/{id}/lists")]
    Task<SharepointLists> GetLists(string id);

    /// <summary>
    /// levels=max makes nested section groups expand to any depth, returning only id and name below
    /// the first level so the response stays small.
    /// </summary>
    [Get("/me/onenote/notebooks?expand=sections,sectionGroups(expand=sections,sectionGroups(levels=max;expand=sections;$select=id,name))")]
    Task<Notebooks> GetHierarchy();

    [Get("/sites/{id}/onenote/notebooks?expand=sections,sectionGroups(expand=sections,sectionGroups(levels=max;expand=sections;$select=id,name))")]
    Task<Notebooks> GetHierarchyBySite(string id);

    [Get("/groups/{id}/onenote/notebooks?expand=sections,sectionGroups(expand=sections,sectionGroups(levels=max;expand=sections;$select=id,name))")]
    Task<Notebooks> GetHierarchyByGroupId(string id);

    [Get("/me/onenote/notebooks/getRecentNotebooks(includePersonalNotebooks=true)")]
    Task<Notebooks> GetRecentNotebooks();

    [Get("/sites/{id}/onenote/pages?$select=title,contentUrl")]
    Task<Notebooks> GetPageContentBySite(string id);

    [Get("/sites/{id}/onenote/pages?$expand=parentSection,parentNotebook")]
    Task<Notebooks> GetPagesBySite(string id);

    [Get("/groups/{id}/onenote/notebooks")]
    Task<Notebooks> GetNotebooksByGroup(string id);

    [Get("/groups")]
    Task<List<Group>> GetGroups();

    [Get("/me/joinedTeams")]
    Task<Teams> GetJoinedTeams();

    /// <summary>
    /// The %20 escapes are already part of the template, so only the {id} value is encoded at call
    /// time; a quote inside id would end the filter literal early.
    /// </summary>
    [Get("/me/onenote/pages?filter=parentNotebook/id%20eq%20'{id}'&$expand=parentNotebook&orderby=displayName")]
    Task<Pages> GetPagesFromNotebook(string id);

    /// <summary>
    /// preAuthenticated=true asks for resource links inside the HTML that open without a separate
    /// bearer token.
    /// </summary>
    [Get("/me/onenote/pages/{id}/content?preAuthenticated=true")]
    Task<string> GetPageHtmlContent(string id);

    [Get("/sites/{siteId}/onenote/pages/{id}/content?preAuthenticated=true")]
    Task<string> GetPageHtmlContentBySite(string siteId, string id);

    [Get("/groups/{teamId}/onenote/pages/{id}/content?preAuthenticated=true")]
    Task<string> GetPageHtmlContentByTeam(string teamId, string id);

    [Get("/me/onenote/pages/{id}/content?preAuthenticated=true&includeInkML=true")]
    Task<string> GetPageHtmlContentWithInkml(string id);

    [Get("/sites/{siteId}/onenote/pages/{id}/content?preAuthenticated=true&includeInkML=true")]
    Task<string> GetPageHtmlContentWithInkmlBySite(string siteId, string id);

    [Get("/groups/{teamId}/onenote/pages/{id}/content?preAuthenticated=true&includeInkML=true")]
    Task<string> GetPageHtmlContentWithInkmlByTeam(string teamId, string id);

    [Get("/me/onenote/pages/{id}/preview")]
    Task<PagePreview> GetPagePreview(string id);

    [Get("/me/onenote/pages/{id}")]
    Task<OneNotePage> GetPage(string id);

    /// <summary>
    /// This route begins with /sites/ like every other site route here.
    /// </summary>
    [Get("/sites/{siteId}/onenote/pages/{id}")]
    Task<OneNotePage> GetPageBySite(string siteId, string id);

    [Get("/groups/{groupId}/onenote/pages/{id}")]
    Task<OneNotePage> GetPageByTeam(string groupId, string id);

    [Get("/me/onenote/notebooks/{id}/sections")]
    Task<Sections> GetSectionsFromNotebook(string id);

    [Get("/sites/{id}/onenote/sections")]
    Task<Sections> GetSectionsFromSite(string id);

    [Get("/me/onenote/notebooks/{id}/sectiongroups")]
    Task<Sections> GetSectionGroupsFromNotebook(string id);

    /// <summary>
    /// skip is an offset into pages ordered by order, so paging stays stable only while that order
    /// stays stable.
    /// </summary>
    [Get("/me/onenote/sections/{id}/pages?$select=id,title,links,level,order&$orderby=order&pagelevel=true&skip={skip}")]
    Task<Pages> GetPagesFromSection(string id, int skip);

    [Get("/sites/{siteId}/onenote/sections/{id}/pages?$select=id,title,links,level,order&$orderby=order&pagelevel=true&skip={skip}")]
    Task<Pages> GetPagesFromSectionInSite(string siteId, string id, int skip);

    [Get("/groups/{teamId}/onenote/sections/{id}/pages?$select=id,title,links,level,order&$orderby=order&pagelevel=true&skip={skip}")]
    Task<Pages> GetPagesFromSectionInTeam(string teamId, string id, int skip);

    /// <summary>
    /// top=100 limits a single response to at most 100 pages, so larger sections need the next-link
    /// calls.
    /// </summary>
    [Get("/me/onenote/sections/{id}/pages?$select=id,title,links,level,order&$orderby=order&pagelevel=true&top=100")]
    Task<Pages> GetMaximumPagesFromSection(string id);

    [Get("/sites/{siteId}/onenote/sections/{id}/pages?$select=id,title,links,level,order&$orderby=order&pagelevel=true&top=100")]
    Task<Pages> GetMaximumPagesFromSectionInSite(string siteId, string id);

    [Get("/groups/{teamId}/onenote/sections/{id}/pages?$select=id,title,links,level,order&$orderby=order&pagelevel=true&top=100")]
    Task<Pages> GetMaximumPagesFromSectionInTeam(string teamId, string id);

    /// <summary>
    /// uri fills the whole path, so a full next link has to be reduced to the part after the base
    /// address first; the round-trip placeholder keeps its slashes, and the unescaped format its
    /// query.
    /// </summary>
    [Get("/{**uri}")]
    [QueryUriFormat(UriFormat.Unescaped)]
    Task<Pages> GetPagesFromSectionViaNextLink(string uri);

    [Get("/{**uri}")]
    [QueryUriFormat(UriFormat.Unescaped)]
    Task<Sections> GetSectionsFromNotebookViaNextLink(string uri);
}
