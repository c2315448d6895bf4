// Stand-in for the app's REST server: the /account/ methods (sign in and out, profile, push token).
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static class AccountEndpoints
    {
        private static readonly string[] Languages = { "ru", "en" };
        private static readonly string[] DateFormats = { "dd.MM.yyyy", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ssZ" };

        public static void Map(WebApplication app)
        {
            Api.Post(app, "/account/login", false, Login);
            Api.Post(app, "/account/profile", true, call => Profile(call.User));
            Api.Post(app, "/account/tokenpush", true, TokenPush);
            Api.Post(app, "/account/logout", true, Logout);
            Api.Post(app, "/account/editprofile", true, EditProfile);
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

            user.Name = name;
            user.BirthDate = birthDate;
            user.Sex = sex;
            user.Password = password;
            user.Language = language;
            user.Design = design;
            return Profile(user);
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
