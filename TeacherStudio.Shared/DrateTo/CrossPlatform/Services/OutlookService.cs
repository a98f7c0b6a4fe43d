/*
 * Fetches Outlook calendars and calendar events from Microsoft Graph v1.0 with the bearer token
 * held in AccessToken, and wraps the two-step browser login of the authentication service. Each
 * request builds a fresh Refit client whose handler is given GetToken, so AccessToken must be set
 * before any call. Event queries check the caching service first, go to the network only on a
 * miss, and store what they fetch. PerformLogin yields the state and verifier that ContinueLogin
 * later needs to parse the redirect. Calendar lookup swallows errors into an empty list, while
 * event lookups rethrow them.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Refit;
using DrateTo.ServiceInterfaces;
using Newtonsoft.Json;

namespace DrateTo.CrossPlatform.Services
{
    public class OutlookService : MicrosoftCloudService, IOutlookService
    {
        ICachingService _cachingService;
        IWebAuthenticationService _webAuthenticationService;

        string _outlookBaseUri = "https://graph.microsoft.com/v1.0";
        string _outlookBetaBaseUri = "https://graph.microsoft.com/beta";
        public OutlookService(IWebAuthenticationService webAuthenticationService, ICachingService cachingService, IPlatformService platformService) : base(webAuthenticationService, platformService)
        {
            _webAuthenticationService = webAuthenticationService;
            _cachingService = cachingService;
        }
        /// <summary>
        /// GetToken returns this value unchanged. It reaches the handler as a delegate, not a
        /// copied string, so a token set later applies to clients already created.
        /// </summary>
        public string AccessToken { get; set; }
        async Task<string> GetToken()
        {
            return AccessToken;
        }

        /// <summary>
        /// Builds a new HttpClient and Refit proxy on every call, always against the v1.0 base.
        /// </summary>
        IOutlookApi GetOutlookApi()
        {
            var httpClient = new HttpClient(new AuthenticatedHttpClientHandler(GetToken))
            { BaseAddress = new Uri(_outlookBaseUri) };

            return RestService.For<IOutlookApi>(httpClient);
        }

        /// <summary>
        /// The response slot is always null; keep state and verifier for ContinueLogin.
        /// </summary>
        public async virtual Task<(WebAuthenticationResponse authenticationResponse, string state, string verifier)> PerformLogin(string authorizeUrl, string clientId, string clientSecret, string redirectUri, string callbackUri, string accessTokenUrl, string scopes)
        {
            var result = await _webAuthenticationService.LaunchBrowserLogin(authorizeUrl, clientId, clientSecret, redirectUri, callbackUri, accessTokenUrl, scopes);
            return (null, result.state, result.codeVerifier);

        }


        public async Task<List<OutlookCalendar>> GetCalendars()
        {
            try
            {
                var calendars = await GetOutlookApi().GetCalendars();
                // A null response makes this line throw. The catch turns that into an empty list,
                // the same result as a failed request.
                return calendars.Value;
            }
            catch (Exception)
            {
            }
            return new List<OutlookCalendar>();
        }

        /// <summary>
        /// Events are cached per calendar and exact range; the key joins the calendar id with both
        /// times in sortable form, e.g. "cloudschedule" + id + "2024-03-01T00:00:00" +
        /// "2024-03-08T00:00:00". Cached entries are reused with no expiry here, so later changes
        /// to the calendar are not seen for an already cached range.
        /// </summary>
        public async Task<List<OutlookEvent>> GetEvents(string calendarId, DateTime start, DateTime end)
        {
            try
            {
                var cacheKey = "cloudschedule" + calendarId +  start.ToString("s") + end.ToString("s");
                var events = await _cachingService.GetObject<OutlookCalendarView>(cacheKey);
                if(events == null)
                {
                    // The times are sent in the same "s" format used in the key, which carries no
                    // offset, so the DateTime's Kind is not passed to the service.
                    events = await GetOutlookApi().GetEventsByCalendar(calendarId, start.ToString("s"), end.ToString("s"));
                    if (events != null)
                    {
                        // Only non-null responses are cached, so a null result is fetched again on
                        // the next call.
                        await _cachingService.InsertObject(cacheKey, events);
                    }
                }
                if (events != null)
                {
                    return events.Value;
                }
            }
            catch (Exception)
            {
                // Rethrows with the stack intact, so unlike GetCalendars, callers see request and
                // cache errors. The final return is reached only when events is still null.
                throw;
            }
            return new List<OutlookEvent>();
        }


        public async Task<List<OutlookEvent>> GetEvents(DateTime start, DateTime end)
        {
            try
            {
                // Without a calendar id the key is only the two times, so it cannot collide with a
                // calendar-specific key unless an id is empty.
                var cacheKey = "cloudschedule" + start.ToString("s") + end.ToString("s");
                var events = await _cachingService.GetObject<OutlookCalendarView>(cacheKey);
                if (events == null)
                {
                    events = await GetOutlookApi().GetEvents(start.ToString("s"), end.ToString("s"));
                    if (events != null)
                    {
                        await _cachingService.InsertObject(cacheKey, events);
                    }
                }
                if (events != null)
                {
                    return events.Value;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return new List<OutlookEvent>();
        }

        /// <summary>
        /// The state and codeVerifier must be the ones PerformLogin returned for this same login
        /// attempt.
        /// </summary>
        public WebAuthenticationResponse? ContinueLogin(Uri uri, string state, string codeVerifier)
        {
            return _webAuthenticationService.ParseResponse(uri, state, codeVerifier);
        }
    }
}
