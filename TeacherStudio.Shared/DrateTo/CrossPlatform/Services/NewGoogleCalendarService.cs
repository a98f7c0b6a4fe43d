using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using Refit;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TeacherStudio.Core.Services;

namespace DrateTo.CrossPlatform.Services
{
    /// <summary>
    /// Talks to the Google Calendar v3 REST API through Refit and caches event lists per time
    /// range; token handling comes from the AccessToken property, not from the login flow.
    /// </summary>
    public class NewGoogleCalendarService : NewGoogleCloudService, INewGoogleCalendarService
    {
        private string _baseUri = "https://www.googleapis.com/calendar/v3";
        private ICachingService _cachingService;
        private IWebAuthenticationService _webAuthenticationService;
        private IPlatformService _platformService;

        public NewGoogleCalendarService(IWebAuthenticationService webAuthenticationService, ICachingService cachingService, IPlatformService platformService) : base(webAuthenticationService, platformService)
        {
            _webAuthenticationService = webAuthenticationService;
            _cachingService = cachingService;
            _platformService = platformService;
        }

        public string AccessToken { get; set; }

        public override string DisplayName => Resources.NewGoogleAccount;

        public override CloudProvider CloudProvider => CloudProvider.NewGoogle;

        private Task<string> GetToken()
        {
            return Task.FromResult(AccessToken);
        }

        private IGoogleCalendarApi GetGoogleCalendarApi()
        {
            // A new HttpClient and Refit proxy are built on every call, so a changed AccessToken
            // is picked up by the next request.
            return RestService.For<IGoogleCalendarApi>(new HttpClient(new AuthenticatedHttpClientHandler(GetToken))
            {
                BaseAddress = new Uri(_baseUri)
            });
        }

        public async Task<(WebAuthenticationResponse result, string state, string codeVerifier)> PerformLogin(string authorizeUrl, string clientId, string clientSecret, string redirectUri, string callbackUri, string accessTokenUrl, string scopes)
        {
            var loginResult = await _webAuthenticationService.LaunchBrowserLogin(authorizeUrl, clientId, clientSecret, redirectUri, callbackUri, accessTokenUrl, scopes);
            // The response slot is always null here; the caller must finish the flow through
            // ContinueLogin with the returned state and code verifier.
            return (null, loginResult.state, loginResult.codeVerifier);
        }

        public async Task<List<GoogleCalendarList>> GetCalendars()
        {
            // Any failure, including an expired token, yields an empty list rather than an
            // exception, so callers cannot tell "no calendars" from "request failed".
            try
            {
                var calendars = await GetGoogleCalendarApi().GetCalendars();
                return calendars.Items;
            }
            catch (Exception ex)
            {
                return new List<GoogleCalendarList>();
            }
        }

        public async Task<List<GoogleCalendarEvent>> GetEvents(DateTime start, DateTime end)
        {
            try
            {
                // Key is built from the sortable local times without offset, e.g.
                // 2024-03-04T00:00:00 and 2024-03-11T00:00:00 give
                // "cloudschedule2024-03-04T00:00:002024-03-11T00:00:00"; the same range always
                // hits the cache and never refetches.
                var cacheKey = "cloudschedule" + start.ToString("s") + end.ToString("s");
                var events = await _cachingService.GetObject<GoogleCalendarEvents>(cacheKey);
                if (events == null)
                {
                    // Google expects RFC 3339 with offset, so "s" plus "zzz" gives e.g.
                    // 2024-03-04T00:00:00+01:00; the plus is encoded by hand because a raw "+" in
                    // a query string reads as a space.
                    events = await GetGoogleCalendarApi().GetEvents(start.ToString("s") + start.ToString("zzz").Replace("+", "%2B"),
                        end.ToString("s") + end.ToString("zzz").Replace("+", "%2B"));
                    if (events != null)
                    {
                        await _cachingService.InsertObject(cacheKey, events);
                    }
                }
                if (events != null)
                {
                    return events.Items;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return new List<GoogleCalendarEvent>();
        }
        public async Task<List<GoogleCalendarEvent>> GetEventsByCalendar(string calendarId, DateTime start, DateTime end)
        {
            try
            {
                // Calendar id is part of the key so ranges for different calendars do not share
                // cached events.
                var cacheKey = "cloudschedule" + calendarId + start.ToString("s") + end.ToString("s");
                var events = await _cachingService.GetObject<GoogleCalendarEvents>(cacheKey);
                if (events == null)
                {
                    events = await GetGoogleCalendarApi().GetEventsbyCalendar(calendarId, start.ToString("s") + start.ToString("zzz").Replace("+", "%2B"),
                        end.ToString("s") + end.ToString("zzz").Replace("+", "%2B"));
                    if (events != null)
                    {
                        await _cachingService.InsertObject(cacheKey, events);
                    }
                }
                if (events != null)
                {
                    return events.Items;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return new List<GoogleCalendarEvent>();
        }
        public WebAuthenticationResponse ContinueLogin(Uri uri, string state, string codeVerifier)
        {
            return _webAuthenticationService.ParseResponse(uri, state, codeVerifier);
        }
    }
}
