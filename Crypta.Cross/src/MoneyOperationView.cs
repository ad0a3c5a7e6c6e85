/*
 * Shows one money operation as a form of date, title and signed amount, and switches it between a
 * read-only view and an editing state. OnGetPage builds the controls and binds the three inputs
 * two-way to ViewModel.Item. It wires the four buttons to the view model's commands and registers
 * a Status handler that flips enabled and visible states. GetPage then sets focus and the default
 * and cancel buttons on the built page, and OnGetLayout stacks the fields top to bottom.
 */
using Pelnevik.Cross.UI;

namespace Crypta.Cross
{
    internal class MoneyOperationView : BaseView<MoneyOperationViewModel>
    {
        private ILabel ldate;
        private ILabel ltitle;
        private ILabel lamount;

        private IDateBox date;
        private ITextBox title;
        private ILabel sign;
        private ICurrencyBox amount;

        private IButton save;
        private IButton cancel;
        private IButton delete;
        private IButton edit;

        public MoneyOperationView(MoneyOperationViewModel viewModel) :
            base("Operation", viewModel)
        {
        }

        public override void OnGetPage(IFactory f)
        {
            Controls.Add(ldate = f.Label("Date", 36));
            Controls.Add(date = f.DateBox(36));
            date.Width = 150;

            Controls.Add(ltitle = f.Label("Title", 36));

            Controls.Add(title = f.TextBox(36));
            Controls.Add(lamount= f.Label("Amount", 36));

            // The sign is fixed from ViewModel.Add when the page is built, so a page opened for
            // subtraction shows "-" beside the amount; nothing binds it afterwards.
            Controls.Add(sign = f.Label(ViewModel.Add ? "+" : "-", 36));
            sign.VerticalContentAlignment = GVerticalAlignment.Center;
            sign.Width  = 20;

            Controls.Add(amount = f.CurrencyBox(36));

            Controls.Add(save = f.Button("Save", 36));
            Controls.Add(cancel = f.Button("Cancel", 36));

            Controls.Add(delete = f.LinkButton("Delete", 36));
            delete.HorizontalContentAlignment = GHorizontalAlignment.Right;
            // In a read-only context Delete and Edit are disabled, but their visibility still
            // follows the Status handler below, so outside edit mode they are shown yet cannot be
            // pressed.
            delete.IsEnabled = !Context.IsReadOnly;

            Controls.Add(edit = f.LinkButton("Edit", 36));
            edit.IsEnabled = !Context.IsReadOnly;

            Bindings.Add("Date", date, () => ViewModel.Item.Date, x => ViewModel.Item.Date = x);
            Bindings.Add("Title", title, () => ViewModel.Item.Title, x => ViewModel.Item.Title = x);
            Bindings.Add("Amount", amount, () => ViewModel.Item.Amount, x => ViewModel.Item.Amount = x);

            Bindings.Add(save.Clicked, ViewModel.SaveCommand);
            Bindings.Add(cancel.Clicked, ViewModel.CancelCommand);
            Bindings.Add(delete.Clicked, ViewModel.DeleteCommand);
            Bindings.Add(edit.Clicked, ViewModel.EditCommand);

            // In Edit status the inputs are enabled and Save and Cancel are shown while Edit and
            // Delete are hidden; any other status gives the reverse, so only one pair of buttons
            // is visible at a time.
            Bindings.Add("Status", o =>
            {
                var enabled = ViewModel.Status == MoneyOperationViewModel.StatusEnum.Edit;

                date.IsEnabled = enabled;
                title.IsEnabled = enabled;
                amount.IsEnabled = enabled;

                save.IsVisible = enabled;
                cancel.IsVisible = enabled;
                edit.IsVisible = !enabled;
                delete.IsVisible = !enabled;
            });
        }

        public override IPage GetPage(IFactory f)
        {
            var page = base.GetPage(f);
            // The title box, not the date, receives focus; save and cancel become the page's
            // default and cancel buttons.
            page.Focus = title;
            page.DefaultButton = save;
            page.CancelButton = cancel;
            return page;
        }

        public override void OnGetLayout(GRect rect)
        {
            Layout.AnchorTop(ldate, 0);
            Layout.AnchorLeftRight(ldate, 8, 8);
            Layout.AnchorTopLeftToControl(date, ldate, 8, 0);

            Layout.AnchorToControl(ltitle, AnchorBound.Top, date, AnchorBound.Bottom, 8);
            Layout.AnchorLeftRight(ltitle, 8, 8);
            Layout.AnchorTopLeftToControl(title, ltitle, 8, 0);
            Layout.AnchorRight(title, 8);

            Layout.AnchorToControl(lamount, AnchorBound.Top, title, AnchorBound.Bottom, 8);
            Layout.AnchorLeftRight(lamount, 8, 8);

            // The amount row: sign is pinned 8 from the left, and amount starts at the sign's
            // right edge on the same top line and stretches to 8 from the right.
            Layout.AnchorToControl(sign, AnchorBound.Top, lamount, AnchorBound.Bottom, 8);
            Layout.AnchorLeft(sign, 8);

            Layout.AnchorToControl(amount, AnchorBound.Top, sign, AnchorBound.Top, 0);
            Layout.AnchorToControl(amount, AnchorBound.Left, sign, AnchorBound.Right, 0);
            Layout.AnchorRight(amount, 8);

            Layout.AnchorLeft(save, 8);
            Layout.AnchorToControl(save, AnchorBound.Top, amount, AnchorBound.Bottom, 8);

            Layout.AnchorTopLeftToControlRight(cancel, save, 8);

            // Delete sits at the top right and Edit at the top centre, both at top 0, the same top
            // edge as the date label.
            Layout.AnchorTop(delete, 0);
            Layout.AnchorRight(delete, 8);

            Layout.AnchorTop(edit, 0);
            Layout.AnchorCenterHorizontally(edit, 0);
        }
    }
}
