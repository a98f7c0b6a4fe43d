using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrateTo.CrossPlatform.Services;
using DrateTo.ServiceInterfaces;
using Refit;

#pragma warning disable
#nullable disable
namespace Refit.Implementation {
    /// <inheritdoc />
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::CrossPlatformRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal static class Generated
    {
        /// <summary>
        /// Implements IGoogleCalendarApi by sending each call through the request builder. The
        /// builder finds the interface method by its name and its parameter types. So a method's
        /// name, parameter count, parameter order and parameter types here must match the interface
        /// exactly, or the lookup finds nothing or finds a different overload.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::CrossPlatformRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class DrateToCrossPlatformServicesIGoogleCalendarApi : global::DrateTo.CrossPlatform.Services.IGoogleCalendarApi
        {
            /// <summary>
            /// Every request of this instance goes out on this HttpClient, which the constructor
            /// receives. No code in this class disposes it, so the caller owns its lifetime.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Turns an interface method description into a function that sends the request and
            /// returns the typed task. It is set once in the constructor and never replaced.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Both dependencies are stored as given, with no null check. A null client or builder
            /// only fails later, when a method is first called.
            /// </summary>
            public DrateToCrossPlatformServicesIGoogleCalendarApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public Task<GoogleCalendarEvents> GetEvents(string start, string end)
            {
                // The array order must follow the interface parameter order, start then end. The
                // builder binds values by position, so swapping them would send the start value as
                // the end value.
                var arguments = new object[] { start, end };
                // The name string and the Type array together pick the interface method. The
                // builder returns a function that is run at once with Client and the arguments.
                // The cast to Task<GoogleCalendarEvents> must match the return type that the
                // interface declares, or it throws InvalidCastException at run time.
                return (Task<GoogleCalendarEvents>)requestBuilder.BuildRestResultFuncForMethod("GetEvents", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<GoogleCalendarEvents> GetEventsbyCalendar(string calendarId, string start, string end)
            {
                // calendarId comes first because it is first in the interface signature. Keep this
                // order if the signature changes.
                var arguments = new object[] { calendarId, start, end };
                // Three string types pick the three-parameter GetEventsbyCalendar. The name keeps
                // its lowercase "by" because it must match the interface member exactly.
                return (Task<GoogleCalendarEvents>)requestBuilder.BuildRestResultFuncForMethod("GetEventsbyCalendar", new Type[] { typeof(string), typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<GoogleCalendarLists> GetCalendars()
            {
                // A parameterless call still passes an empty array, not null, because the returned
                // function is always called with an argument array.
                var arguments = new object[] {  };
                // The empty Type array selects the overload that takes no parameters.
                return (Task<GoogleCalendarLists>)requestBuilder.BuildRestResultFuncForMethod("GetCalendars", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            Task<GoogleCalendarEvents> global::DrateTo.CrossPlatform.Services.IGoogleCalendarApi.GetEvents(string start, string end)
            {
                // The explicit interface implementations repeat the public methods line for line.
                // Callers that use the interface type reach these, so any change to a public
                // method must be made here too, or the two paths will send different requests.
                var arguments = new object[] { start, end };
                return (Task<GoogleCalendarEvents>)requestBuilder.BuildRestResultFuncForMethod("GetEvents", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<GoogleCalendarEvents> global::DrateTo.CrossPlatform.Services.IGoogleCalendarApi.GetEventsbyCalendar(string calendarId, string start, string end)
            {
                var arguments = new object[] { calendarId, start, end };
                return (Task<GoogleCalendarEvents>)requestBuilder.BuildRestResultFuncForMethod("GetEventsbyCalendar", new Type[] { typeof(string), typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<GoogleCalendarLists> global::DrateTo.CrossPlatform.Services.IGoogleCalendarApi.GetCalendars()
            {
                var arguments = new object[] {  };
                return (Task<GoogleCalendarLists>)requestBuilder.BuildRestResultFuncForMethod("GetCalendars", new Type[] {  })(Client, arguments);
            }
        }

        /// <summary>
        /// Implements IOneNoteApi the same way as the calendar client. Every member calls the
        /// request builder with its own name and parameter types, so those must stay in step with
        /// the interface declaration.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::CrossPlatformRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class DrateToCrossPlatformServicesIOneNoteApi : global::DrateTo.CrossPlatform.Services.IOneNoteApi
        {
            /// <summary>
            /// All requests from this instance share this HttpClient. Relative routes are resolved
            /// against the client's configuration, not against anything set in this class.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// The stored references are used as given. No member copies or checks them.
            /// </summary>
            public DrateToCrossPlatformServicesIOneNoteApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public Task<Notebooks> GetNotebooks()
            {
                // The empty array matches the parameterless GetNotebooks signature.
                var arguments = new object[] {  };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetNotebooks", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<DrateTo.ServiceInterfaces.Sharepoint.Site> GetRootSite()
            {
                var arguments = new object[] {  };
                // The cast to the fully qualified Site type must name the same type the interface
                // returns.
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Site>)requestBuilder.BuildRestResultFuncForMethod("GetRootSite", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<DrateTo.ServiceInterfaces.Sharepoint.Site> GetSite(string id)
            {
                var arguments = new object[] { id };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Site>)requestBuilder.BuildRestResultFuncForMethod("GetSite", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<DrateTo.ServiceInterfaces.Sharepoint.Organization> GetOrganization()
            {
                var arguments = new object[] {  };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Organization>)requestBuilder.BuildRestResultFuncForMethod("GetOrganization", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Notebooks> GetSharepointNotebooks(string sharepointUrl, string siteId)
            {
                // sharepointUrl comes before siteId to match the interface. Both are strings, so a
                // swap would not be caught at compile time and would build the wrong request.
                var arguments = new object[] { sharepointUrl, siteId };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetSharepointNotebooks", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<DrateTo.ServiceInterfaces.Sharepoint.Site> GetOneNote(string id)
            {
                var arguments = new object[] { id };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Site>)requestBuilder.BuildRestResultFuncForMethod("GetOneNote", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<DrateTo.ServiceInterfaces.Sharepoint.Site> GetSites(string id)
            {
                var arguments = new object[] { id };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Site>)requestBuilder.BuildRestResultFuncForMethod("GetSites", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<DrateTo.ServiceInterfaces.Sharepoint.Column> GetColumns(string siteid, string listid)
            {
                // siteid and listid are both strings and bound by position. Keep the interface
                // order, because the compiler cannot catch a swap.
                var arguments = new object[] { siteid, listid };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Column>)requestBuilder.BuildRestResultFuncForMethod("GetColumns", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<DrateTo.ServiceInterfaces.Sharepoint.Items> GetListItems(string siteid, string listid)
            {
                var arguments = new object[] { siteid, listid };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Items>)requestBuilder.BuildRestResultFuncForMethod("GetListItems", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<DrateTo.ServiceInterfaces.Sharepoint.SharepointLists> GetLists(string id)
            {
                var arguments = new object[] { id };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.SharepointLists>)requestBuilder.BuildRestResultFuncForMethod("GetLists", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Notebooks> GetHierarchy()
            {
                var arguments = new object[] {  };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetHierarchy", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Notebooks> GetHierarchyBySite(string id)
            {
                var arguments = new object[] { id };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetHierarchyBySite", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Notebooks> GetHierarchyByGroupId(string id)
            {
                var arguments = new object[] { id };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetHierarchyByGroupId", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Notebooks> GetRecentNotebooks()
            {
                var arguments = new object[] {  };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetRecentNotebooks", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Notebooks> GetPageContentBySite(string id)
            {
                var arguments = new object[] { id };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetPageContentBySite", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Notebooks> GetPagesBySite(string id)
            {
                var arguments = new object[] { id };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetPagesBySite", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Notebooks> GetNotebooksByGroup(string id)
            {
                var arguments = new object[] { id };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetNotebooksByGroup", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<List<DrateTo.ServiceInterfaces.Sharepoint.Group>> GetGroups()
            {
                var arguments = new object[] {  };
                // The return type here is a bare List of Group rather than a wrapper type. The
                // cast must keep exactly this generic type.
                return (Task<List<DrateTo.ServiceInterfaces.Sharepoint.Group>>)requestBuilder.BuildRestResultFuncForMethod("GetGroups", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<DrateTo.ServiceInterfaces.Sharepoint.Teams> GetJoinedTeams()
            {
                var arguments = new object[] {  };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Teams>)requestBuilder.BuildRestResultFuncForMethod("GetJoinedTeams", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Pages> GetPagesFromNotebook(string id)
            {
                var arguments = new object[] { id };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetPagesFromNotebook", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<string> GetPageHtmlContent(string id)
            {
                var arguments = new object[] { id };
                // The task result is a raw string, so the builder hands back the response body as
                // text and does not map it into a model type.
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetPageHtmlContent", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<string> GetPageHtmlContentBySite(string siteId, string id)
            {
                var arguments = new object[] { siteId, id };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetPageHtmlContentBySite", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<string> GetPageHtmlContentByTeam(string teamId, string id)
            {
                var arguments = new object[] { teamId, id };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetPageHtmlContentByTeam", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<string> GetPageHtmlContentWithInkml(string id)
            {
                var arguments = new object[] { id };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetPageHtmlContentWithInkml", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<string> GetPageHtmlContentWithInkmlBySite(string siteId, string id)
            {
                var arguments = new object[] { siteId, id };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetPageHtmlContentWithInkmlBySite", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<string> GetPageHtmlContentWithInkmlByTeam(string teamId, string id)
            {
                var arguments = new object[] { teamId, id };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetPageHtmlContentWithInkmlByTeam", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<PagePreview> GetPagePreview(string id)
            {
                var arguments = new object[] { id };
                return (Task<PagePreview>)requestBuilder.BuildRestResultFuncForMethod("GetPagePreview", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<OneNotePage> GetPage(string id)
            {
                var arguments = new object[] { id };
                return (Task<OneNotePage>)requestBuilder.BuildRestResultFuncForMethod("GetPage", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<OneNotePage> GetPageBySite(string siteId, string id)
            {
                var arguments = new object[] { siteId, id };
                return (Task<OneNotePage>)requestBuilder.BuildRestResultFuncForMethod("GetPageBySite", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<OneNotePage> GetPageByTeam(string groupId, string id)
            {
                // The first parameter is named groupId in this member but teamId in the other
                // team-scoped members. Only position and type matter to the builder, so the name
                // difference does not change which value goes where.
                var arguments = new object[] { groupId, id };
                return (Task<OneNotePage>)requestBuilder.BuildRestResultFuncForMethod("GetPageByTeam", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Sections> GetSectionsFromNotebook(string id)
            {
                var arguments = new object[] { id };
                return (Task<Sections>)requestBuilder.BuildRestResultFuncForMethod("GetSectionsFromNotebook", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Sections> GetSectionsFromSite(string id)
            {
                var arguments = new object[] { id };
                return (Task<Sections>)requestBuilder.BuildRestResultFuncForMethod("GetSectionsFromSite", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Sections> GetSectionGroupsFromNotebook(string id)
            {
                var arguments = new object[] { id };
                return (Task<Sections>)requestBuilder.BuildRestResultFuncForMethod("GetSectionGroupsFromNotebook", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Pages> GetPagesFromSection(string id, int skip)
            {
                // skip is an int and is boxed into the object array. Its Type entry must be
                // typeof(int), not typeof(string), or this overload will not be found.
                var arguments = new object[] { id, skip };
                // The Type array (string, int) separates this overload from the string-only
                // members. Changing skip to another numeric type in the interface must be mirrored
                // here.
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetPagesFromSection", new Type[] { typeof(string), typeof(int), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Pages> GetPagesFromSectionInSite(string siteId, string id, int skip)
            {
                // The order is site, section, then skip. Example: ("s1", "sec9", 20) fills the
                // interface parameters siteId = "s1", id = "sec9", skip = 20.
                var arguments = new object[] { siteId, id, skip };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetPagesFromSectionInSite", new Type[] { typeof(string), typeof(string), typeof(int), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Pages> GetPagesFromSectionInTeam(string teamId, string id, int skip)
            {
                var arguments = new object[] { teamId, id, skip };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetPagesFromSectionInTeam", new Type[] { typeof(string), typeof(string), typeof(int), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Pages> GetMaximumPagesFromSection(string id)
            {
                var arguments = new object[] { id };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetMaximumPagesFromSection", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Pages> GetMaximumPagesFromSectionInSite(string siteId, string id)
            {
                var arguments = new object[] { siteId, id };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetMaximumPagesFromSectionInSite", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Pages> GetMaximumPagesFromSectionInTeam(string teamId, string id)
            {
                var arguments = new object[] { teamId, id };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetMaximumPagesFromSectionInTeam", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Pages> GetPagesFromSectionViaNextLink(string uri)
            {
                // The uri argument is passed unchanged as the single argument. How the builder
                // places it in the request depends on the interface's attributes, not on this
                // class.
                var arguments = new object[] { uri };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetPagesFromSectionViaNextLink", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Sections> GetSectionsFromNotebookViaNextLink(string uri)
            {
                // This member has the same shape as the pages variant but returns Sections. The
                // cast must follow the interface, because both take a single string.
                var arguments = new object[] { uri };
                return (Task<Sections>)requestBuilder.BuildRestResultFuncForMethod("GetSectionsFromNotebookViaNextLink", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Notebooks> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetNotebooks()
            {
                // This begins the explicit interface copies of every public member above. Each one
                // must stay identical to its public twin in name string, argument order, Type
                // array and cast.
                var arguments = new object[] {  };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetNotebooks", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            Task<DrateTo.ServiceInterfaces.Sharepoint.Site> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetRootSite()
            {
                var arguments = new object[] {  };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Site>)requestBuilder.BuildRestResultFuncForMethod("GetRootSite", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            Task<DrateTo.ServiceInterfaces.Sharepoint.Site> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetSite(string id)
            {
                var arguments = new object[] { id };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Site>)requestBuilder.BuildRestResultFuncForMethod("GetSite", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<DrateTo.ServiceInterfaces.Sharepoint.Organization> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetOrganization()
            {
                var arguments = new object[] {  };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Organization>)requestBuilder.BuildRestResultFuncForMethod("GetOrganization", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Notebooks> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetSharepointNotebooks(string sharepointUrl, string siteId)
            {
                var arguments = new object[] { sharepointUrl, siteId };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetSharepointNotebooks", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<DrateTo.ServiceInterfaces.Sharepoint.Site> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetOneNote(string id)
            {
                var arguments = new object[] { id };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Site>)requestBuilder.BuildRestResultFuncForMethod("GetOneNote", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<DrateTo.ServiceInterfaces.Sharepoint.Site> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetSites(string id)
            {
                var arguments = new object[] { id };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Site>)requestBuilder.BuildRestResultFuncForMethod("GetSites", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<DrateTo.ServiceInterfaces.Sharepoint.Column> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetColumns(string siteid, string listid)
            {
                var arguments = new object[] { siteid, listid };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Column>)requestBuilder.BuildRestResultFuncForMethod("GetColumns", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<DrateTo.ServiceInterfaces.Sharepoint.Items> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetListItems(string siteid, string listid)
            {
                var arguments = new object[] { siteid, listid };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Items>)requestBuilder.BuildRestResultFuncForMethod("GetListItems", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<DrateTo.ServiceInterfaces.Sharepoint.SharepointLists> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetLists(string id)
            {
                var arguments = new object[] { id };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.SharepointLists>)requestBuilder.BuildRestResultFuncForMethod("GetLists", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Notebooks> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetHierarchy()
            {
                var arguments = new object[] {  };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetHierarchy", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Notebooks> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetHierarchyBySite(string id)
            {
                var arguments = new object[] { id };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetHierarchyBySite", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Notebooks> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetHierarchyByGroupId(string id)
            {
                var arguments = new object[] { id };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetHierarchyByGroupId", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Notebooks> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetRecentNotebooks()
            {
                var arguments = new object[] {  };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetRecentNotebooks", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Notebooks> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPageContentBySite(string id)
            {
                var arguments = new object[] { id };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetPageContentBySite", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Notebooks> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPagesBySite(string id)
            {
                var arguments = new object[] { id };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetPagesBySite", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Notebooks> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetNotebooksByGroup(string id)
            {
                var arguments = new object[] { id };
                return (Task<Notebooks>)requestBuilder.BuildRestResultFuncForMethod("GetNotebooksByGroup", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<List<DrateTo.ServiceInterfaces.Sharepoint.Group>> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetGroups()
            {
                var arguments = new object[] {  };
                return (Task<List<DrateTo.ServiceInterfaces.Sharepoint.Group>>)requestBuilder.BuildRestResultFuncForMethod("GetGroups", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            Task<DrateTo.ServiceInterfaces.Sharepoint.Teams> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetJoinedTeams()
            {
                var arguments = new object[] {  };
                return (Task<DrateTo.ServiceInterfaces.Sharepoint.Teams>)requestBuilder.BuildRestResultFuncForMethod("GetJoinedTeams", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Pages> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPagesFromNotebook(string id)
            {
                var arguments = new object[] { id };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetPagesFromNotebook", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<string> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPageHtmlContent(string id)
            {
                var arguments = new object[] { id };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetPageHtmlContent", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<string> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPageHtmlContentBySite(string siteId, string id)
            {
                var arguments = new object[] { siteId, id };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetPageHtmlContentBySite", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<string> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPageHtmlContentByTeam(string teamId, string id)
            {
                var arguments = new object[] { teamId, id };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetPageHtmlContentByTeam", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<string> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPageHtmlContentWithInkml(string id)
            {
                var arguments = new object[] { id };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetPageHtmlContentWithInkml", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<string> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPageHtmlContentWithInkmlBySite(string siteId, string id)
            {
                var arguments = new object[] { siteId, id };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetPageHtmlContentWithInkmlBySite", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<string> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPageHtmlContentWithInkmlByTeam(string teamId, string id)
            {
                var arguments = new object[] { teamId, id };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetPageHtmlContentWithInkmlByTeam", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<PagePreview> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPagePreview(string id)
            {
                var arguments = new object[] { id };
                return (Task<PagePreview>)requestBuilder.BuildRestResultFuncForMethod("GetPagePreview", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<OneNotePage> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPage(string id)
            {
                var arguments = new object[] { id };
                return (Task<OneNotePage>)requestBuilder.BuildRestResultFuncForMethod("GetPage", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<OneNotePage> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPageBySite(string siteId, string id)
            {
                var arguments = new object[] { siteId, id };
                return (Task<OneNotePage>)requestBuilder.BuildRestResultFuncForMethod("GetPageBySite", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<OneNotePage> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPageByTeam(string groupId, string id)
            {
                var arguments = new object[] { groupId, id };
                return (Task<OneNotePage>)requestBuilder.BuildRestResultFuncForMethod("GetPageByTeam", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Sections> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetSectionsFromNotebook(string id)
            {
                var arguments = new object[] { id };
                return (Task<Sections>)requestBuilder.BuildRestResultFuncForMethod("GetSectionsFromNotebook", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Sections> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetSectionsFromSite(string id)
            {
                var arguments = new object[] { id };
                return (Task<Sections>)requestBuilder.BuildRestResultFuncForMethod("GetSectionsFromSite", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Sections> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetSectionGroupsFromNotebook(string id)
            {
                var arguments = new object[] { id };
                return (Task<Sections>)requestBuilder.BuildRestResultFuncForMethod("GetSectionGroupsFromNotebook", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Pages> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPagesFromSection(string id, int skip)
            {
                var arguments = new object[] { id, skip };
                // This mirrors the public GetPagesFromSection. Its typeof(int) entry must change
                // together with the public version.
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetPagesFromSection", new Type[] { typeof(string), typeof(int), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Pages> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPagesFromSectionInSite(string siteId, string id, int skip)
            {
                var arguments = new object[] { siteId, id, skip };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetPagesFromSectionInSite", new Type[] { typeof(string), typeof(string), typeof(int), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Pages> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPagesFromSectionInTeam(string teamId, string id, int skip)
            {
                var arguments = new object[] { teamId, id, skip };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetPagesFromSectionInTeam", new Type[] { typeof(string), typeof(string), typeof(int), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Pages> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetMaximumPagesFromSection(string id)
            {
                var arguments = new object[] { id };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetMaximumPagesFromSection", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Pages> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetMaximumPagesFromSectionInSite(string siteId, string id)
            {
                var arguments = new object[] { siteId, id };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetMaximumPagesFromSectionInSite", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Pages> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetMaximumPagesFromSectionInTeam(string teamId, string id)
            {
                var arguments = new object[] { teamId, id };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetMaximumPagesFromSectionInTeam", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Pages> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetPagesFromSectionViaNextLink(string uri)
            {
                var arguments = new object[] { uri };
                return (Task<Pages>)requestBuilder.BuildRestResultFuncForMethod("GetPagesFromSectionViaNextLink", new Type[] { typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<Sections> global::DrateTo.CrossPlatform.Services.IOneNoteApi.GetSectionsFromNotebookViaNextLink(string uri)
            {
                var arguments = new object[] { uri };
                return (Task<Sections>)requestBuilder.BuildRestResultFuncForMethod("GetSectionsFromNotebookViaNextLink", new Type[] { typeof(string), })(Client, arguments);
            }
        }

        /// <summary>
        /// Implements IOutlookApi with the same mechanism. Its GetEventsByCalendar uses a capital
        /// "By", unlike the Google client, and each name string must match its own interface
        /// exactly.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::CrossPlatformRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class DrateToCrossPlatformServicesIOutlookApi : global::DrateTo.CrossPlatform.Services.IOutlookApi
        {
            /// <summary>
            /// This client's HttpClient is separate from the others only if the caller passes a
            /// different instance.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            public DrateToCrossPlatformServicesIOutlookApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public Task<OutlookCalendarView> GetEvents(string start, string end)
            {
                // start and end are passed as strings, unchanged. Any date formatting has to
                // happen before this call.
                var arguments = new object[] { start, end };
                return (Task<OutlookCalendarView>)requestBuilder.BuildRestResultFuncForMethod("GetEvents", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<OutlookCalendarView> GetEventsByCalendar(string id, string start, string end)
            {
                // The calendar id comes first, then start and end, matching the interface order.
                var arguments = new object[] { id, start, end };
                return (Task<OutlookCalendarView>)requestBuilder.BuildRestResultFuncForMethod("GetEventsByCalendar", new Type[] { typeof(string), typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<OutlookCalendars> GetCalendars()
            {
                var arguments = new object[] {  };
                // The cast target OutlookCalendars must equal the interface's declared return
                // type.
                return (Task<OutlookCalendars>)requestBuilder.BuildRestResultFuncForMethod("GetCalendars", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            Task<OutlookCalendarView> global::DrateTo.CrossPlatform.Services.IOutlookApi.GetEvents(string start, string end)
            {
                // This is the explicit twin of the public GetEvents. Keep the two in sync.
                var arguments = new object[] { start, end };
                return (Task<OutlookCalendarView>)requestBuilder.BuildRestResultFuncForMethod("GetEvents", new Type[] { typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<OutlookCalendarView> global::DrateTo.CrossPlatform.Services.IOutlookApi.GetEventsByCalendar(string id, string start, string end)
            {
                var arguments = new object[] { id, start, end };
                // This is the explicit twin of the public GetEventsByCalendar. The name string
                // must keep the capital "By" of this interface.
                return (Task<OutlookCalendarView>)requestBuilder.BuildRestResultFuncForMethod("GetEventsByCalendar", new Type[] { typeof(string), typeof(string), typeof(string), })(Client, arguments);
            }

            /// <inheritdoc />
            Task<OutlookCalendars> global::DrateTo.CrossPlatform.Services.IOutlookApi.GetCalendars()
            {
                var arguments = new object[] {  };
                return (Task<OutlookCalendars>)requestBuilder.BuildRestResultFuncForMethod("GetCalendars", new Type[] {  })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
#nullable enable
