/*
 * Builds the password generator dialog: a size box, four character-kind checkboxes, a centred blue
 * label showing the result, and OK, Cancel and Generate buttons. OnGetPage creates the controls
 * and binds them to GeneratePasswordViewModel. GetPage sets the focus and the default and cancel
 * buttons, and OnGetLayout stacks the controls in one column with the buttons in a row below.
 * Every option change and the Generate link run the view model's GenerateCommand, so the label
 * follows the current settings.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;

namespace Crypta.Cross
{
    class GeneratePasswordView : BaseView<GeneratePasswordViewModel>
    {
        ILabel lsize;
        IDecimalBox size;
        ICheckBox lowercase;
        ICheckBox uppercase;
        ICheckBox numbers;
        ICheckBox symbols;
        ILabel password;
        IButton ok;
        IButton cancel;
        ILinkButton generate;

        public GeneratePasswordView(GeneratePasswordViewModel viewModel) : base("Generate password", viewModel)
        {
        }

        public override void OnGetPage(IFactory f)
        {
            Controls.Add(lsize = f.Label("Size", 36));
            Controls.Add(size = f.DecimalBox(36));
            Controls.Add(lowercase = f.CheckBox("Lowercase", 36));
            Controls.Add(uppercase = f.CheckBox("Uppercase", 36));
            Controls.Add(numbers = f.CheckBox("Numbers", 36));
            Controls.Add(symbols = f.CheckBox("Symbols", 36));
            Controls.Add(password = f.Label(36));
            password.HorizontalContentAlignment = GHorizontalAlignment.Center;
            password.VerticalContentAlignment = GVerticalAlignment.Center;
            password.Foreground = GColor.Blue;
            Controls.Add(ok = f.Button("OK", 36));
            Controls.Add(cancel = f.Button("Cancel", 36));
            Controls.Add(generate = f.LinkButton("Generate", 36));
            generate.VerticalContentAlignment = GVerticalAlignment.Center;

            // The box works in decimal and the view model in int, so the cast truncates a typed
            // value toward zero; for example, 12.7 becomes 12.
            Bindings.Add("Size", size, () => (decimal)ViewModel.Size, x => ViewModel.Size = (int)x);
            Bindings.Add("Lowercase", lowercase, () => ViewModel.Lowercase, x => ViewModel.Lowercase = x);
            Bindings.Add("Uppercase", uppercase, () => ViewModel.Uppercase, x => ViewModel.Uppercase = x);
            Bindings.Add("Numbers", numbers, () => ViewModel.Numbers, x => ViewModel.Numbers = x);
            Bindings.Add("Symbols", symbols, () => ViewModel.Symbols, x => ViewModel.Symbols = x);
            // This binding is one-way: the label is refreshed from ViewModel.Password and never
            // writes back.
            Bindings.Add("Password", x => password.Text = ViewModel.Password);

            // Any option change regenerates the password at once, and the Generate link below runs
            // the same command so a new password can be drawn without changing options.
            Bindings.Add(size.Changed, ViewModel.GenerateCommand);
            Bindings.Add(lowercase.Changed, ViewModel.GenerateCommand);
            Bindings.Add(uppercase.Changed, ViewModel.GenerateCommand);
            Bindings.Add(numbers.Changed, ViewModel.GenerateCommand);
            Bindings.Add(symbols.Changed, ViewModel.GenerateCommand);
            Bindings.Add(ok.Clicked, ViewModel.OKCommand);
            Bindings.Add(cancel.Clicked, ViewModel.CancelCommand);
            Bindings.Add(generate.Clicked, ViewModel.GenerateCommand);
            // This runs once after all bindings exist, so the dialog opens with a password built
            // from the default options rather than an empty label.
            ViewModel.GenerateCommand.Execute(null);
        }

        public override IPage GetPage(IFactory f)
        {
            var page = base.GetPage(f);
            page.Focus = size;
            page.DefaultButton = ok;
            page.CancelButton = cancel;
            return page;
        }


        public override void OnGetLayout(GRect rect)
        {
            // Each control sits under the one above it and is anchored 8 from the right edge. OK,
            // Cancel and Generate share one row under the password label, with a wider gap of 16
            // before Generate.
            Layout.AnchorLeftRight(lsize, 8, 8);
            Layout.AnchorTopLeftToControl(size, lsize, 8, 0);
            Layout.AnchorRight(size, 8);
            Layout.AnchorTopLeftToControl(lowercase, size, 8, 0);
            Layout.AnchorRight(lowercase, 8);
            Layout.AnchorTopLeftToControl(uppercase, lowercase, 8, 0);
            Layout.AnchorRight(uppercase, 8);
            Layout.AnchorTopLeftToControl(numbers, uppercase, 8, 0);
            Layout.AnchorRight(numbers, 8);
            Layout.AnchorTopLeftToControl(symbols, numbers, 8, 0);
            Layout.AnchorRight(symbols, 8);
            Layout.AnchorTopLeftToControl(password, symbols, 8, 0);
            Layout.AnchorRight(password, 8);
            Layout.AnchorTopLeftToControl(ok, password, 8, 0);
            Layout.AnchorTopLeftToControlRight(cancel, ok, 8);
            Layout.AnchorTopLeftToControlRight(generate, cancel, 16);
        }
    }
}
