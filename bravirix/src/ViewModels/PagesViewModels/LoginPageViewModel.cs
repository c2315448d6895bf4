/*
 * Validates the two sign-in fields and, if both pass, sends them with the device platform to the
 * account API. On success, the returned token goes to the user manager and the password field is
 * cleared.
 */
using System.Reactive;
using System.Threading.Tasks;
using Ascetic.Validations;
using bravirix.Models.RestResponse;
using bravirix.Rest.Api;
using ReactiveUI;
using Splat;
using Xamarin.Forms;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// Sign-in with a phone or an e-mail and a password; the token the server returns starts the
    /// session.
    /// </summary>
    public class LoginPageViewModel : BasePageViewModel
    {
        private readonly IAccountApi accountApi;

        public ValidatableObject<string> PhoneOrEmail { get; } = new ValidatableObject<string>();

        public ValidatableObject<string> Password { get; } = new ValidatableObject<string>();

        public ReactiveCommand<Unit, Unit> SignInCommand { get; }

        public LoginPageViewModel()
        {
            accountApi = Locator.Current.GetService<IAccountApi>();
            PhoneOrEmail.Validations.Add(new IsNotNullOrEmptyRule<string>());
            Password.Validations.Add(new IsNotNullOrEmptyRule<string>());

            SignInCommand = ReactiveCommand.CreateFromTask(SignIn);
            SignInCommand.IsExecuting.BindTo(this, vm => vm.IsBusy);
            SetupErrors();
        }

        private async Task SignIn()
        {
            // Both fields are validated before either result is checked, so short-circuiting never
            // skips the second one.
            var phoneValid = PhoneOrEmail.Validate();
            var passwordValid = Password.Validate();
            if (!phoneValid || !passwordValid)
            {
                return;
            }

            // Only the login is trimmed; the password is sent as typed.
            var response = await RequestApi<LoginResult>(() => accountApi.Login(PhoneOrEmail.Value.Trim(), Password.Value, Device.RuntimePlatform));
            if (response.IsSuccess)
            {
                // The password is cleared only on success; after a failed attempt it stays for
                // another try.
                Password.Value = null;
                _userManager.Login(response.Result.Token);
            }
        }
    }
}
