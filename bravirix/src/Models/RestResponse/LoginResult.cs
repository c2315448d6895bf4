/*
 * The sign-in response, which carries only the session token string.
 */
namespace bravirix.Models.RestResponse
{
    public class LoginResult
    {
        public string Token { get; set; }
    }
}
