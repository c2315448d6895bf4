// Stand-in for the app's REST server: the /account/ methods (sign in and out, profile, push token,
// phone or e-mail change, photo, account deletion) and the uploaded files.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Server
{
    public static class AccountEndpoints
    {
        private static readonly string[] Languages = { "ru", "en" };
        private static readonly string[] DateFormats = { "dd.MM.yyyy", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ssZ" };

        /// <summary>
        /// The address the server listens on, for the URLs of uploaded files.
        /// </summary>
        private static Func<string> baseAddress = () => "";

        public static void Map(WebApplication app)
        {
            baseAddress = () => app.BaseAddress();
            Api.Post(app, "/account/login", false, Login);
            Api.Post(app, "/account/profile", true, call => Profile(call.User));
            Api.Post(app, "/account/tokenpush", true, TokenPush);
            Api.Post(app, "/account/logout", true, Logout);
            Api.Post(app, "/account/editprofile", true, EditProfile);
            Api.Post(app, "/account/editmailphone", true, EditMailPhone);
            Api.Post(app, "/account/deletephoto", true, DeletePhoto);
            Api.Post(app, "/account/deleteuser", true, DeleteUser);
            app.MapGet("/files/{name}", (string name, HttpContext context) => GetFile(name, context));
        }

        /// <summary>
        /// The profile as the app reads it.
        /// </summary>
        public static object Profile(UserRecord user)
        {
            return new
            {
                id = user.Id,
                name = user.Name,
                phone = user.Phone,
                email = user.Email,
                birthDate = user.BirthDate,
                sex = user.Sex,
                photo = user.Photo,
                language = user.Language,
                design = user.Design
            };
        }

        private static object Login(Call call)
        {
            var user = call.State.FindByLogin(call.Param("phone_or_mail"));
            if (user == null || user.Password != call.Param("password"))
            {
                throw new ApiException(Messages.WrongLogin);
            }
            return new { token = call.State.IssueToken(user) };
        }

        private static object TokenPush(Call call)
        {
            var pushToken = (call.Param("pushtoken") ?? "").Trim();
            if (pushToken.Length == 0)
            {
                throw new ApiException(Messages.EmptyPushToken);
            }
            call.User.PushToken = pushToken;
            return new { };
        }

        private static object Logout(Call call)
        {
            call.State.RevokeToken(call.Token);
            return new { };
        }

        /// <summary>
        /// Changes only the fields sent; every sent field is checked before any is stored.
        /// </summary>
        private static object EditProfile(Call call)
        {
            var user = call.User;
            var name = user.Name;
            var birthDate = user.BirthDate;
            var sex = user.Sex;
            var password = user.Password;
            var language = user.Language;
            var design = user.Design;

            if (call.Has("name"))
            {
                name = call.Param("name").Trim();
                if (name.Length == 0)
                {
                    throw new ApiException(Messages.EmptyName);
                }
            }
            if (call.Has("birth_date"))
            {
                birthDate = ParseDate(call.Param("birth_date"));
            }
            if (call.Has("sex") && !int.TryParse(call.Param("sex"), NumberStyles.Integer, CultureInfo.InvariantCulture, out sex))
            {
                throw new ApiException(Messages.BadSex);
            }
            // An empty password part means "unchanged".
            if (call.Has("password") && call.Param("password").Length > 0)
            {
                password = call.Param("password");
                if (password.Length < 6)
                {
                    throw new ApiException(Messages.ShortPassword);
                }
            }
            if (call.Has("language"))
            {
                language = call.Param("language").Trim().ToLowerInvariant();
                if (Array.IndexOf(Languages, language) < 0)
                {
                    throw new ApiException(Messages.BadLanguage);
                }
            }
            if (call.Has("design"))
            {
                design = ParseDesign(call.Param("design"));
            }
            var photo = call.Form.Files.GetFile("photo");
            if (call.Has("photo") && photo == null)
            {
                throw new ApiException(Messages.BadPhoto);
            }
            if (photo != null)
            {
                if (photo.Length == 0)
                {
                    throw new ApiException(Messages.BadPhoto);
                }
                StorePhoto(call.State, user, photo);
            }

            user.Name = name;
            user.BirthDate = birthDate;
            user.Sex = sex;
            user.Password = password;
            user.Language = language;
            user.Design = design;
            return Profile(user);
        }

        /// <summary>
        /// Keeps the uploaded photo under a new name and drops the user's previous one.
        /// </summary>
        private static void StorePhoto(ServerState state, UserRecord user, IFormFile photo)
        {
            var content = new MemoryStream();
            using (var stream = photo.OpenReadStream())
            {
                stream.CopyTo(content);
            }
            var extension = Path.GetExtension(photo.FileName ?? "");
            var name = $"photo-{user.Id}-{Convert.ToHexString(RandomNumberGenerator.GetBytes(6)).ToLowerInvariant()}{(extension.Length > 0 ? extension : ".jpg")}";
            RemovePhoto(state, user);
            state.Files[name] = new StoredFile { Content = content.ToArray(), ContentType = photo.ContentType ?? "image/jpeg" };
            user.Photo = $"{baseAddress()}/files/{name}";
        }

        private static void RemovePhoto(ServerState state, UserRecord user)
        {
            var prefix = $"{baseAddress()}/files/";
            if (user.Photo != null && user.Photo.StartsWith(prefix, StringComparison.Ordinal))
            {
                state.Files.Remove(user.Photo.Substring(prefix.Length));
            }
            user.Photo = null;
        }

        private static object DeletePhoto(Call call)
        {
            RemovePhoto(call.State, call.User);
            return Profile(call.User);
        }

        /// <summary>
        /// Without a code: checks the new phone or e-mail, keeps a fresh 4-digit code for it and
        /// "sends" it (writes it to the console). With a code: the code must be the one sent for
        /// that same phone or e-mail, and then the login changes.
        /// </summary>
        private static object EditMailPhone(Call call)
        {
            var user = call.User;
            var login = (call.Param("phone_or_mail") ?? "").Trim();
            var isMail = login.Contains('@');
            if (isMail
                ? login.IndexOf('@') == 0 || login.IndexOf('@') != login.LastIndexOf('@') || !login.Substring(login.IndexOf('@')).Contains('.')
                : ServerState.NormalizePhone(login).Length != 11)
            {
                throw new ApiException(Messages.BadLogin);
            }
            var owner = call.State.FindByLogin(login);
            if (owner != null && owner.Id != user.Id)
            {
                throw new ApiException(Messages.LoginTaken);
            }

            if (!call.Has("code"))
            {
                var code = RandomNumberGenerator.GetInt32(1000, 10000).ToString(CultureInfo.InvariantCulture);
                call.State.LoginChanges[user.Id] = new LoginChange { Login = login, Code = code };
                Console.WriteLine($"code for {login}: {code}");
                return new { };
            }

            LoginChange change;
            if (!call.State.LoginChanges.TryGetValue(user.Id, out change)
                || change.Login != login
                || change.Code != (call.Param("code") ?? "").Trim())
            {
                throw new ApiException(Messages.WrongCode);
            }
            call.State.LoginChanges.Remove(user.Id);
            if (isMail)
            {
                user.Email = login;
            }
            else
            {
                user.Phone = "+" + ServerState.NormalizePhone(login);
            }
            return Profile(user);
        }

        /// <summary>
        /// Removes the user with every session, pending code and photo of theirs.
        /// </summary>
        private static object DeleteUser(Call call)
        {
            var user = call.User;
            RemovePhoto(call.State, user);
            call.State.LoginChanges.Remove(user.Id);
            foreach (var token in call.State.Tokens.Where(t => t.Value == user.Id).Select(t => t.Key).ToList())
            {
                call.State.Tokens.Remove(token);
            }
            call.State.Users.Remove(user);
            return new { };
        }

        private static IResult GetFile(string name, HttpContext context)
        {
            var state = context.RequestServices.GetRequiredService<ServerState>();
            lock (state.Sync)
            {
                StoredFile file;
                if (state.Files.TryGetValue(name, out file))
                {
                    return Results.File(file.Content, file.ContentType);
                }
            }
            return Results.NotFound();
        }

        /// <summary>
        /// Empty → null; unix seconds; or a date as dd.MM.yyyy / yyyy-MM-dd (taken as UTC midnight).
        /// </summary>
        private static long? ParseDate(string text)
        {
            text = (text ?? "").Trim();
            if (text.Length == 0)
            {
                return null;
            }
            long seconds;
            if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out seconds))
            {
                return seconds;
            }
            DateTime date;
            if (DateTime.TryParseExact(text, DateFormats, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
            {
                return new DateTimeOffset(date.Date, TimeSpan.Zero).ToUnixTimeSeconds();
            }
            throw new ApiException(Messages.BadBirthDate);
        }

        /// <summary>
        /// Empty or "null" → null; otherwise it must be a JSON object.
        /// </summary>
        private static JsonObject ParseDesign(string text)
        {
            text = (text ?? "").Trim();
            if (text.Length == 0 || text == "null")
            {
                return null;
            }
            try
            {
                var node = JsonNode.Parse(text) as JsonObject;
                if (node != null)
                {
                    return node;
                }
            }
            catch (JsonException)
            {
            }
            throw new ApiException(Messages.BadDesign);
        }
    }
}
