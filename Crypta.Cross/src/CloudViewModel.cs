/*
 * Holds the cloud account form state and performs the one account action selected by Status. Ok
 * validates only the fields the current status needs and asks for confirmation before Unregister.
 * It then runs the matching private action under a busy indicator. Two-step flows move forward by
 * building a fresh CloudView with a new view model in the next status rather than changing Status
 * in place. PreRegister leads to ConfirmRegistration and carries username and password, while
 * PreResetPassword leads to ConfirmResetPassword and carries only the username. Successful actions
 * write the cloud username, password and sync flag into Context.Configuration and save it.
 */
using Pelnevik.Cross;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Crypta.Cross
{
    class CloudViewModel : BaseViewModel
    {
        /// <summary>
        /// Every value is handled by the view's GetControlList, GetOkText and Ok's dispatch, so a
        /// new status needs a case in each.
        /// </summary>
        public enum StatusEnum{ Login, PreRegister, ConfirmRegistration, ChangePassword, Unregister, PreResetPassword, ConfirmResetPassword}

        /// <summary>
        /// Each setter goes through Set, and the view keys its bindings on these same property
        /// names.
        /// </summary>
        string _username = "";
        public string Username { get => _username; set => Set(ref _username, value); }
        string _oldPassword = "";
        public string OldPassword { get => _oldPassword; set => Set(ref _oldPassword, value); }
        string _password = "";
        public string Password { get => _password; set => Set(ref _password, value); }
        string _confirmPassword = "";
        public string ConfirmPassword { get => _confirmPassword; set => Set(ref _confirmPassword, value); }
        string _token = "";
        public string Token { get => _token; set => Set(ref _token, value); }
        /// <summary>
        /// This starts as Login but is always overwritten by the constructor argument.
        /// </summary>
        StatusEnum _status = StatusEnum.Login;
        public StatusEnum Status { get => _status; set => Set(ref _status, value); }

        public ICommand OkCommand;
        public ICommand ResetPasswordCommand;

        public CloudViewModel(StatusEnum status)
        {
            Status = status;
            // PreRegister starts blank so a new account is not prefilled with the stored one.
            // Callers that use object initializers, such as { Username = Username }, override this
            // value after the constructor runs.
            Username = Status == CloudViewModel.StatusEnum.PreRegister ? "" : Context.Configuration.CloudUsername;
            OldPassword = "";
            Password = "";
            ConfirmPassword = "";

            OkCommand = CatchCommand(async () => await Ok());
            ResetPasswordCommand = CatchCommand(async () => await GoResetPassword());

        }

        /// <summary>
        /// The checks run from general to status-specific. ConfirmRegistration needs username and
        /// token but no password, PreResetPassword needs only the username, and
        /// ConfirmResetPassword needs password, matching confirmation and token.
        /// </summary>
        private async Task Ok()
        {
            

            if (string.IsNullOrEmpty(Username))
            {
                ThrowException("Enter the email address.");
            }

            // Only the presence of '@' is checked, so "a@" passes.
            if (Username.IndexOf('@') < 0)
            {
                ThrowException("Enter a valid email address as username");
            }

            if (Status == StatusEnum.ChangePassword && string.IsNullOrEmpty(OldPassword))
            {
                ThrowException("Enter the old password.");
            }

            // ConfirmRegistration is exempt because its password field is hidden. It may still
            // carry a password from PreRegister.
            if ((Status != StatusEnum.PreResetPassword && Status != StatusEnum.ConfirmRegistration) 
                && string.IsNullOrEmpty(Password)) {


                ThrowException("Enter the password.");
            }

            // These are the three statuses that set a new password, and they all show the
            // confirmation box.
            if ( Status == StatusEnum.PreRegister || Status == StatusEnum.ChangePassword || 
                Status == StatusEnum.ConfirmResetPassword)
            {
                if (string.IsNullOrEmpty(ConfirmPassword))
                {
                    ThrowException("Confirm the password.");
                }

                if (Password != ConfirmPassword)
                {
                    ThrowException("The passwords did not match.");
                }
            }

            if (Status == StatusEnum.ConfirmRegistration || Status == StatusEnum.ConfirmResetPassword)
            {
                if (string.IsNullOrEmpty(Token))
                {
                    ThrowException("Enter the confirmation code");
                }
            }

            // Only Unregister waits on the confirmation prompt. Every other status proceeds
            // directly.
            bool ask = false;
            if (Status == StatusEnum.Unregister)
            {
                ask = await ShowMessage("Warning", "Delete the account " + Username + "?", "Delete", "No");
            } else
            {
                ask = true;
            }

            if (ask)
            {
                await TryCatch(async () =>
                {
                    // The using block disposes the LongTask result when the action finishes or
                    // throws.
                    using (LongTask("Contacting cloud..."))
                    {
                        if (Status == StatusEnum.Login)
                        {
                            await Login();
                        }
                        else if (Status == StatusEnum.PreRegister)
                        {
                            await PreRegister();
                        } 
                        else if (Status == StatusEnum.ConfirmRegistration)
                        {
                            await ConfirmRegistration();
                        }
                        else if (Status == StatusEnum.ChangePassword)
                        {
                            await ChangePassword();
                        }
                        else if (Status == StatusEnum.Unregister)
                        {
                            await Unregister();
                        }
                        else if (Status == StatusEnum.PreResetPassword)
                        {
                            await PreResetPassword();
                        }
                        else if (Status == StatusEnum.ConfirmResetPassword)
                        {
                            await ConfirmResetPassword();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The service is created with the entered credentials, so the login call checks them
        /// before anything is stored locally.
        /// </summary>
        private async Task Login()
        {
            await new GCloudSpaceService(Context.HttpFactory, Username, Password).Login();

            Context.Configuration.CloudUsername = Username;
            Context.Configuration.CloudPassword = Password;
            // The sync flag is reset and saved before CloudEnableSync runs.
            Context.Configuration.CloudSync = false;
            await Context.SaveConfiguration();
            await CloudEnableSync(false);
        }

        /// <summary>
        /// This registers with the cloud, then moves to the confirmation step with the same
        /// username and password, so the later confirmation can store credentials without asking
        /// again.
        /// </summary>
        private async Task PreRegister()
        {
            await new GCloudSpaceService(Context.HttpFactory, true).PreRegister(Username, Password);

            // The initializer runs after the constructor, replacing its configuration username
            // with the one just registered.
            var view = new CloudView(new CloudViewModel(StatusEnum.ConfirmRegistration) { Username = Username, Password = Password });
            NavigationService.Navigate(view, true);
        }


        /// <summary>
        /// The registration is confirmed with the emailed code. What happens next depends on
        /// whether a password came through from PreRegister.
        /// </summary>
        private async Task ConfirmRegistration()
        {
            await new GCloudSpaceService(Context.HttpFactory, true).ConfirmRegistration(Username, Token);
            // With no carried password, credentials cannot be stored, so the user is sent to Login
            // with the username prefilled.
            if (Password == "")
            {
                var view = new CloudView(new CloudViewModel(StatusEnum.Login) { Username = Username });
                NavigationService.Navigate(view, false);
            } else
            {
                Context.Configuration.CloudUsername = Username;
                Context.Configuration.CloudPassword = Password;
                Context.Configuration.CloudSync = false;
                await Context.SaveConfiguration();
                // Unlike Login, this path passes true to CloudEnableSync.
                await CloudEnableSync(true);
            }

        }

        /// <summary>
        /// The service authenticates with the old password and sets the new one.
        /// </summary>
        private async Task ChangePassword()
        {
            await new GCloudSpaceService(Context.HttpFactory, Username, OldPassword).ChangePassword(Password);

            // Another account's password is not stored with the stored account's username.
            if (!Context.Configuration.IsCloud() || Context.Configuration.CloudUsername == Username)
            {
                Context.Configuration.CloudPassword = Password;
                await Context.SaveConfiguration();
            }

            // With no stored account, the changed account becomes the stored one, sync reset to
            // false.
            if (!Context.Configuration.IsCloud())
            {
                Context.Configuration.CloudUsername = Username;
                await CloudEnableSync(false);
            }

            await NavigateToPasswords();
        }

        /// <summary>
        /// The account is deleted with the entered credentials, then the stored username, password
        /// and sync flag are cleared, so IsCloud reports false afterwards.
        /// </summary>
        private async Task Unregister()
        {
            await new GCloudSpaceService(Context.HttpFactory, Username, Password).Unregister(Username, Password);

            Context.Configuration.CloudPassword = Password;
            await Context.SaveConfiguration();

            Context.Configuration.CloudUsername = "";
            Context.Configuration.CloudPassword = "";
            Context.Configuration.CloudSync = false;
            await Context.SaveConfiguration();

            await NavigateToPasswords();
        }

        /// <summary>
        /// This requests a reset code by email, then opens the confirmation step with only the
        /// username carried over.
        /// </summary>
        private async Task PreResetPassword()
        {
            await new GCloudSpaceService(Context.HttpFactory, true).PreResetPassword(Username);

            var view = new CloudView(new CloudViewModel(StatusEnum.ConfirmResetPassword) { Username = Username });
            NavigationService.Navigate(view, true);
        }

        /// <summary>
        /// This sets the new password using the emailed code, then updates stored settings the same
        /// way ChangePassword does.
        /// </summary>
        private async Task ConfirmResetPassword()
        {
            await new GCloudSpaceService(Context.HttpFactory, true).ConfirmResetPassword(Username, Password, Token);

            // Another account's password is not stored with the stored account's username.
            if (!Context.Configuration.IsCloud() || Context.Configuration.CloudUsername == Username)
            {
                Context.Configuration.CloudPassword = Password;
                await Context.SaveConfiguration();
            }

            if (!Context.Configuration.IsCloud())
            {
                Context.Configuration.CloudUsername = Username;
                await CloudEnableSync(false);
            }

            await NavigateToPasswords();
        }


        /// <summary>
        /// This opens the reset flow in a new view prefilled with the current username. Status here
        /// is not changed.
        /// </summary>
        private async Task GoResetPassword()
        {
            var view = new CloudView(new CloudViewModel(StatusEnum.PreResetPassword) { Username = Username });
            NavigationService.Navigate(view, true);

            // This awaits an already completed task, so the method finishes right after
            // navigating.
            await Task.FromResult(0);
        }
    }
}
