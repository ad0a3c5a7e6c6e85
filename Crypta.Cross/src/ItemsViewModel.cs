/*
 * Keeps the password screen's Items list in step with the database and the search text.
 * StartSearch refills Items from a query on each entry's title and password and attaches handlers
 * to the database's Passwords collection, and StopSearch detaches them. While the handlers are
 * attached, OnCollectionChanged and OnItemChanged mirror removals, additions and title edits into
 * Items through AddItem, which filters by the search and keeps titles in order. The commands open
 * the item editor for a new or clicked entry, the menu, or the money accounts screen.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Crypta.Cross
{
    class ItemsViewModel : BaseViewModel
    {
        string _search = "";
        string _status = "";

        /// <summary>
        /// StartSearch cancels this source and replaces it on every call, so a loop still filling
        /// Items for an older search stops adding.
        /// </summary>
        CancellationTokenSource cts = new CancellationTokenSource();

        public GObservableCollection<Item> Items;
        public ICommand AddCommand;
        public ICommand EditCommand;
        public ICommand MenuCommand;
        public ICommand MoneyAccountsCommand;
        public ICommand SearchChangedCommand;

        public string Search
        {
            get { return _search; }
            set { Set(ref _search, value); }
        }

        public string Status
        {
            get { return _status; }
            set { Set(ref _status, value); }
        }

        public ItemsViewModel() : base()
        {
            Items = new GObservableCollection<Item>();
            // Status is set once from the sync setting when the view model is created.
            Status = Context.IsCloudSync ? "Sync on" : "Sync off";
            AddCommand = CatchCommand(Add);
            EditCommand = CatchCommand(Edit);
            MenuCommand = new GCommand(async () => await Menu());
            MoneyAccountsCommand = CatchCommand(NavigateToMoneyAccounts);
            SearchChangedCommand = new GCommand(async () => await StartSearch());
        }

        public async Task StartSearch()
        {
            // The handlers follow the database while the screen shows: detached first, so that a
            // repeated search does not attach them twice, and by StopSearch when the screen goes.
            Context.Database.Passwords.CollectionChanged -= OnCollectionChanged;
            Context.Database.Passwords.ItemChanged -= OnItemChanged;
            Context.Database.Passwords.CollectionChanged += OnCollectionChanged;
            Context.Database.Passwords.ItemChanged += OnItemChanged;
            cts.Cancel();
            cts = new CancellationTokenSource();
            var cancellationToken = cts.Token;
            // Items is emptied and rebuilt from the query on each call rather than patched, so the
            // initial order is whatever SmartQuery returns.
            Items.Clear();
            var items = SmartSearch.SmartQuery(Context.Database.Passwords, x => x.Title + " " + x.Password, Search);
            foreach (var item in items)
            {
                if (cancellationToken.IsCancellationRequested)
                    break;
                Items.Add(item);
            }
            await Task.FromResult(0);
        }

        public Task StopSearch()
        {
            cts.Cancel();
            Context.Database.Passwords.CollectionChanged -= OnCollectionChanged;
            Context.Database.Passwords.ItemChanged -= OnItemChanged;
            return Task.FromResult(0);
        }

        void OnItemChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a title change moves an item. It is removed and re-added through AddItem, which
            // finds its new sorted place and drops it if the new title no longer matches the
            // search. If the item was not listed, Remove does nothing and AddItem may add it.
            if (e.PropertyName == "Title")
            {
                var item = sender as Item;
                Items.Remove(item);
                AddItem(item);
            }
        }

        void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no old items, so the list is cleared outright. A Replace has both
            // OldItems and NewItems and is handled as a removal followed by an addition.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                Items.Clear();
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems.Cast<Item>())
                {
                    Items.Remove(item);
                }
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems.Cast<Item>())
                {
                    AddItem(item);
                }
            }
        }

        /// <summary>
        /// Inserts before the first item whose title sorts after this one, keeping equal titles in
        /// arrival order. With no such item, it appends at the end. An item that does not match the
        /// search, on its title and password, is left out.
        /// </summary>
        void AddItem(Item item)
        {
            if (!SmartSearch.SmartMatch(item.Title + " " + item.Password, Search))
            {
                return;
            }
            // string.Compare uses the current culture. For example, with Bank and Mail listed,
            // adding Car finds Mail at index 1 and inserts there, giving Bank, Car, Mail.
            var next = Items.FirstOrDefault(x => string.Compare(x.Title, item.Title) > 0);
            if (next == null)
            {
                Items.Add(item);
            }
            else
            {
                int i = Items.IndexOf(next);
                Items.Insert(i, item);
            }
        }

        async Task Add()
        {
            // Passes null where Edit passes the clicked item.
            var vm = new ItemViewModel(null);
            var page = new ItemView(vm);
            NavigationService.Navigate(page);
            await Task.FromResult(0);
        }

        async Task Edit(object obj)
        {
            // The index refers to Items, the filtered list shown on screen, not to the database.
            int index = (int)obj;
            var item = Items[index];
            var vm = new ItemViewModel(item);
            var page = new ItemView(vm);
            NavigationService.Navigate(page);
            await Task.FromResult(0);
        }

        async Task Menu()
        {
            MenuViewModel vm = new MenuViewModel();
            var buttons = new List<GCommandButton>
            {
                new GCommandButton("Backup", vm.BackupMenuCommand),
                new GCommandButton("Restore", vm.RestoreMenuCommand),
                new GCommandButton("Change password", vm.ChangePasswordCommand)
            };
            // Whatever this call appends lands between Change password and Cloud, so the menu
            // order depends on where the call sits.
            await AddBioAuthenticationMenus(buttons);
            buttons.Add(new GCommandButton("Cloud", vm.CloudMenuCommand));
            buttons.Add(new GCommandButton("Reset database", vm.ResetCommand));
            buttons.Add(new GCommandButton("Logout", vm.LogoutCommand));
            buttons.Add(new GCommandButton("Info", vm.AboutCommand));
            var page = new MenuView(vm, buttons);
            NavigationService.Navigate(page);
        }
    }
}
