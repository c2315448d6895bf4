/*
 * Declares the account endpoints as a Refit client. Refit generates the implementation, sends each
 * call as a POST and returns the raw response body as a string, which fits the Func<Task<string>>
 * that IApiService.RequestAsync accepts. Multipart methods send each parameter as a form field
 * named after the parameter, so renaming a parameter changes the field the server receives.
 * Several paths serve two methods that differ only in the fields they send.
 */
using System.Threading.Tasks;
using Refit;

namespace bravirix.Rest.Api
{
    /// <summary>
    /// The interface-level Accept header applies to every method below.
    /// </summary>
    [Headers("Accept: application/json")]
    public interface IAccountApi
    {
        [Multipart("BraviRixBoundary")]
        [Post("/account/login")]
        Task<string> Login(string phone_or_mail, string password, string device);
        /// <summary>
        /// "Authorization: Bearer" carries only the scheme. Refit fills in the token through the
        /// authorization value getter on its settings, when one is configured.
        /// </summary>
        [Post("/account/profile")]
        [Headers("Authorization: Bearer")]
        Task<string> Profile();
        /// <param name="language">ru|uz</param>
        [Multipart("BraviRixBoundary")]
        [Post("/account/registration")]
        Task<string> RegistrationPass1(string phone_or_mail, string name, string device,string language);
        [Multipart("BraviRixBoundary")]
        [Post("/account/registration")]
        Task<string> RegistrationPass2(string phone_or_mail, string code, string password, string device, string language);
        [Multipart("BraviRixBoundary")]
        [Post("/account/editmailphone")]
        [Headers("Authorization: Bearer")]
        Task<string> ChangeLoginPass1(string phone_or_mail);
        [Multipart("BraviRixBoundary")]
        [Post("/account/editmailphone")]
        [Headers("Authorization: Bearer")]
        Task<string> ChangeLoginPass2(string phone_or_mail, string code);
        [Multipart("BraviRixBoundary")]
        [Post("/account/editprofile")]
        [Headers("Authorization: Bearer")]
        Task<string> UpdateProfile(string name, string birth_date, int sex, string password);
        [Multipart("BraviRixBoundary")]
        [Post("/account/editprofile")]
        [Headers("Authorization: Bearer")]
        Task<string> UpdateDesign(string design);
        [Multipart("BraviRixBoundary")]
        [Post("/account/editprofile")]
        [Headers("Authorization: Bearer")]
        Task<string> UpdateLanguage(string language);
        /// <summary>
        /// The StreamPart is sent as a file part of the multipart body.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/account/editprofile")]
        [Headers("Authorization: Bearer")]
        Task<string> UpdatePhotoRaw(StreamPart photo);
        [Post("/account/deletephoto")]
        [Headers("Authorization: Bearer")]
        Task<string> DeletePhoto();
        [Post("/account/logout")]
        [Headers("Authorization: Bearer")]
        Task<string> Logout();
        [Post("/account/deleteuser")]
        [Headers("Authorization: Bearer")]
        Task<string> DeleteUser();
        [Multipart("BraviRixBoundary")]
        [Post("/account/forgotpassword")]
        Task<string> ForgotPass1(string phone_or_mail);
        [Multipart("BraviRixBoundary")]
        [Post("/account/forgotpassword")]
        Task<string> ForgotPass2(string phone_or_mail, string code,string password,string device);
        /// <summary>
        /// Sends the push token.
        /// </summary>
        /// <param name="pushtoken">COC:{token} Android:{token} Apple:{token}</param>
        [Multipart("BraviRixBoundary")]
        [Post("/account/tokenpush")]
        [Headers("Authorization: Bearer")]
        Task<string> SendPushToken(string pushtoken);
        /// <summary>
        /// Without Multipart, the phone parameter goes into the query string, as Refit does for
        /// parameters not named in the path.
        /// </summary>
        [Post("/account/awaiting")]
        [Headers("Authorization: Bearer")]
        Task<string> Awaiting(string phone);
    }
}
