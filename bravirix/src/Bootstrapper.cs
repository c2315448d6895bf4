/*
 * Builds one HttpClient on Settings.ApiBaseAddress and one set of Refit settings, then creates a
 * Refit client for each of seven API interfaces over that shared client. It registers those
 * clients, one ApiService and a UserManager as constants in Splat's locator.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Common.Managers;
using bravirix.Rest;
using bravirix.Rest.Api;
using Refit;
using Splat;

namespace bravirix
{
    /// <summary>
    /// Registers the app's services in Splat: the REST clients, the API service and the session.
    /// </summary>
    public static class Bootstrapper
    {
        public static void Bootstrap()
        {
            // The lambda reads Settings.AccessToken each time Refit asks for the header, so a
            // token stored after Bootstrap runs is still sent.
            var settings = new RefitSettings
            {
                AuthorizationHeaderValueGetter = (request, cancellationToken) => new ValueTask<string>(Settings.AccessToken)
            };
            var client = new HttpClient { BaseAddress = new Uri(Settings.ApiBaseAddress) };

            var locator = Locator.CurrentMutable;
            locator.RegisterConstant(RestService.For<IAccountApi>(client, settings));
            locator.RegisterConstant(RestService.For<IContentApi>(client, settings));
            locator.RegisterConstant(RestService.For<ICoursesApi>(client, settings));
            locator.RegisterConstant(RestService.For<IMessengerApi>(client, settings));
            locator.RegisterConstant(RestService.For<INotificationApi>(client, settings));
            locator.RegisterConstant(RestService.For<IStudentApi>(client, settings));
            locator.RegisterConstant(RestService.For<IDocumentsApi>(client, settings));

            // One ApiService instance is both registered and handed to UserManager, so they share
            // it.
            var apiService = new ApiService();
            locator.RegisterConstant<IApiService>(apiService);
            // This must come after the IAccountApi registration, because it reads that client back
            // from the locator.
            locator.RegisterConstant(new UserManager(Locator.Current.GetService<IAccountApi>(), apiService));
        }
    }
}
