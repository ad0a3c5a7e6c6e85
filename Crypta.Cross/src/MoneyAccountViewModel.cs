/*
 * Holds the state behind the single-account screen. Item is a working copy of the stored account,
 * or a fresh account, and the view edits only this copy; Save checks the title, adds or copies it
 * back, writes the database and syncs before going back. Delete asks for confirmation before
 * removing, and Undo refills the copy from the source. Status starts as Edit for a new account and
 * ReadOnly for an existing one.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Crypta.Cross
{
    internal class MoneyAccountViewModel : BaseViewModel
    {
        public enum StatusEnum
        {
            ReadOnly,
            ShowPassword,
            Edit
        }
        StatusEnum _status;
        public StatusEnum Status
        {
            get => _status;
            set => Set(ref _status, value);
        }
        public MoneyAccount Item;
        public ICommand SaveCommand;
        public ICommand DeleteCommand;
        public ICommand EditCommand;
        /// <summary>
        /// The stored account being shown, or null when the screen creates a new one; this null
        /// check chooses between adding and updating throughout.
        /// </summary>
        MoneyAccount? sourceItem;

        public MoneyAccountViewModel(MoneyAccount? sourceItem)
        {
            this.sourceItem = sourceItem;
            Item = new MoneyAccount();
            Init();
            // Forwards the copy's property names, so the view's "Title" and "Balance" bindings
            // refresh when Item changes.
            Item.PropertyChanged += (s, e) => NotifyPropertyChanged(e.PropertyName);
            SaveCommand = CatchCommand(async () =>
            {
                await Save();
            });
            DeleteCommand = CatchCommand(async () =>
            {
                await Delete();
            });
            EditCommand = new GCommand(() =>
            {
                Status = StatusEnum.Edit;
            });
            if (!(sourceItem is null))
            {
                CancelCommand = CatchCommand(async () =>
                {
                    await Undo();
                });
            }
            Status = sourceItem is null ? StatusEnum.Edit : StatusEnum.ReadOnly;
        }

        void Init()
        {
            if (sourceItem is null)
            {
                new MoneyAccount().CopyTo(Item);
            }
            else
            {
                sourceItem.CopyTo(Item);
            }
        }

        async Task Save()
        {
            if (string.IsNullOrEmpty(Item.Title))
            {
                ThrowException("The title cannot be empty.");
            }
            // The duplicate check runs for new accounts and for renames. A change only in letter
            // case, e.g. "cash" to "Cash", compares equal and skips it, so an account is not
            // reported as clashing with itself.
            if (sourceItem is null || string.Compare(Item.Title, sourceItem.Title, StringComparison.OrdinalIgnoreCase) != 0)
            {
                if (Context.Database.MoneyAccounts.Any(x => string.Compare(x.Title, Item.Title, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    ThrowException("The title '" + Item.Title + "' is already present.");
                }
            }
            if (sourceItem is null)
            {
                Context.Database.MoneyAccounts.Add(Item);
            }
            else
            {
                // Edits reach the stored account only at this point.
                Item.CopyTo(sourceItem);
            }
            try
            {
                await SaveItems();
            }
            catch
            {
                // A new account that was not saved leaves the list again, so Save can be retried.
                if (sourceItem is null)
                {
                    Context.Database.MoneyAccounts.Remove(Item);
                }
                throw;
            }
            NavigationService.Back();
        }

        async Task SaveItems()
        {
            using (LongTask("Saving..."))
            {
                await Context.SaveDatabase(Context.Password);
                await SyncCloud();
            }
        }

        async Task Delete()
        {
            // An unsaved new account has nothing to remove, so Delete only closes the screen.
            if (sourceItem is null)
            {
                NavigationService.Back();
                return;
            }
            if (!await ShowMessage("Question", "Delete the account " + sourceItem.Title + "?", "Yes", "No"))
            {
                return;
            }
            await TryCatch(async () =>
            {
                Context.Database.MoneyAccounts.Remove(sourceItem);
                await SaveItems();
                await NavigateToMoneyAccounts();
            });
        }

        /// <summary>
        /// Overwrites the working copy with the stored values and leaves edit mode; CancelCommand
        /// runs this only for existing accounts.
        /// </summary>
        async Task Undo()
        {
            Init();
            Status = StatusEnum.ReadOnly;
            await Task.FromResult(0);
        }
    }
}
