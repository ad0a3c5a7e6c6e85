/*
 * Keeps Items as the search-filtered, newest-first view of Account.Operations that
 * MoneyOperationsView lists, and turns its commands into navigation to the add, edit, menu,
 * account and tab pages. StartSearch rebuilds Items and attaches handlers to the account and its
 * operations. Until StopSearch detaches them, those handlers patch Items in place through AddItem,
 * which applies the same filter and order. Export writes all operations, oldest first, to a CSV
 * file with a running total.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using System.ComponentModel;
using System.Windows.Input;

namespace Crypta.Cross
{
    internal class MoneyOperationsViewModel : BaseViewModel
    {
        /// <summary>
        /// Add, Subtract, Edit and ViewAccount all pass this same instance to the pages they open.
        /// </summary>
        public MoneyAccount Account;

        public GObservableCollection<MoneyOperation> Items;

        public string Search
        {
            get { return _search; }
            set { Set(ref _search, value); }
        }
        private string _search = "";

        public ICommand AddCommand;

        public ICommand SubtractCommand;

        public ICommand EditCommand;

        public ICommand MenuCommand;

        public ICommand ViewAccountCommand;

        public ICommand ExportCommand;

        public ICommand MoneyAccountsCommand;

        public ICommand PasswordsCommand;

        public ICommand SearchChangedCommand;

        /// <summary>
        /// A new source replaces this one on each StartSearch, so the token checked in its loop
        /// belongs to the latest run; StopSearch cancels the current one.
        /// </summary>
        private CancellationTokenSource cts = new();

        public MoneyOperationsViewModel(MoneyAccount account)
        {
            this.Account = account;

            Items = new GObservableCollection<MoneyOperation>();

            AddCommand = CatchCommand(async () => await Add());
            SubtractCommand = CatchCommand(async () => await Subtract());
            EditCommand = CatchCommand(async(obj) => await Edit(obj));
            MenuCommand = new GCommand(() => Menu());
            ViewAccountCommand = CatchCommand(async () => await ViewAccount());
            ExportCommand = CatchCommand(async () => await Export());
            MoneyAccountsCommand = CatchCommand(async () => await NavigateToMoneyAccounts());
            PasswordsCommand = CatchCommand(async () => await NavigateToPasswords());
            // SearchChangedCommand reruns StartSearch in full, so each search edit clears and
            // refills Items and resubscribes the handlers.
            SearchChangedCommand = new GCommand(async () => await StartSearch());
        }

        /// <summary>
        /// Rebuilds Items from scratch on every search change; cancelling the previous source makes
        /// an older run stop adding once a newer one has begun. The handlers follow Account while
        /// the screen shows; StopSearch detaches them when it goes away.
        /// </summary>
        public async Task StartSearch()
        {
            // Unsubscribe first, since Collection can be subscribed several times
            Account.PropertyChanged -= OnPropertyChanged;
            Account.Operations.CollectionChanged -= OnCollectionChanged;
            Account.Operations.ItemChanged -= OnItemChanged;

            Account.PropertyChanged += OnPropertyChanged;
            Account.Operations.CollectionChanged += OnCollectionChanged;
            Account.Operations.ItemChanged += OnItemChanged;

            cts.Cancel();
            cts = new CancellationTokenSource();
            var token = cts.Token;

            Items.Clear();
            // OrderByDescending is a stable sort, so operations with equal dates keep their order
            // from Account.Operations: dates 1, 3a, 3b come out as 3a, 3b, 1.
            var items = Account.Operations
                .Where(x => SmartSearch.SmartMatch(x.Title, Search))
                .OrderByDescending(x => x.Date);
            foreach (var item in items)
            {
                if (token.IsCancellationRequested)
                    break;

                Items.Add(item);
            }
            await Task.FromResult(0);
        }

        public Task StopSearch()
        {
            // Cancelling first stops a run that is still adding; the three handlers removed here
            // are the ones StartSearch attaches.
            cts.Cancel();
            Account.PropertyChanged -= OnPropertyChanged;
            Account.Operations.CollectionChanged -= OnCollectionChanged;
            Account.Operations.ItemChanged -= OnItemChanged;
            return Task.FromResult(0);
        }

        private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Prefixes the account's property name, so a Balance change is raised as
            // "Account.Balance", the name the list page binds its balance label to.
            NotifyPropertyChanged("Account." + e.PropertyName);
        }

        private void OnItemChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only Title changes move an item: removing it and re-adding it through AddItem drops
            // it when the new title no longer matches Search and brings it in when it now does.
            if (e.PropertyName == "Title")
            {
                var item = sender as MoneyOperation;
                Items.Remove(item);
                AddItem(item);
            }
        }

        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Reset empties Items; removed items come out and added ones go through AddItem, so a
            // Replace is handled as a remove followed by a filtered, ordered insert.
            if (e.Action ==  System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                Items.Clear();

            if (e.OldItems != null)
                foreach (MoneyOperation item in e.OldItems)
                    Items.Remove(item);

            if (e.NewItems != null)
                foreach (MoneyOperation item in e.NewItems)
                    AddItem(item);
        }

        /// <summary>
        /// Keeps Items in descending date order: the item goes in before the first entry that is
        /// not newer, so among equal dates the newest insert comes first. Example: dates 5, 3, 1
        /// with 3 inserted gives 5, 3(new), 3, 1. An item that does not match the search is left
        /// out.
        /// </summary>
        private void AddItem(MoneyOperation item)
        {
            if (!SmartSearch.SmartMatch(item.Title, Search))
                return;
            var before = Items.FirstOrDefault(x => x.Date <= item.Date);
            // Null means Items is empty or every entry is newer, so the item goes to the end.
            if (before == null)
                Items.Add(item);
            else
            {
                var index = Items.IndexOf(before);
                Items.Insert(index, item);
            }
        }

        private async Task Add()
        {
            // The second argument sets the form's Add flag, so true gives the "+" sign; Subtract
            // passes false, and both pass no existing item.
            var viewModel = new MoneyOperationViewModel(Account, true, null);
            var view = new MoneyOperationView(viewModel);
            NavigationService.Navigate(view);
            await Task.FromResult(0);
        }

        private async Task Subtract()
        {
            var viewModel = new MoneyOperationViewModel(Account, false, null);
            var view = new MoneyOperationView(viewModel);
            NavigationService.Navigate(view);
            await Task.FromResult(0);
        }

        private async Task Edit(object obj)
        {
            // The parameter is a position in Items, the filtered list, not in Account.Operations.
            // The form's sign follows the stored amount: -12.5 opens as a subtraction, and 0
            // counts as an addition.
            var index = (int)obj;
            var item = Items[index];
            var viewModel = new MoneyOperationViewModel(Account, item.Amount >= 0, item);
            var view = new MoneyOperationView(viewModel);
            NavigationService.Navigate(view);
            await Task.FromResult(0);
        }

        private void Menu()
        {
            var viewModel = new MenuViewModel();
            var buttons = new List<GCommandButton>();
            // The export entry appears only when a file save picker service is registered, because
            // Export obtains that service.
            if (serviceProvider.HasService<IFileSavePickerService>())
                buttons.Add(new GCommandButton ("Export to CSV file", ExportCommand));
            var view = new MenuView(viewModel, buttons);
            NavigationService.Navigate(view);
        }

        private async Task ViewAccount()
        {
            var viewModel = new MoneyAccountViewModel(Account);
            var view = new MoneyAccountView(viewModel);
            NavigationService.Navigate(view);
            await Task.FromResult(0);
        }

        private async Task Export()
        {
            var service = serviceProvider.UseService<IFileSavePickerService>();

            var csv = new CsvBuilder();
            csv.AppendLine("date", "title", "amount", "total");
            var total = 0m;
            // Rows run oldest first, and total is the running sum: amounts 100 then -30 give
            // totals 100 and 70.
            foreach (var item in Account.Operations.OrderBy(x => x.Date))
            {
                total += item.Amount;
                csv.AppendLine(item.Date, item.Title, item.Amount, total);
            }
            // Encoding.Unicode gives UTF-16 little-endian bytes, and GetBytes adds no byte-order
            // mark.
            var file = System.Text.Encoding.Unicode.GetBytes(csv.GetString());

            // Back runs only when Pick returns true; on false the current page stays.
            if (await service.Pick("Crypta.csv", file))
                NavigationService.Back();
        }
    }
}
