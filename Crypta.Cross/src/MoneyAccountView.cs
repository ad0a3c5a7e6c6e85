/*
 * Builds the screen that shows one money account and lets the user edit, save, cancel or delete
 * it. OnGetPage creates the controls and binds them to MoneyAccountViewModel, whose Status
 * switches the screen between viewing and editing. GetPage then sets the focus and the default and
 * cancel buttons, and OnGetLayout stacks the fields in one column.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;

namespace Crypta.Cross
{
    internal class MoneyAccountView : BaseView<MoneyAccountViewModel>
    {
        ILabel ltitle;
        ILabel lbalance;
        ITextBox title;
        ILabel balance;
        IButton save;
        IButton cancel;
        IButton delete;
        IButton edit;
        public MoneyAccountView(MoneyAccountViewModel viewModel) : base("Money", viewModel)
        {
        }

        public override void OnGetPage(IFactory f)
        {
            Controls.Add(ltitle = f.Label("Title"));
            Controls.Add(title = f.TextBox());
            Controls.Add(lbalance = f.Label("Balance"));
            Controls.Add(balance = f.Label(""));
            Controls.Add(save = f.Button("Save"));
            Controls.Add(cancel = f.Button("Cancel"));
            Controls.Add(delete = f.LinkButton("Delete"));
            delete.HorizontalContentAlignment = GHorizontalAlignment.Right;
            // Delete and Edit are disabled when the context is read-only, so such a database can
            // only be viewed here.
            delete.IsEnabled = !Context.IsReadOnly;
            Controls.Add(edit = f.LinkButton("Edit"));
            edit.IsEnabled = !Context.IsReadOnly;
            // Two-way binding to Title of the view model's working copy, so typing does not touch
            // the stored account until Save copies it back.
            Bindings.Add("Title", title, () => ViewModel.Item.Title, x => ViewModel.Item.Title = x);
            // The "n" format shows the balance with group separators, e.g. 1234.5 as 1,234.50
            // under an English culture.
            Bindings.Add("Balance", o => balance.Text = ViewModel.Item.Balance.ToString("n"));
            Bindings.Add(save.Clicked, ViewModel.SaveCommand);
            Bindings.Add(cancel.Clicked, ViewModel.CancelCommand);
            Bindings.Add(delete.Clicked, ViewModel.DeleteCommand);
            delete.IsEnabled = !Context.IsReadOnly;
            Bindings.Add(edit.Clicked, ViewModel.EditCommand);
            // Runs when Status changes. In Edit the title is editable and Save and Cancel show;
            // otherwise Edit and Delete show instead, so the two pairs are never visible together.
            Bindings.Add("Status", o =>
            {
                var isEdit = ViewModel.Status == MoneyAccountViewModel.StatusEnum.Edit;
                title.IsEnabled = isEdit;
                save.IsVisible = isEdit;
                cancel.IsVisible = isEdit;
                edit.IsVisible = !isEdit;
                delete.IsVisible = !isEdit;
            });
        }

        public override IPage GetPage(IFactory f)
        {
            var page = base.GetPage(f);
            page.Focus = title;
            page.DefaultButton = save;
            page.CancelButton = cancel;
            return page;
        }

        public override void OnGetLayout(GRect rect)
        {
            Layout.AnchorTop(ltitle, 0);
            Layout.AnchorLeftRight(ltitle, 8, 8);
            Layout.AnchorTopLeftToControl(title, ltitle, 8);
            Layout.AnchorRight(title, 8);
            Layout.AnchorTopLeftToControl(lbalance, title, 8);
            Layout.AnchorRight(lbalance, 8);
            Layout.AnchorTopLeftToControl(balance, lbalance, 8);
            Layout.AnchorRight(balance, 8);
            Layout.AnchorTopLeftToControl(save, balance, 8);
            Layout.AnchorTopLeftToControlRight(cancel, save, 8);

            // Delete sits at the top right and Edit at the top centre, on the same row as the
            // title label; the Status binding hides both while editing.
            Layout.AnchorTop(delete, 0);
            Layout.AnchorRight(delete, 8);
            Layout.AnchorTop(edit, 0);
            Layout.AnchorCenterHorizontally(edit);
        }
    }
}
