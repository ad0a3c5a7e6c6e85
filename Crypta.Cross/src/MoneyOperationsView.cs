/*
 * Lists one account's money operations under a header with the account title and balance. A search
 * box sits above the list, add, subtract, menu and logout links run along the top, and two tabs
 * sit at the bottom. OnGetPage creates the controls and binds them to the view model; the list is
 * bound to ViewModel.Items, which the view model rebuilds whenever the search changes. OnLoaded
 * starts the search so Items fills and account events are followed, and OnUnloaded stops it. Each
 * row is drawn by the nested ItemView.
 */
using Pelnevik.Cross.UI;

namespace Crypta.Cross
{
    internal class MoneyOperationsView : BaseView<MoneyOperationsViewModel>
    {
        private ILabel title;
        private ILabel balance;
        private IButton view;
        private IListView list;
        private ITextBox search;

        private IButton add;
        private IButton subtract;
        private IButton menu;
        private IButton logout;

        private IButton passwords;
        private IButton money;

        public MoneyOperationsView(MoneyOperationsViewModel viewModel) :
            base("Operations", viewModel)
        {
        }

        public override void OnGetPage(IFactory f)
        {
            base.OnGetPage(f);

            Controls.Add(add = f.LinkButton("Add", 36));
            add.IsEnabled = !Context.IsReadOnly;
            Controls.Add(subtract = f.LinkButton("Subtract", 36));
            subtract.IsEnabled = !Context.IsReadOnly;
            Controls.Add(menu = f.LinkButton("Menu", 36));
            Controls.Add(logout = f.LinkButton("Logout", 36));
            logout.HorizontalContentAlignment = GHorizontalAlignment.Right;

            Controls.Add(title = f.Label(36));
            title.VerticalContentAlignment = GVerticalAlignment.Center;
            Controls.Add(balance = f.Label(36));
            balance.Width = 100;
            balance.VerticalContentAlignment = GVerticalAlignment.Center;
            balance.HorizontalContentAlignment = GHorizontalAlignment.Right;
            Controls.Add(view = f.LinkButton("Edit", 36));
            view.HorizontalContentAlignment = GHorizontalAlignment.Right;
            view.VerticalContentAlignment = GVerticalAlignment.Center;

            Controls.Add(search = f.TextBox(36));
            // search.Changed is bound below to SearchChangedCommand, which rebuilds Items against
            // ViewModel.Search, the value the two-way "Search" binding writes.
            search.FireChanges = true;

            Controls.Add(list = f.ListView(new ItemView()));

            Controls.Add(passwords = TabButton(f, "Passwords", 36, false));
            Controls.Add(money = TabButton(f, "Money", 36, true));

            Bindings.Add(add.Clicked, ViewModel.AddCommand);
            Bindings.Add(subtract.Clicked, ViewModel.SubtractCommand);
            Bindings.Add(menu.Clicked, ViewModel.MenuCommand);
            Bindings.Add(logout.Clicked, ViewModel.LogoutCommand);

            Bindings.Add("Account.Title", x => title.Text = ViewModel.Account.Title);
            // "n" formats the balance with group separators and two decimals in the current
            // culture, for example 1234.5 shows as 1,234.50 in an English culture.
            Bindings.Add("Account.Balance", x => balance.Text = ViewModel.Account.Balance.ToString("n"));
            Bindings.Add(view.Clicked, ViewModel.ViewAccountCommand);

            Bindings.Add("Search", search, () => ViewModel.Search, x => ViewModel.Search = x);

            // EditCommand reads its parameter as an int index into ViewModel.Items, so the clicked
            // row's position must match the order of Items that the list shows through the binding
            // below.
            Bindings.Add(list.ItemClicked, ViewModel.EditCommand);
            Bindings.Add<MoneyOperation, ItemView>(ViewModel.Items, list);

            Bindings.Add(passwords.Clicked, ViewModel.PasswordsCommand);
            Bindings.Add(money.Clicked, ViewModel.MoneyAccountsCommand);

            Bindings.Add(search.Changed, ViewModel.SearchChangedCommand);
        }

        public override IPage GetPage(IFactory f)
        {
            var page = base.GetPage(f);
            // Focus goes to the search box only when the device reports a hardware keyboard;
            // otherwise no focus is set here.
            if (f.HasHardwareKeyboard())
                page.Focus = search;
            return page;
        }

