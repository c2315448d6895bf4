// Stand-in for the app's REST server: the answer envelope, the bearer check and form reading
// shared by every endpoint.
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;

namespace Server
{
    /// <summary>
    /// Thrown by a handler to answer {"isSuccess": false, "error": Message} with HTTP 200.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// One request as a handler sees it: the state, the signed-in user (null on calls without
    /// auth), the token it came with, and the parameters from the form parts or the query string.
    /// </summary>
    public class Call
    {
        public ServerState State { get; set; }
        public UserRecord User { get; set; }
        public string Token { get; set; }
        public IFormCollection Form { get; set; }
        public IQueryCollection Query { get; set; }

        public bool Has(string name)
        {
            return Form.ContainsKey(name) || Query.ContainsKey(name);
        }

        /// <summary>
        /// The parameter's text, or null when neither a form part nor a query parameter has it.
        /// </summary>
        public string Param(string name)
        {
            StringValues value;
            if (Form.TryGetValue(name, out value) || Query.TryGetValue(name, out value))
            {
                return value.ToString();
            }
            return null;
        }
    }

    public static class Api
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static object Success(object result)
        {
            return new { isSuccess = true, result = result };
        }

        public static object Failure(string error)
        {
            return new { isSuccess = false, error = error };
        }

        public static string Serialize(object body)
        {
            return JsonSerializer.Serialize(body, Json);
        }

        public static Task Write(HttpContext context, int status, string body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            return context.Response.WriteAsync(body);
        }

        /// <summary>
        /// Maps POST path to a handler. The handler runs under the state's lock and returns the
        /// result object; with auth, a missing or unknown bearer token answers 401.
        /// </summary>
        public static void Post(WebApplication app, string path, bool auth, Func<Call, object> handler)
        {
            app.MapPost(path, (HttpContext context) => Handle(context, auth, handler));
        }

        private static async Task Handle(HttpContext context, bool auth, Func<Call, object> handler)
        {
            var state = context.RequestServices.GetRequiredService<ServerState>();
            var status = StatusCodes.Status200OK;
            string body;
            try
            {
                var call = new Call
                {
                    State = state,
                    Query = context.Request.Query,
                    Form = context.Request.HasFormContentType
                        ? await context.Request.ReadFormAsync()
                        : FormCollection.Empty,
                    Token = BearerToken(context.Request)
                };

                // The answer is serialized under the lock too, so it never sees a half-done change.
                lock (state.Sync)
                {
                    if (auth)
                    {
                        call.User = state.UserByToken(call.Token);
                    }
                    if (auth && call.User == null)
                    {
                        status = StatusCodes.Status401Unauthorized;
                        body = Serialize(Failure(Messages.Unauthorized));
                    }
                    else
                    {
                        body = Serialize(Success(handler(call)));
                    }
                }
            }
            catch (ApiException e)
            {
                body = Serialize(Failure(e.Message));
            }
            catch (Exception e)
            {
                Console.WriteLine($"Error in {context.Request.Path}: {e}");
                status = StatusCodes.Status500InternalServerError;
                body = Serialize(Failure(Messages.InternalError));
            }
            await Write(context, status, body);
        }

        private static string BearerToken(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            const string scheme = "Bearer ";
            if (header.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
            {
                var token = header.Substring(scheme.Length).Trim();
                return token.Length > 0 ? token : null;
            }
            return null;
        }
    }
}
