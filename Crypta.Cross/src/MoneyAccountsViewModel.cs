/*
 * Drives the account list screen. StartSearch fills Items with the database accounts whose title
 * matches Search, ordered by title, and subscribes to database changes. The handlers then keep
 * Items in step by removing entries and inserting through AddItem, which applies the same filter
 * and order. StopSearch must be called when the screen leaves, to unsubscribe. The commands open
 * the account editor, the operations of a clicked account, the menu or the password screen.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Crypta.Cross
{
    /// <summary>
    /// Keeps Items as a filtered, title-ordered view of the database accounts and follows database
    /// changes while its screen shows.
    /// </summary>
    internal class MoneyAccountsViewModel : BaseViewModel
    {
        /// <summary>
        /// Bound to the list view; the row indexes passed to Edit and Operations are positions in
        /// this collection.
        /// </summary>
        public GObservableCollection<MoneyAccount> Items;
        public ICommand AddCommand;
        public ICommand EditCommand;
        public ICommand MenuCommand;
        public ICommand OperationsCommand;
        public ICommand PasswordsCommand;
        public ICommand SearchChangedCommand;
        string _search = "";
        public string Search
        {
            get => _search;
            set => Set(ref _search, value);
        }

        public MoneyAccountsViewModel()
        {
            Items = new GObservableCollection<MoneyAccount>();
            AddCommand = CatchCommand(async () =>
            {
                await Add();
            });
            EditCommand = CatchCommand(async obj =>
            {
                await Edit(obj);
            });
            MenuCommand = new GCommand(async () =>
            {
                await Menu();
            });
            OperationsCommand = CatchCommand(async obj =>
            {
                await Operations(obj);
            });
            PasswordsCommand = CatchCommand(async () =>
            {
                await NavigateToPasswords();
            });
            SearchChangedCommand = new GCommand(async () =>
            {
                await StartSearch();
            });
        }

        CancellationTokenSource cts = new CancellationTokenSource();
        public async Task StartSearch()
        {
            // These handlers keep Items in step with the database while the screen shows; they are
            // detached first so that a repeated search does not attach them twice, and StopSearch
            // detaches them when the screen goes away.
            Context.Database.MoneyAccounts.CollectionChanged -= OnCollectionChanged;
            Context.Database.MoneyAccounts.ItemChanged -= OnItemChanged;
            Context.Database.MoneyAccounts.CollectionChanged += OnCollectionChanged;
            Context.Database.MoneyAccounts.ItemChanged += OnItemChanged;
            // Replacing the token source makes an earlier fill that still checks the old token
            // stop adding items.
            cts.Cancel();
            cts = new CancellationTokenSource();
            var cancellationToken = cts.Token;
            // Rebuilt from scratch on each call, so the list reflects the current Search.
            Items.Clear();
            var filtered = Context.Database.MoneyAccounts.Where(x => SmartSearch.SmartMatch(x.Title, Search)).OrderBy(x => x.Title);
            foreach (var item in filtered)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
                Items.Add(item);
            }
            await Task.FromResult(0);
        }

        public Task StopSearch()
        {
            cts.Cancel();
            Context.Database.MoneyAccounts.CollectionChanged -= OnCollectionChanged;
            Context.Database.MoneyAccounts.ItemChanged -= OnItemChanged;
            return Task.FromResult(0);
        }

        /// <summary>
        /// A renamed account is removed and re-added, so it moves to its new sorted place or drops
        /// out if the new title no longer matches Search; other property changes leave the list as
        /// it is.
        /// </summary>
        void OnItemChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Title")
            {
                var item = sender as MoneyAccount;
                Items.Remove(item);
                AddItem(item);
            }
        }

        /// <summary>
        /// Mirrors the database collection: Reset empties the list, removed items are taken out and
        /// added ones are inserted in order; a replace carries both old and new items and so takes
        /// both steps.
        /// </summary>
        void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Items.Clear();
            }
            if (!(e.OldItems is null))
            {
                foreach (MoneyAccount item in e.OldItems)
                {
                    Items.Remove(item);
                }
            }
            if (!(e.NewItems is null))
            {
                foreach (MoneyAccount item in e.NewItems)
                {
                    AddItem(item);
                }
            }
        }

        void AddItem(MoneyAccount item)
        {
            // An account that does not match the search stays out of the list.
            if (!SmartSearch.SmartMatch(item.Title, Search))
            {
                return;
            }
            // Finds the first entry whose title sorts after the new one: with Bank and Cash
            // listed, Card goes in before Cash at index 1; with none after it, the item is
            // appended. An equal title is placed after the existing one.
            var next = Items.FirstOrDefault(x => string.Compare(x.Title, item.Title) > 0);
            if (next is null)
            {
                Items.Add(item);
            }
            else
            {
                var index = Items.IndexOf(next);
                Items.Insert(index, item);
            }
        }

        /// <summary>
        /// A null source makes the editor create a new account and open in Edit status.
        /// </summary>
        async Task Add()
        {
            var vm = new MoneyAccountViewModel(null);
            var view = new MoneyAccountView(vm);
            NavigationService.Navigate(view);
            await Task.FromResult(0);
        }

        /// <summary>
        /// obj is a row index into Items; the editor works on a copy of that account.
        /// </summary>
        async Task Edit(object obj)
        {
            int index = (int)obj;
            var vm = new MoneyAccountViewModel(Items[index]);
            var view = new MoneyAccountView(vm);
            NavigationService.Navigate(view);
            await Task.FromResult(0);
        }

        /// <summary>
        /// Menu entries appear in the order added; any entries that AddBioAuthenticationMenus adds
        /// come after Change password and before Cloud.
        /// </summary>
        async Task Menu()
        {
            var vm = new MenuViewModel();
            var buttons = new List<GCommandButton>();
            buttons.Add(new GCommandButton("Backup", vm.BackupMenuCommand));
            buttons.Add(new GCommandButton("Restore", vm.RestoreMenuCommand));
            buttons.Add(new GCommandButton("Change password", vm.ChangePasswordCommand));
            await AddBioAuthenticationMenus(buttons);
            buttons.Add(new GCommandButton("Cloud", vm.CloudMenuCommand));
            buttons.Add(new GCommandButton("Reset database", vm.ResetCommand));
            buttons.Add(new GCommandButton("Logout", vm.LogoutCommand));
            buttons.Add(new GCommandButton("Info", vm.AboutCommand));
            var view = new MenuView(vm, buttons);
            NavigationService.Navigate(view);
        }

        /// <summary>
        /// Opens the operations screen for the account at the clicked row index.
        /// </summary>
        async Task Operations(object obj)
        {
            int index = (int)obj;
            var vm = new MoneyOperationsViewModel(Items[index]);
            var view = new MoneyOperationsView(vm);
            NavigationService.Navigate(view);
            await Task.FromResult(0);
        }
    }
}