        public override void OnGetLayout(GRect rect)
        {
            ViewModel.UpdateInfoText();

            base.OnGetLayout(rect);

            // Anchor title
            Layout.AnchorTop(menu, 8);
            Layout.AnchorTop(add, 8);
            Layout.AnchorTop(subtract, 8);
            Layout.AnchorTop(logout, 8);
            Layout.AnchorLeft(menu, 8);
            Layout.AnchorRight(logout, 8);
            Layout.AnchorCenterHorizontally(add, -40);
            Layout.AnchorCenterHorizontally(subtract, 40);
            // Header: title starts 16 below the top-row menu link, while view (labelled Edit) and
            // the 100-wide balance share title's bottom edge at the right; title's right edge
            // stops 8 left of balance, so a long title cannot run under it.
            Layout.AnchorTopLeftToControl(title, menu, 16, 0);

            Layout.AnchorToControl(view, AnchorBound.Bottom, title, AnchorBound.Bottom, 0);
            Layout.AnchorRight(view, 8);

            Layout.AnchorToControl(balance, AnchorBound.Bottom, title, AnchorBound.Bottom, 0);
            Layout.AnchorToControl(balance, AnchorBound.Right, view, AnchorBound.Left, 8);
            Layout.AnchorToControl(title, AnchorBound.Right, balance, AnchorBound.Left, 8);

            // Anchor search
            Layout.AnchorTopLeftToControl(search, title, 8, 0);
            Layout.AnchorRight(search, 8);

            // Anchor buttons
            Layout.AnchorLeft(passwords, 8);
            // Splits the width into two tabs with an 8 gap: for a width of 400, passwords has a
            // right inset of 204 and ends at 196, while money starts at 204 and keeps a right
            // inset of 8.
            Layout.AnchorRight(passwords, (rect.Right - rect.Left + 8) / 2);
            Layout.AnchorLeft(money, (rect.Right - rect.Left + 8) / 2);
            Layout.AnchorRight(money, 8);

            // Anchor list
            Layout.AnchorToControl(list, AnchorBound.Top, search, AnchorBound.Bottom, 8);
            Layout.AnchorLeft(list, 8);
            Layout.AnchorRight(list, 8);

            AnchorToInfo(8, money, passwords);
            // The list stretches from 8 below the search box to 8 above the tabs, taking whatever
            // height is left between them.
            Layout.AnchorToControl(list, AnchorBound.Bottom, passwords, AnchorBound.Top, 8);
        }

        public override async Task OnLoaded()
        {
            // StartSearch is awaited before base.OnLoaded, so Items is filled and the account's
            // handlers are attached first; OnUnloaded mirrors this by detaching before its base
            // call.
            await ViewModel.StartSearch();
            await base.OnLoaded();
        }

        public override async Task OnUnloaded()
        {
            await ViewModel.StopSearch();
            await base.OnUnloaded();
        }

        /// <summary>
        /// One list row: date at the left and amount at the right, each 94 wide, with the title
        /// filling the space between them; ViewModel here is the row's MoneyOperation.
        /// </summary>
        internal class ItemView : GBaseView<MoneyOperation>
        {
            private ILabel date;
            private ILabel amount;
            private ILabel title;

            public ItemView() : base("")
            {
            }

            public override IPage GetPage(IFactory f)
            {
                date = f.Label(36);
                date.Width = 94;
                date.VerticalContentAlignment = GVerticalAlignment.Center;
                title = f.Label(36);
                title.VerticalContentAlignment = GVerticalAlignment.Center;
                amount = f.Label(36);
                amount.Width = 94;
                amount.HorizontalContentAlignment = GHorizontalAlignment.Right;
                amount.VerticalContentAlignment = GVerticalAlignment.Center;

                var page = f.Page(new List<IControl>() { date, amount, title });

                // "d" gives the culture's short date pattern, and "n" shows the amount with group
                // separators and two decimals, so -30 appears as -30.00.
                Bindings.Add("Date", o => date.Text = ViewModel.Date.ToString("d"));
                Bindings.Add("Amount", o => amount.Text = ViewModel.Amount.ToString("n"));
                Bindings.Add("Title", o => title.Text = ViewModel.Title);

                return page;
            }

            public override GLayout GetLayout(GRect rect)
            {
                var layout = new GLayout();
                layout.AnchorTop(date, 0);
                layout.AnchorTop(title, 0);
                layout.AnchorTop(amount, 0);
                layout.AnchorLeft(date, 0);
                layout.AnchorRight(amount, 0);

                layout.AnchorToControl(title, AnchorBound.Left, date, AnchorBound.Right, 0);
                layout.AnchorToControl(title, AnchorBound.Right, amount, AnchorBound.Left, 0);

                return layout;
            }
        }
    }
}
