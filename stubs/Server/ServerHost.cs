// Stand-in for the app's REST server: builds, wires and starts the loopback web host.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Server
{
    /// <summary>
    /// Starts the server in the current process. Tests call StartAsync with a seed file and
    /// "http://127.0.0.1:0", read app.BaseAddress() and reach the data through
    /// app.Services.GetRequiredService&lt;ServerState&gt;().
    /// </summary>
    public static class ServerHost
    {
        public static async Task<WebApplication> StartAsync(string seedPath, string url = "http://127.0.0.1:0")
        {
            var uri = new Uri(url);
            if (!uri.IsLoopback)
            {
                throw new ArgumentException($"The stand-in server listens on loopback only, not on {url}.", nameof(url));
            }

            var state = new ServerState(Seed.Load(seedPath));
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                // No configuration files are watched: a test run starts many servers.
                Args = new[] { "--hostBuilder:reloadConfigOnChange=false" },
                ContentRootPath = AppContext.BaseDirectory,
                EnvironmentName = "Production"
            });
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton(state);
            builder.WebHost.UseUrls(url);

            var app = builder.Build();
            app.Use(LogRequest);
            AccountEndpoints.Map(app);
            NotificationEndpoints.Map(app);
            CoursesEndpoints.Map(app);
            MessengerEndpoints.Map(app);
            ContentEndpoints.Map(app);
            LessonEndpoints.Map(app);
            WidgetEndpoints.Map(app);
            CourseAdminEndpoints.Map(app);
            PaymentEndpoints.Map(app);
            CertificateEndpoints.Map(app);
            app.MapFallback(context => Api.Write(context, StatusCodes.Status404NotFound,
                Api.Serialize(Api.Failure(Messages.UnknownMethod))));

            await app.StartAsync();
            return app;
        }

        /// <summary>
        /// The address the server actually listens on (the real port when 0 was asked for), with no
        /// trailing slash, e.g. "http://127.0.0.1:5080".
        /// </summary>
        public static string BaseAddress(this WebApplication app)
        {
            var addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
            var address = addresses?.Addresses.FirstOrDefault() ?? app.Urls.First();
            return address.TrimEnd('/');
        }

        private static async Task LogRequest(HttpContext context, Func<Task> next)
        {
            try
            {
                await next();
            }
            finally
            {
                Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} -> {context.Response.StatusCode}");
            }
        }
    }
}
