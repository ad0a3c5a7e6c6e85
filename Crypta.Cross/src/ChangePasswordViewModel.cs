/*
 * Checks the form's three fields, then has App.Instance.ChangePassword perform the change. The
 * change is then counted for cloud sync, and users who had biometric login enabled are offered to
 * store the key again. The passwords list opens last.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace Crypta.Cross
{
	class ChangePasswordViewModel : BaseViewModel
	{
		private string _password = "";
		private string _newPassword = "";
		private string _confirmPassword = "";
		private bool _useNumericPassword;

		public string Password { get { return _password; } set { Set(ref _password, value); } }
		public string NewPassword { get { return _newPassword; } set { Set(ref _newPassword, value); } }
		public string ConfirmPassword { get { return _confirmPassword; } set { Set(ref _confirmPassword, value); } }
		public bool UseNumericPassword { get { return _useNumericPassword; } set { Set(ref _useNumericPassword, value); } }

		public ICommand ChangeCommand;

		public ChangePasswordViewModel()
		{
			ChangeCommand = CatchCommand(async () => { await Change(); });
		}

		private async Task Change()
		{
			// All checks run before anything changes: empty fields first, then the match between
			// the new and confirmed passwords.
			if (string.IsNullOrEmpty(Password)) ThrowException("Enter the old password.");
			if (string.IsNullOrEmpty(NewPassword)) ThrowException("Enter the new password.");
			if (string.IsNullOrEmpty(ConfirmPassword)) ThrowException("Confirm the password.");
			if (NewPassword != ConfirmPassword) ThrowException("The passwords did not match.");
			using (LongTask("Changing password..."))
			{
				await App.Instance.ChangePassword(Password, NewPassword);
				// Records the change as pending for the cloud and attempts a backup when sync is
				// active.
				await SyncCloud();
				// Only users who already had biometric login enabled are prompted to save the key
				// again.
				if (Context.Configuration.AuthorizationMode == Configuration.BiometricAuthorizationMode.Enabled)
				{
					await EnableBioAuthenticationIfAvailable();
				}
			}
			// Runs after the LongTask scope has closed.
			await NavigateToPasswords();
		}
	}
}
