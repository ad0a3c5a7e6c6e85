/*
 * Backs the app's menus, where each command runs a backup, restore, reset, password change or
 * cloud account action. The submenu methods create a fresh MenuViewModel and pick buttons from its
 * commands. The choice depends on whether a cloud username is stored and which platform services
 * exist, and the chosen buttons are shown in a new MenuView. Most actions return to the password
 * list or go back one page when they finish.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelnevik.Cross;
using Pelnevik.Cross.UI;

namespace Crypta.Cross
{
	class MenuViewModel : BaseViewModel
	{
		public ICommand BackupToCloudCommand;
		public ICommand BackupToFileCommand;
		public ICommand BackupToEmailCommand;
		public ICommand ResetCommand;
		public ICommand ChangePasswordCommand;
		public ICommand CloudMenuCommand;
		public ICommand CloudLogoutCommand;
		public ICommand CloudChangePasswordCommand;
		public ICommand CloudUnregisterCommand;
		public ICommand CloudSetSync;
		public ICommand CloudUnsetSync;
		public ICommand BackupMenuCommand;
		public ICommand RestoreMenuCommand;

		public ICommand MoneyAccountsCommand;

		public MenuViewModel()
		{
			// Navigates to the password list only when BackupToCloud returns true.
			BackupToCloudCommand = CatchCommand(async () => { if (await BackupToCloud(true)) { await NavigateToPasswords(); } });
			// The file backup uses the current master password from Context.
			BackupToFileCommand = CatchCommand(async () => await BackupToFile(Context.Password));
			BackupToEmailCommand = CatchCommand(async () => await BackupToEmail());
			ResetCommand = CatchCommand(async () => await Reset());
			// A plain GCommand, because ChangePassword only navigates and runs synchronously.
			ChangePasswordCommand = new GCommand(() => ChangePassword());

			CloudMenuCommand = CatchCommand(async () => await CloudMenu());
			CloudLogoutCommand = CatchCommand(async () => await CloudLogout());
			CloudChangePasswordCommand = CatchCommand(async () => await CloudChangePassword());
			CloudUnregisterCommand = CatchCommand(async () => await CloudUnregister());
			CloudSetSync = CatchCommand(async () => await CloudEnableSync(false));
			CloudUnsetSync = CatchCommand(async () => await CloudDisableSync());
			BackupMenuCommand = CatchCommand(async () => await BackupMenu());
			RestoreMenuCommand = CatchCommand(async () => await RestoreMenu());

			MoneyAccountsCommand = CatchCommand(async () => await NavigateToMoneyAccounts());
		}

		private async Task BackupToFile(string password)
		{
			var service = serviceProvider.UseService<IFileSavePickerService>();
			var data = await Context.GetData(password);
			// Goes back only when Pick returns true, so a cancelled picker leaves this menu open.
			if (await service.Pick(Context.DatabaseFilename, data))
			{
				NavigationService.Back();
			}
		}

		private async Task Reset()
		{
			if (await ShowMessage("Warning", "The database will be deleted permanently.", "Reset", "Cancel"))
			{
				// After a confirmed reset, App shows the welcome wizard on the current navigation
				// service.
				await Context.Reset();
				App.Instance.DisplayWelcomeWizard(NavigationService);
			}
		}

		private async Task BackupToEmail()
		{
			var service = serviceProvider.UseService<IMailSenderService>();
			var data = await Context.LoadDatabase();
			// The database bytes are attached under DatabaseFilename, and the first three
			// arguments are left empty.
			await service.SendMail("", "", "", "Crypta archive", "Crypta archive attached", new Dictionary<string, byte[]>
				{
					{ Context.DatabaseFilename, data }
				});
			NavigationService.Back();
		}

		private void ChangePassword()
		{
			var changePasswordView = new ChangePasswordView(new ChangePasswordViewModel());
			NavigationService.Navigate(changePasswordView);
		}

		private async Task CloudMenu()
		{
			var menuViewModel = new MenuViewModel();
			var buttons = new List<GCommandButton>();
			// An empty CloudUsername means no cloud account is signed in, which selects the
			// account-setup buttons.
			if (Context.Configuration.CloudUsername == "")
			{
				buttons.Add(new GCommandButton("Login", menuViewModel.CloudLoginCommand));
				buttons.Add(new GCommandButton("Create account", menuViewModel.CloudPreRegisterCommand));
				buttons.Add(new GCommandButton("Confirm account", menuViewModel.CloudConfirmRegistrationCommand));
				buttons.Add(new GCommandButton("Delete account", menuViewModel.CloudUnregisterCommand));
			}
			else
			{
				// Only the toggle for the opposite of the current sync setting is offered.
				if (Context.Configuration.CloudSync)
				{
					buttons.Add(new GCommandButton("Turn off sync", menuViewModel.CloudUnsetSync));
				}
				else
				{
					buttons.Add(new GCommandButton("Turn on sync", menuViewModel.CloudSetSync));
				}

				buttons.Add(new GCommandButton("Change password", menuViewModel.CloudChangePasswordCommand));
				buttons.Add(new GCommandButton("Delete account", menuViewModel.CloudUnregisterCommand));
				buttons.Add(new GCommandButton("Logout (" + Context.Configuration.CloudUsername + ")", menuViewModel.CloudLogoutCommand));
			}

			var menuView = new MenuView(menuViewModel, buttons);
			NavigationService.Navigate(menuView);

			await Task.FromResult(0);
		}

		private async Task CloudLogout()
		{
			// Logout clears the stored credentials and turns sync off before saving the
			// configuration.
			Context.Configuration.CloudUsername = "";
			Context.Configuration.CloudPassword = "";
			Context.Configuration.CloudSync = false;
			await Context.SaveConfiguration();
			await NavigateToPasswords();
		}

		private async Task CloudChangePassword()
		{
			// CloudView opens in the mode passed to CloudViewModel: change password here,
			// unregister in CloudUnregister.
			var cloudView = new CloudView(new CloudViewModel(CloudViewModel.StatusEnum.ChangePassword));
			NavigationService.Navigate(cloudView);
			await Task.FromResult(0);
		}

		private async Task CloudUnregister()
		{
			var cloudView = new CloudView(new CloudViewModel(CloudViewModel.StatusEnum.Unregister));
			NavigationService.Navigate(cloudView);

			await Task.FromResult(0);
		}

		private Task BackupMenu()
		{
			// Each backup route is listed only when it is usable. With no cloud account and
			// neither service registered, the menu opens with no buttons.
			var hasCloudAccount = Context.Configuration.CloudUsername != "";

			var menuViewModel = new MenuViewModel();
			var buttons = new List<GCommandButton>();
			if (hasCloudAccount)
				buttons.Add(new GCommandButton("Backup to cloud", menuViewModel.BackupToCloudCommand));
			if (serviceProvider.HasService<IFileSavePickerService>())
				buttons.Add(new GCommandButton("Backup to file", menuViewModel.BackupToFileCommand));
			if (serviceProvider.HasService<IMailSenderService>())
				buttons.Add(new GCommandButton("Backup to email", menuViewModel.BackupToEmailCommand));

			var menuView = new MenuView(menuViewModel, buttons);
			NavigationService.Navigate(menuView);
			// Returns a completed task so the method fits the Task-returning command delegate.
			return Task.FromResult(0);
		}

		private Task RestoreMenu()
		{
			// Restore routes follow the same rule, listing cloud first and then file.
			var hasCloudAccount = Context.Configuration.CloudUsername != "";
			var menuViewModel = new MenuViewModel();
			var buttons = new List<GCommandButton>();
			if (hasCloudAccount)
				buttons.Add(new GCommandButton("Restore from cloud", menuViewModel.RestoreFromCloudCommand));
			if (serviceProvider.HasService<IFileOpenPickerService>())
				buttons.Add(new GCommandButton("Restore from file", menuViewModel.RestoreFromFileCommand));
			var menuView = new MenuView(menuViewModel, buttons);
			NavigationService.Navigate(menuView);
			return Task.FromResult(0);
		}
	}
}
