/*
 * Builds the account list screen: a top row of Menu, Add and Logout links, a search box, the list
 * of accounts and two tab buttons at the bottom. Loading the screen and typing in the search box
 * both run the view model's StartSearch, which refills the bound Items, and unloading calls
 * StopSearch. Clicking a row passes it on to OperationsCommand. ItemView draws each row with the
 * account title on the left and its balance on the right.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Crypta.Cross
{
    class MoneyAccountsView : BaseView<MoneyAccountsViewModel>
    {
        IListView list;
        ITextBox search;
        IButton add;
        IButton menu;
        IButton logout;
        IButton passwords;
        IButton money;
        public MoneyAccountsView(MoneyAccountsViewModel viewModel) : base("Money", viewModel)
        {
        }

        public override void OnGetPage(IFactory f)
        {
            base.OnGetPage(f);
            Controls.Add(add = f.LinkButton("Add account"));
            add.IsEnabled = !Context.IsReadOnly;
            Controls.Add(menu = f.LinkButton("Menu"));
            Controls.Add(logout = f.LinkButton("Logout"));
            logout.HorizontalContentAlignment = GHorizontalAlignment.Right;
            Controls.Add(search = f.TextBox());
            // Raises Changed on each edit, so SearchChangedCommand refilters the list while the
            // user types.
            search.FireChanges = true;
            Controls.Add(list = f.ListView(new ItemView()));
            Controls.Add(passwords = TabButton(f, "Passwords", 36, false));
            Controls.Add(money = TabButton(f, "Money", 36, true));
            Bindings.Add(add.Clicked, ViewModel.AddCommand);
            Bindings.Add(menu.Clicked, ViewModel.MenuCommand);
            Bindings.Add(logout.Clicked, ViewModel.LogoutCommand);
            Bindings.Add("Search", search, () => ViewModel.Search, x => ViewModel.Search = x);
            // The handler of OperationsCommand casts its argument to an int row index into Items.
            Bindings.Add(list.ItemClicked, ViewModel.OperationsCommand);
            Bindings.Add(ViewModel.Items, list);
            Bindings.Add(passwords.Clicked, ViewModel.PasswordsCommand);
            Bindings.Add(search.Changed, ViewModel.SearchChangedCommand);
        }

        public override IPage GetPage(IFactory f)
        {
            var page = base.GetPage(f);
            if (f.HasHardwareKeyboard())
            {
                page.Focus = search;
            }
            return page;
        }

        public override void OnGetLayout(GRect rect)
        {
            ViewModel.UpdateInfoText();
            base.OnGetLayout(rect);
            Layout.AnchorTop(menu, 8);
            Layout.AnchorTop(add, 8);
            Layout.AnchorTop(logout, 8);
            Layout.AnchorLeft(menu, 8);
            Layout.AnchorRight(logout, 8);
            Layout.AnchorCenterHorizontally(add);
            Layout.AnchorTopLeftToControl(search, menu, 16);
            Layout.AnchorRight(search, 8);
            Layout.AnchorTopLeftToControl(list, search, 8);
            Layout.AnchorRight(list, 8);
            Layout.AnchorLeft(passwords, 8);
            // Splits the width between the two tabs with an 8 gap between them: for a 400-wide
            // rect, (400 + 8) / 2 = 204, so Passwords runs from 8 to 196 and Money from 204 to
            // 392.
            Layout.AnchorRight(passwords, (rect.Right - rect.Left + 8) / 2);
            Layout.AnchorLeft(money, (rect.Right - rect.Left + 8) / 2);
            Layout.AnchorRight(money, 8);
            AnchorToInfo(8, money, passwords);
            // The list stretches from below the search box down to 8 above the tabs, so it takes
            // whatever height is left.
            Layout.AnchorToControl(list, AnchorBound.Bottom, passwords, AnchorBound.Top, 8);
        }

        public override async Task OnLoaded()
        {
            // Attaches the database change handlers and fills the list each time the screen
            // appears; OnUnloaded detaches them again.
            await ViewModel.StartSearch();
            await base.OnLoaded();
        }

        public override async Task OnUnloaded()
        {
            await ViewModel.StopSearch();
            await base.OnUnloaded();
        }

        internal class ItemView : GBaseView<MoneyAccount>
        {
            ILabel title;
            ILabel balance;
            public ItemView() : base("") { }

            public override IPage GetPage(IFactory f)
            {
                title = f.Label();
                title.VerticalContentAlignment = GVerticalAlignment.Top;
                balance = f.Label();
                // A fixed 100-wide balance column makes the titles of every row end at the same
                // place.
                balance.Width = 100;
                balance.HorizontalContentAlignment = GHorizontalAlignment.Right;
                balance.VerticalContentAlignment = GVerticalAlignment.Top;
                var page = f.Page(new List<IControl> { title, balance });
                Bindings.Add("Title", o =>
                {
                    title.Text = ViewModel.Title;
                });
                Bindings.Add("Balance", o =>
                {
                    balance.Text = ViewModel.Balance.ToString("n");
                });
                return page;
            }

            public override GLayout GetLayout(GRect rect)
            {
                var layout = new GLayout();
                layout.AnchorTop(balance, 0);
                layout.AnchorRight(balance, 0);
                layout.AnchorTop(title, 0);
                layout.AnchorLeft(title, 0);
                // The title fills the space from the left edge up to the balance column.
                layout.AnchorToControl(title, AnchorBound.Right, balance, AnchorBound.Left, 0);
                return layout;
            }
        }
    }
}
