/*
 * Unlocks the database with the master password. Login checks the cloud, loads the database, keeps
 * the password in Context, saves the configuration, may offer biometric storage and opens the
 * password list. The biometric path loads a stored key into Password and runs LoginCommand, so
 * both paths share Login. Menu opens restore, cloud, reset and info actions before login.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelnevik.Cross;
using Pelnevik.Cross.UI;

namespace Crypta.Cross
{
	class LoginViewModel : BaseViewModel
	{
		bool _useNumericPassword;
		string _password = "";

		public ICommand LoginCommand;
		public ICommand LoginBioCommand;
		public ICommand MenuCommand;
		public bool FromLogout;

		public bool UseNumericPassword
		{
			get { return _useNumericPassword; }
			set { Set(ref _useNumericPassword, value, nameof(UseNumericPassword)); }
		}

		public string Password
		{
			get { return _password; }
			set { Set(ref _password, value, nameof(Password)); }
		}

		public LoginViewModel(bool fromLogout = false)
		{
			FromLogout = fromLogout;

			LoginCommand = CatchCommand(async () => await Login());
			LoginBioCommand = CatchCommand(async () => await UseBioAuthenticationIfEnabled());
			MenuCommand = CatchCommand(async () => await Menu());

			if (IsBioAuthenticationEnabled())
			{
				// This is called only when the biometric mode is Enabled, and its result is
				// discarded.
				_ = BiometricAuthenticationService.IsSupported();
			}
		}

		private async Task Login()
		{
			if (string.IsNullOrEmpty(Password))
			{
				ThrowException("Enter the password.");
			}

			using (LongTask("Login in progress..."))
			{
				Context.IsReadOnly = false;
				Context.IsCloudSync = true;
				var go = true;
				if (Context.IsCloudSync)
				{
					try
					{
						go = await CloudCheckSync();
					}
					catch
					{
						// A failed cloud check offers three choices. Answer 0 continues in
						// read-only mode, and answer 1 sets only Context.IsCloudSync to false. Any
						// other answer stops the login.
						var response = await ShowMessageService.ShowMessage("Cloud",
							"Cannot contact cloud. Do you want to continue?",
							new[] { "Yes, using read-only mode", "Yes, disabling sync (temporary)", "No" },
							2, 2);
						if (response == 0)
						{
							Context.IsReadOnly = true;
						}
						else if (response == 1)
						{
							Context.IsCloudSync = false;
						}
						else
						{
							go = false;
						}
					}
				}

				if (go)
				{
					// LoadDatabase reports whether a cloud backup is due. The backup runs only
					// while sync is still on, so choosing answer 1 above skips it.
					var saveToCloud = await Context.LoadDatabase(Password);
					if (saveToCloud && Context.IsCloudSync)
					{
						await BackupToCloud(false);
					}

					// The password is kept only once LoadDatabase has returned.
					Context.Password = Password;
					await Context.SaveConfiguration();

					// Save password in bio only if still set to Ask.
					if (Context.Configuration.AuthorizationMode == Configuration.BiometricAuthorizationMode.Ask)
					{
						await EnableBioAuthenticationIfAvailable();
					}

					await NavigateToPasswords();
				}
			}
		}

		private async Task Menu()
		{
			var menuViewModel = new MenuViewModel();
			// The menu reachable before login offers these four entries, each backed by a fresh
			// MenuViewModel.
			var buttons = new List<GCommandButton>();
			buttons.Add(new GCommandButton("Restore", menuViewModel.RestoreMenuCommand));
			buttons.Add(new GCommandButton("Cloud", menuViewModel.CloudMenuCommand));
			buttons.Add(new GCommandButton("Reset database", menuViewModel.ResetCommand));
			buttons.Add(new GCommandButton("Info", menuViewModel.AboutCommand));

			var menuView = new MenuView(menuViewModel, buttons);
			NavigationService.Navigate(menuView);

			await Task.FromResult(0);
		}


		public bool IsBioAuthenticationEnabled()
		{
			return Context.Configuration.AuthorizationMode == Configuration.BiometricAuthorizationMode.Enabled;
		}

		public async Task UseBioAuthenticationIfEnabled()
		{
			if (IsBioAuthenticationEnabled())
			{
				var resetMode = false;

				var confirm = true;
				// A confirmation prompt is shown only for services that provide no confirmation UI
				// of their own.
				if (!BiometricAuthenticationService.ProvidesUIConfirmation)
				{
					confirm = await ShowMessage(BiometricAuthenticationService.Name, "Unlock Crypta using " + BiometricAuthenticationService.Name + "? ", "Use " + BiometricAuthenticationService.Name, "Enter master password");
				}

				if (confirm)
				{
					try
					{
						// Biometric ask permission if key was saved.
						var (ok, password) = await BiometricAuthenticationService.LoadKey(BioAuthenticationKeyName);

						// On success the loaded key becomes Password, and the normal Login runs
						// through LoginCommand.
						if (ok)
						{
							Password = password;
							LoginCommand.Execute(null);
						}
					}
					catch (Exception ex)
					{
						await ShowMessage(ErrorText, $"An error occured using {BiometricAuthenticationService.Name}: {ex?.Message}. Please enter it again.", "OK");
						resetMode = true;
					}

					// After an error the mode falls back to Ask, so the next password login calls
					// EnableBioAuthenticationIfAvailable again.
					if (resetMode)
					{
						Context.Configuration.AuthorizationMode = Configuration.BiometricAuthorizationMode.Ask;
						await Context.SaveConfiguration();
					}
				}
			}
		}

		public string GetBiometricAuthenticationDescription()
		{
			return BiometricAuthenticationService.Name;
		}
	}
}
