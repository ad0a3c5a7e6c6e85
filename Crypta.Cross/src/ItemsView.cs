/*
 * Builds the main password list screen: Add, Menu and Logout links along the top, a search box,
 * the list of matching items, and Passwords and Money tab buttons at the bottom. The nested
 * ItemView shows each Item as a single title label. OnLoaded starts the view model's search, which
 * also begins tracking database changes, and OnUnloaded stops it, so the list follows the database
 * only while the screen is loaded.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Crypta.Cross
{
    class ItemsView : BaseView<ItemsViewModel>
    {
        IListView list;
        ITextBox search;
        IButton add;
        IButton menu;
        IButton logout;
        IButton passwords;
        IButton money;

        public ItemsView(ItemsViewModel viewModel) : base("Passwords", viewModel)
        {
        }

        public override void OnGetPage(IFactory f)
        {
            base.OnGetPage(f);
            Controls.Add(add = f.LinkButton("Add password", 36));
            // Add is disabled when the context is read-only; no other control here checks that
            // flag.
            add.IsEnabled = !Context.IsReadOnly;
            Controls.Add(menu = f.LinkButton("Menu", 36));
            Controls.Add(logout = f.LinkButton("Logout", 36));
            logout.HorizontalContentAlignment = GHorizontalAlignment.Right;
            Controls.Add(search = f.TextBox(36));
            search.FireChanges = true;
            Controls.Add(list = f.ListView(new ItemView()));
            Controls.Add(passwords = TabButton(f, "Passwords", 36, true));
            Controls.Add(money = TabButton(f, "Money", 36, false));

            Bindings.Add(add.Clicked, ViewModel.AddCommand);
            Bindings.Add(menu.Clicked, ViewModel.MenuCommand);
            Bindings.Add(logout.Clicked, ViewModel.LogoutCommand);
            Bindings.Add("Search", search, () => ViewModel.Search, x => ViewModel.Search = x);
            Bindings.Add<Item, ItemView>(ViewModel.Items, list);
            // Edit casts the value passed by ItemClicked to an int row index and looks the item up
            // in the filtered Items list.
            Bindings.Add(list.ItemClicked, ViewModel.EditCommand);
            Bindings.Add(money.Clicked, ViewModel.MoneyAccountsCommand);
            // Each Changed event from the search box reruns StartSearch through
            // SearchChangedCommand, so the list is rebuilt for the new text.
            Bindings.Add(search.Changed, ViewModel.SearchChangedCommand);
        }

        public override IPage GetPage(IFactory f)
        {
            var page = base.GetPage(f);
            if (f.HasHardwareKeyboard())
                page.Focus = search;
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
            Layout.AnchorCenterHorizontally(add, 0);

            Layout.AnchorTopLeftToControl(search, menu, 16, 0);
            Layout.AnchorRight(search, 8);
            Layout.AnchorTopLeftToControl(list, search, 8, 0);
            Layout.AnchorRight(list, 8);

            Layout.AnchorLeft(passwords, 8);
            // The two tabs split the width. With a width of 400, (400 + 8) / 2 = 204 in integer
            // division, so Passwords runs from 8 to 196 and Money from 204 to 392, leaving a gap
            // of 8.
            Layout.AnchorRight(passwords, (rect.Right - rect.Left + 8) / 2);
            Layout.AnchorLeft(money, (rect.Right - rect.Left + 8) / 2);
            Layout.AnchorRight(money, 8);
            AnchorToInfo(8, money, passwords);
            // The list's bottom is tied to the tabs' top, so the list fills the space between the
            // search box and the tabs.
            Layout.AnchorToControl(list, AnchorBound.Bottom, passwords, AnchorBound.Top, 8);
        }

        public override async Task OnLoaded()
        {
            await ViewModel.StartSearch();
            await base.OnLoaded();
        }

        public override async Task OnUnloaded()
        {
            await ViewModel.StopSearch();
            await base.OnUnloaded();
        }

        internal class ItemView : GBaseView<Item>
        {
            ILabel title;

            public ItemView() : base("")
            {
            }

            public override IPage GetPage(IFactory f)
            {
                title = f.Label(36);
                title.VerticalContentAlignment = GVerticalAlignment.Center;
                var page = f.Page(new List<IControl>() { title });
                Bindings.Add("Title", o => title.Text = ViewModel.Title);
                return page;
            }

            public override GLayout GetLayout(GRect rect)
            {
                GLayout layout = new GLayout();
                layout.AnchorTop(title, 0);
                layout.AnchorLeftRight(title, 0, 0);
                return layout;
            }
        }
    }
}
