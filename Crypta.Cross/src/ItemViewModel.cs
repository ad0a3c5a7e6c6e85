/*
 * Edits a password entry on a working copy. The constructor copies the source item, or a blank
 * one, into Item, and the commands act on that copy until Save writes it back. Save checks the
 * title and either adds a new entry or copies the edits onto the source. It then saves the
 * database, syncs the cloud and navigates back. Status flags drive the read-only, edit and
 * show-secret states, and Undo reloads the copy from the source.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelnevik.Cross;
using Pelnevik.Cross.UI;

namespace Crypta.Cross
{

	internal class ItemViewModel : BaseViewModel
	{
		public Item Item;
		public ICommand SaveCommand;
		public ICommand DeleteCommand;
		public ICommand EditCommand;
		public ICommand CopyUsernameCommand;
		public ICommand CopyPasswordCommand;
		public ICommand GeneratePasswordCommand;
		public ICommand ShowPasswordCommand;
		public ICommand HidePasswordCommand;
		public ICommand CopyPinCommand;
		public ICommand GeneratePinCommand;
		public ICommand ShowPinCommand;
		public ICommand HidePinCommand;
		public ICommand CopyUrlCommand;
		public ICommand OpenUrlCommand;
		public ICommand CopyNotesCommand;

		/// <summary>
		/// Flag values combine: with ReadOnly (1) and ShowPassword (2) set, Status is 3, and
		/// HidePasswordCommand clears bit 2 to give 1 again.
		/// </summary>
		[Flags]
		public enum StatusEnum
		{
			ReadOnly = 1,
			ShowPassword = 2,
			ShowPin = 4,
			Edit = 8,
		}

		private Item sourceItem;
		private StatusEnum _status = StatusEnum.ReadOnly;
		public StatusEnum Status
		{
			get { return _status; }
			set { Set(ref _status, value, nameof(Status)); }
		}

		public ItemViewModel(Item sourceItem)
		{
			this.sourceItem = sourceItem;
			Item = new Item();
			Init();

			// Forwards each change of the working item under the same property name, so bindings
			// to the view model refresh.
			Item.PropertyChanged += (s, e) => NotifyPropertyChanged(e.PropertyName);

			SaveCommand = CatchCommand(async () => await Save());
			DeleteCommand = CatchCommand(async () => await Delete());
			// Assigning Edit replaces all flags, so entering edit mode hides any shown password or
			// PIN again.
			EditCommand = new GCommand(() => Status = StatusEnum.Edit);
			CopyUsernameCommand = CatchCommand(async () => await Copy(Item.Username));
			CopyPasswordCommand = CatchCommand(async () => await Copy(Item.Password));
			GeneratePasswordCommand = CatchCommand(async () => await GeneratePassword());
			ShowPasswordCommand = new GCommand(() => Status |= StatusEnum.ShowPassword);
			HidePasswordCommand = new GCommand(() => Status &= ~StatusEnum.ShowPassword);
			CopyPinCommand = CatchCommand(async () => await Copy(Item.Pin));
			GeneratePinCommand = CatchCommand(async () => await GeneratePin());
			ShowPinCommand = new GCommand(() => Status |= StatusEnum.ShowPin);
			HidePinCommand = new GCommand(() => Status &= ~StatusEnum.ShowPin);
			CopyUrlCommand = CatchCommand(async () => await Copy(Item.Url));
			OpenUrlCommand = CatchCommand(async () => await Open(Item.Url));
			CopyNotesCommand = CatchCommand(async () => await Copy(Item.Notes));
			// Only an existing item gets a cancel command, since Undo reloads from sourceItem.
			if (sourceItem != null)
			{
				CancelCommand = CatchCommand(async () => await Undo());
			}

			Status = sourceItem == null ? StatusEnum.Edit : StatusEnum.ReadOnly;
		}

		private void Init()
		{
			if (sourceItem == null)
			{
				// With no source, the working item is reset to the values of a fresh Item.
				new Item().CopyTo(Item);
			}
			else
			{
				sourceItem.CopyTo(Item);
			}
		}

		private async Task Save()
		{
			if (string.IsNullOrEmpty(Item.Title))
			{
				ThrowException("The title cannot be empty.");
			}

			// The uniqueness check runs for a new item or a changed title. The comparison ignores
			// case, so renaming "Mail" to "mail" skips the check and the entry is not matched
			// against itself.
			if (sourceItem == null || string.Compare(Item.Title, sourceItem.Title, StringComparison.OrdinalIgnoreCase) != 0)
			{
				if (Context.Database.Passwords.Any(x => string.Compare(x.Title, Item.Title, StringComparison.OrdinalIgnoreCase) == 0))
				{
					ThrowException("The title '" + Item.Title + "' is already present.");
				}
			}

			if (sourceItem == null)
			{
				Context.Database.Passwords.Add(Item);
			}
			else
			{
				// Edits reach the shared source object before saving, and they stay there if
				// saving fails. The catch below takes only a new item out of the list.
				Item.CopyTo(sourceItem);
			}

			try
			{
				await SaveItems();
			}
			catch
			{
				// A new item that was not saved leaves the list again, so Save can be retried.
				if (sourceItem == null)
				{
					Context.Database.Passwords.Remove(Item);
				}
				throw;
			}
			NavigationService.Back();
		}

		private async Task SaveItems()
		{
			using (LongTask("Saving..."))
			{
				await Context.SaveDatabase(Context.Password);
				await SyncCloud();
			}
		}

		private async Task Delete()
		{
			// An unsaved new item is simply left. An existing one is removed and saved only after
			// the user confirms.
			if (sourceItem == null)
			{
				NavigationService.Back();
			}
			else
			{
				if (await ShowMessage("Question", "Delete the password " + sourceItem.Title + "?", "Yes", "No"))
				{
					await TryCatch(async () =>
					{
						Context.Database.Passwords.Remove(sourceItem);
						await SaveItems();
						NavigationService.Back();
					});
				}
			}
		}

		private async Task Copy(string text)
		{
			await serviceProvider.UseService<IClipboardService>().Copy(text);
		}

		private async Task GeneratePassword()
		{
			// Defaults are 16 characters using lowercase, uppercase, digits and symbols. A null
			// result leaves the password unchanged.
			var size = 16;
			var generatePasswordViewModel = new GeneratePasswordViewModel();
			generatePasswordViewModel.Size = size;
			generatePasswordViewModel.Lowercase = true;
			generatePasswordViewModel.Uppercase = true;
			generatePasswordViewModel.Numbers = true;
			generatePasswordViewModel.Symbols = true;
			string password = await GenerateSecret(generatePasswordViewModel);
			if (password != null)
			{
				Item.Password = password;
			}
		}

		private async Task GeneratePin()
		{
			// A PIN is 5 digits only.
			var size = 5;

			var generatePasswordViewModel = new GeneratePasswordViewModel();
			generatePasswordViewModel.Size = size;
			generatePasswordViewModel.Lowercase = false;
			generatePasswordViewModel.Uppercase = false;
			generatePasswordViewModel.Numbers = true;
			generatePasswordViewModel.Symbols = false;
			var password = await GenerateSecret(generatePasswordViewModel);
			if (password != null)
			{
				Item.Pin = password;
			}
		}

		private async Task<string> GenerateSecret(GeneratePasswordViewModel vm)
		{
			var generatePasswordView = new GeneratePasswordView(vm);
			await NavigationService.ShowDialog(generatePasswordView);
			// Returns the dialog's password only when IsGenerated is set after the dialog closes,
			// otherwise null.
			if (vm.IsGenerated)
			{
				return vm.Password;
			}
			return default;
		}

		private async Task Undo()
		{
			Init();
			Status = StatusEnum.ReadOnly;
			await Task.FromResult(0);
		}

		private Task Open(string url)
		{
			return serviceProvider.UseService<IOpenUrlService>().OpenUrl(url);
		}
	}
}
