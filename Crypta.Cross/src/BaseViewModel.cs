/*
 * Shared base for the app's view models. It copies the app title and button captions from
 * App.Instance, wires the menu commands, and holds the navigation, cloud backup/restore and
 * biometric-login flows that derived view models call. Cloud transfers all use one remote path,
 * "Crypta/" plus the database file name. The configuration's pending-change count and stored ETag
 * record how far the local copy has drifted from the cloud. Each successful backup or restore sets
 * the count to zero, stores the fresh ETag and saves the configuration. Navigation checks state
 * first: an empty Context.Password sends the user to login, and a missing database sends them to
 * registration.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Crypta.Cross
{
	class BaseViewModel : GDefaultViewModel
	{
		/// <summary>
		/// Key under which EnableBioAuthenticationIfAvailable stores the master password with the
		/// biometric service and DisableBioAuthentication removes it, so both must use this same
		/// name.
		/// </summary>
		protected const string BioAuthenticationKeyName = "CryptaMasterPassword";

		public string InfoText { get { return _infoText; } set { Set(ref _infoText, value); } }

		/// <summary>
		/// Each access reads the App.Instance singleton, so every view model sees the same
		/// configuration and session state.
		/// </summary>
		protected App Context { get { return App.Instance; } }
		/// <summary>
		/// Services are looked up from the provider on every access rather than held in a field.
		/// </summary>
		protected INavigationService NavigationService { get { return serviceProvider.UseService<INavigationService>(); } }
		protected IShowMessageService ShowMessageService { get { return serviceProvider.UseService<IShowMessageService>(); } }
		protected IBiometricAuthenticationService BiometricAuthenticationService { get { return serviceProvider.UseService<IBiometricAuthenticationService>(); } }

		/// <summary>
		/// Public fields, each created in the constructor; all but PasswordsCommand are wrapped by
		/// CatchCommand.
		/// </summary>
		public ICommand AboutCommand;
		public ICommand RestoreFromCloudCommand;
		public ICommand RestoreFromFileCommand;
		public ICommand LogoutCommand;
		public ICommand EnableBioAuthenticationCommand;
		public ICommand DisableBioAuthenticationCommand;
		public ICommand CloudLoginCommand;
		public ICommand CloudPreRegisterCommand;
		public ICommand CloudConfirmRegistrationCommand;
		public ICommand PasswordsCommand;

		private string _infoText = "";

		/// <summary>
		/// The app-wide service provider goes to the base class first, so serviceProvider is set
		/// before any service property below is read.
		/// </summary>
		public BaseViewModel() : base(App.Instance.ServiceProvider)
		{
			Title = App.Instance.Title;

			OkText = App.Instance.OkText;
			CancelText = App.Instance.CancelText;
			ErrorText = App.Instance.ErrorText;

			AboutCommand = CatchCommand(async () => { await About(); });
			RestoreFromCloudCommand = CatchCommand(async () => { await CloudRestore(); });
			// NavigateToLogin runs after RestoreFromFile returns even when the warning or the
			// picker was dismissed, so the login page opens either way.
			RestoreFromFileCommand = CatchCommand(async () => { await RestoreFromFile(); await NavigateToLogin(false); });
			LogoutCommand = CatchCommand(async () => { await Logout(); });
			EnableBioAuthenticationCommand = CatchCommand(async () => { await EnableBioAuthentication(); });
			DisableBioAuthenticationCommand = CatchCommand(async () => { await DisableBioAuthentication(); });
			CloudLoginCommand = CatchCommand(async () => { await CloudLogin(); });
			CloudPreRegisterCommand = CatchCommand(async () => { await CloudPreRegister(); });
			CloudConfirmRegistrationCommand = CatchCommand(async () => { await CloudConfirmRegistration(); });
			PasswordsCommand = new GCommand(async () => { await NavigateToPasswords(); });

			// InfoText is only ever set inside UpdateInfoText, so later changes to sync state show
			// only after UpdateInfoText is called again.
			UpdateInfoText();
		}

		/// <summary>
		/// Goes back when the navigation stack allows it; otherwise it opens the passwords list, or
		/// login if no password is set.
		/// </summary>
		protected override Task OnCancel()
		{
			if (NavigationService.CanGoBack()) return base.OnCancel();
			return NavigateToPasswords();
		}

		/// <summary>
		/// Picks the banner text in priority order. It is blank when HasInfoText finds nothing to
		/// show, then shows the pending count (3 gives "3 CHANGE(S) NOT SYNCED"). For a cloud
		/// account with sync on it then shows the temporary-disable notice or, failing that, the
		/// read-only notice, and otherwise "SYNC DISABLED".
		/// </summary>
		public void UpdateInfoText()
		{
			if (HasInfoText() == false) InfoText = "";
			else if (Context.Configuration.CloudPendingChangeCount > 0) InfoText = Context.Configuration.CloudPendingChangeCount + " CHANGE(S) NOT SYNCED";
			else if (Context.Configuration.IsCloud() && Context.Configuration.IsCloudSync()) InfoText = Context.IsCloudSyncTemporaryDisabled ? "CLOUD SYNC DISABLED (TEMPORARY)" : "READ-ONLY MODE";
			else InfoText = "SYNC DISABLED";
		}

		/// <summary>
		/// True when any one of four conditions holds: pending unsynced changes, sync temporarily
		/// disabled, a read-only session, or a cloud account with sync switched off.
		/// </summary>
		private bool HasInfoText()
		{
			if (Context.Configuration.CloudPendingChangeCount > 0) return true;
			if (Context.IsCloudSyncTemporaryDisabled) return true;
			if (Context.IsReadOnly) return true;
			if ((Context.Configuration.IsCloud() && (Context.Configuration.IsCloudSync() == false))) return true;
			return false;
		}

		private async Task About()
		{
			GAboutViewModel vm = new GAboutViewModel(App.Instance.ServiceProvider, Title, App.Instance.Version, App.Instance.CopyrightYears, App.Instance.PrivacyUrl);
			App.Instance.ServiceProvider.UseService<INavigationService>().Navigate(new GAboutView(vm), true, null);
			await Task.FromResult(0);
		}

		private async Task RestoreFromFile()
		{
			// Restore replaces the local database, so declining here returns before the picker
			// opens.
			if (await ShowMessage("Warning", "Restoring the file will clear the existing database and password.", "Restore", "Cancel") == false) return;

			IFileOpenPickerService fileOpenPickerService = App.Instance.ServiceProvider.UseService<IFileOpenPickerService>();
			using (LongTask("Restoring from file..."))
			{
				// A null result skips the restore and leaves the existing database in place.
				byte[]? data = await fileOpenPickerService.Pick(Context.DatabaseFilename);
				if (data != null)
				{
					await Restore(data, true);
				}
			}
		}

		/// <summary>
		/// Login opens only when the restore returns true; a declined prompt or a failure inside
		/// TryCatch leaves the user on the current page.
		/// </summary>
		private async Task CloudRestore()
		{
			using (LongTask("Restoring from cloud..."))
			{
				if (await RestoreFromCloud(true, true))
				{
					await NavigateToLogin();
				}
			}
		}

		/// <summary>
		/// Uploads the whole local database to the fixed cloud path and returns true on success.
		/// With prompt set, the user must first confirm overwriting the backup; declining returns
		/// false without contacting the cloud.
		/// </summary>
		protected async Task<bool> BackupToCloud(bool prompt)
		{
			bool ok = false;
			if (prompt) ok = await ShowMessage("Warning", "You are backupping to cloud account " + Context.Configuration.CloudUsername + ". The backup will overwrite the existing backup.", "Backup", "Cancel");
			else ok = true;
			if (ok)
			{
				// Cleared so that an exception inside TryCatch leaves the result false.
				ok = false;
				await TryCatch(async () =>
				{
					try
					{
						IHttpFactory httpFactory = serviceProvider.UseService<IHttpFactory>();
						GCloudSpaceService cloud = new GCloudSpaceService(httpFactory, Context.Configuration.CloudUsername, Context.Configuration.CloudPassword);
						byte[] data = await Context.LoadDatabase();
						await cloud.Upload("Crypta/" + Context.DatabaseFilename, data);
						Context.Configuration.CloudPendingChangeCount = 0;
						// Fetched after the upload so the stored ETag matches the backup just
						// written, which is what CloudCheckSync later compares against.
						Context.Configuration.CloudETag = await GetCloudETag();
						await Context.SaveConfiguration();
						ok = true;
					}
					catch
					{
						// Any exception in the steps above, including loading the database or
						// saving the configuration, is replaced by this one cloud-unavailable
						// message before TryCatch sees it.
						ok = false;
						throw new Exception("Cannot contact the Cloud.\n\nThe changes will be synced when the Cloud will be available.");
					}
				});
			}
			return ok;
		}

		/// <summary>
		/// Optional confirmation around the private overload; returns false when the user declines.
		/// </summary>
		protected async Task<bool> RestoreFromCloud(bool prompt, bool resetAuthorization)
		{
			bool ok;
			if (prompt) ok = await ShowMessage("Warning", "You are restoring data from cloud account " + Context.Configuration.CloudUsername + ".", "Restore", "Cancel");
			else ok = true;
			if (ok) ok = await RestoreFromCloud(resetAuthorization);
			return ok;
		}

		/// <summary>
		/// Downloads the backup, restores it, then records zero pending changes and the current
		/// cloud ETag. ok becomes true only if every step finishes, because an exception skips that
		/// assignment.
		/// </summary>
		private async Task<bool> RestoreFromCloud(bool resetAuthorization)
		{
			bool ok = false;
			await TryCatch(async () =>
			{
				GCloudSpaceService cloud = new GCloudSpaceService(serviceProvider.UseService<IHttpFactory>(), Context.Configuration.CloudUsername, Context.Configuration.CloudPassword);
				byte[] data = await cloud.Download("Crypta/" + Context.DatabaseFilename);
				await Restore(data, resetAuthorization);
				Context.Configuration.CloudPendingChangeCount = 0;
				Context.Configuration.CloudETag = await GetCloudETag();
				await Context.SaveConfiguration();
				ok = true;
			});
			return ok;
		}

		private async Task Restore(byte[] data, bool resetAuthorization)
		{
			await Context.RestoreDatabase(data, resetAuthorization);
		}

		/// <summary>
		/// Clearing the in-memory password is what makes NavigateToPasswords and
		/// NavigateToMoneyAccounts send the user back to login.
		/// </summary>
		private async Task Logout()
		{
			Context.Password = "";
			await NavigateToLogin(true);
		}

		public async Task NavigateToRegister()
		{
			NavigationService.Navigate(new RegisterView(new RegisterViewModel()));
			await Task.FromResult(0);
		}

		/// <summary>
		/// fromLogout is handed to LoginViewModel; with no database on the device, registration
		/// opens instead.
		/// </summary>
		public async Task NavigateToLogin(bool fromLogout = false)
		{
			if (await Context.DatabaseExists())
			{
				NavigationService.Navigate(new LoginView(new LoginViewModel(fromLogout)), false, null);
			}
			else
			{
				await NavigateToRegister();
			}
		}

		public async Task NavigateToPasswords()
		{
			if (Context.Password != "")
			{
				NavigationService.Navigate(new ItemsView(new ItemsViewModel()));
			}
			else
			{
				await NavigateToLogin();
			}
		}

		public async Task NavigateToMoneyAccounts()
		{
			if (Context.Password != "")
			{
				NavigationService.Navigate(new MoneyAccountsView(new MoneyAccountsViewModel()));
			}
			else
			{
				await NavigateToLogin();
			}
		}

		/// <summary>
		/// Called after a local change. With cloud sync configured, the pending count goes up by
		/// one and is saved; then, if the session's sync is active, a backup runs and on success
		/// resets the count to zero. For example, a count of 2 becomes 3; if the backup fails, 3
		/// stays and shows in the banner.
		/// </summary>
		public async Task SyncCloud()
		{
			if (Context.Configuration.IsCloudSync())
			{
				Context.Configuration.CloudPendingChangeCount++;
				await Context.SaveConfiguration();
			}
			if (Context.IsCloudSync) await BackupToCloud(false);
		}

		/// <summary>
		/// CloudCheckSync treats a null or empty result as nothing to compare and backs up instead.
		/// </summary>
		protected async Task<string> GetCloudETag()
		{
			GCloudSpaceService cloud = new GCloudSpaceService(Context.HttpFactory, Context.Configuration.CloudUsername, Context.Configuration.CloudPassword);
			return await cloud.GetETag("Crypta/" + Context.DatabaseFilename);
		}

		/// <summary>
		/// Brings the local and cloud copies together before turning sync on: a forced backup, a
		/// comparison when a local database exists, or a plain restore otherwise. CloudSync is
		/// saved only if that step succeeded, yet the passwords page opens in either case.
		/// </summary>
		protected async Task CloudEnableSync(bool forceBackup)
		{
			await TryCatch(async () =>
			{
				using (LongTask("Enabling cloud sync..."))
				{
					bool ok;
					if (forceBackup) ok = await BackupToCloud(false);
					else if (await Context.DatabaseExists()) ok = await CloudCheckSync();
					else ok = await RestoreFromCloud(false);
					if (ok)
					{
						Context.Configuration.CloudSync = true;
						await Context.SaveConfiguration();
					}
					await NavigateToPasswords();
				}
			});
		}

		/// <summary>
		/// Chooses a direction by comparing ETags as strings. If the cloud ETag sorts at or before
		/// the stored one, the local copy is backed up. If it sorts after, the cloud copy is
		/// restored when nothing is pending; otherwise the user decides. For example, stored "a1"
		/// and cloud "a2" with 0 pending gives a restore, and with 4 pending gives the prompt. A
		/// null stored ETag makes any non-empty cloud ETag sort after it.
		/// </summary>
		protected async Task<bool> CloudCheckSync()
		{
			bool result;
			string cloudETag = await GetCloudETag();
			if (string.IsNullOrEmpty(cloudETag))
			{
				result = await BackupToCloud(false);
			}
			else
			{
				if (cloudETag.CompareTo(Context.Configuration.CloudETag) <= 0)
				{
					result = await BackupToCloud(false);
				}
				else
				{
					if (Context.Configuration.CloudPendingChangeCount == 0)
					{
						result = await RestoreFromCloud(false);
					}
					else
					{
						result = await CloudBackupOrRestore(false);
					}
				}
			}
			return result;
		}

		private async Task<bool> CloudBackupOrRestore(bool resetAuthorization)
		{
			bool result;
			// Index 0 (Local) backs up after a further overwrite confirmation and 1 (Cloud)
			// restores; any other result returns false.
			int r = await ShowMessageService.ShowMessage("Cloud", "Which is the most up-to-date database?", new string[] { "Local", "Cloud", "Cancel" }, 0, 2);
			if (r == 0) result = await BackupToCloud(true);
			else if (r == 1) result = await RestoreFromCloud(resetAuthorization);
			else result = false;
			return result;
		}

		/// <summary>
		/// Only the sync flag is cleared; the pending count and stored ETag are kept.
		/// </summary>
		protected async Task CloudDisableSync()
		{
			await TryCatch(async () =>
			{
				Context.Configuration.CloudSync = false;
				await Context.SaveConfiguration();
				await NavigateToPasswords();
			});
		}

		/// <summary>
		/// Adds at most one toggle, and none when biometrics are unsupported. Ask and Disabled both
		/// offer enabling, only Enabled offers disabling, and any other mode adds nothing.
		/// </summary>
		protected async Task AddBioAuthenticationMenus(List<GCommandButton> buttons)
		{
			bool bioAuthSupported = await BiometricAuthenticationService.IsSupported();
			switch (Context.Configuration.AuthorizationMode)
			{
				case Configuration.BiometricAuthorizationMode.Ask:
					if (bioAuthSupported) buttons.Add(new GCommandButton("Enable login using " + BiometricAuthenticationService.Name, EnableBioAuthenticationCommand));
					break;
				case Configuration.BiometricAuthorizationMode.Enabled:
					if (bioAuthSupported) buttons.Add(new GCommandButton("Disable login using " + BiometricAuthenticationService.Name, DisableBioAuthenticationCommand));
					break;
				case Configuration.BiometricAuthorizationMode.Disabled:
					if (bioAuthSupported) buttons.Add(new GCommandButton("Enable login using " + BiometricAuthenticationService.Name, EnableBioAuthenticationCommand));
					break;
			}
		}

		/// <summary>
		/// Sets the mode to Ask rather than Enabled and logs out; no key is stored here.
		/// </summary>
		protected async Task EnableBioAuthentication()
		{
			Context.Configuration.AuthorizationMode = Configuration.BiometricAuthorizationMode.Ask;
			await Context.SaveConfiguration();
			await Logout();
		}

		/// <summary>
		/// The mode is saved and the page popped before the key is removed, and a failure while
		/// removing the key is swallowed, so the mode change stands.
		/// </summary>
		protected async Task DisableBioAuthentication()
		{
			Context.Configuration.AuthorizationMode = Configuration.BiometricAuthorizationMode.Disabled;
			await Context.SaveConfiguration();
			NavigationService.Back();
			try
			{
				if (await BiometricAuthenticationService.IsSupported()) await BiometricAuthenticationService.RemoveKey(BioAuthenticationKeyName);
			}
			catch (Exception)
			{
				// ignore
			}
		}

		/// <summary>
		/// Stores the current in-memory password under BioAuthenticationKeyName once the user
		/// agrees. The mode becomes Enabled only if the save succeeds, becomes Disabled if the user
		/// declines, and stays unchanged if the save fails. Exceptions are shown as an error
		/// message and not propagated.
		/// </summary>
		protected async Task EnableBioAuthenticationIfAvailable()
		{
			try
			{
				if (await BiometricAuthenticationService.IsSupported())
				{
					bool saveConfiguration = false;
					// Name may be null, so the title falls back to an empty string.
					bool yes = await ShowMessage(BiometricAuthenticationService.Name ?? "", "Next time do you want to log in using " + BiometricAuthenticationService.Name + "?\n\nNot now? You can set it later from the Menu.", "Enable " + BiometricAuthenticationService.Name, "Not now");
					if (yes)
					{
						if (await BiometricAuthenticationService.SaveKey(BioAuthenticationKeyName, Context.Password))
						{
							Context.Configuration.AuthorizationMode = Configuration.BiometricAuthorizationMode.Enabled;
							saveConfiguration = true;
						}
						else
						{
							await ShowMessage(BiometricAuthenticationService.Name, "Error saving password", "OK");
						}
					}
					else
					{
						Context.Configuration.AuthorizationMode = Configuration.BiometricAuthorizationMode.Disabled;
						saveConfiguration = true;
					}
					if (saveConfiguration) await Context.SaveConfiguration();
				}
			}
			catch (Exception x)
			{
				await ShowMessage(ErrorText, "An error occured enabling " + BiometricAuthenticationService.Name + ": " + x.Message, "OK");
			}
		}

		/// <summary>
		/// Each cloud entry point opens the same CloudView, started in a different status.
		/// </summary>
		private async Task CloudLogin()
		{
			NavigationService.Navigate(new CloudView(new CloudViewModel(CloudViewModel.StatusEnum.Login)), true, null);
			await Task.FromResult(0);
		}

		protected async Task CloudPreRegister()
		{
			CloudView cloudView = new CloudView(new CloudViewModel(CloudViewModel.StatusEnum.PreRegister));
			NavigationService.Navigate(cloudView);
			await Task.FromResult(0);
		}

		private Task CloudConfirmRegistration()
		{
			CloudView cloudView = new CloudView(new CloudViewModel(CloudViewModel.StatusEnum.ConfirmRegistration));
			NavigationService.Navigate(cloudView, true, null);
			return Task.FromResult(0);
		}
	}
}
