/*
 * Builds the first-run setup page, which asks for a new master password twice, offers cloud sync,
 * and links to a cloud restore and a menu. OnGetPage creates the controls and binds the two
 * password boxes and the checkbox two-way to RegisterViewModel, and binds the button clicks to its
 * commands. GetPage puts the focus on the first password box and makes the create button the
 * default. OnGetLayout pins the menu link at the top left and stacks every other control below the
 * one before it.
 */
using Pelnevik.Cross.UI;

namespace Crypta.Cross;

internal class RegisterView : BaseView<RegisterViewModel> {

    private ILabel passwordLabel;
    private IPasswordBox password;
    private ILabel confirmPasswordLabel;
    private IPasswordBox confirmPassword;
    private ICheckBox registerCloud;
    private IButton register;
    private ILinkButton cloudLogin;
    private IButton menu;

    public RegisterView(RegisterViewModel viewModel)
        : base("Setup", viewModel) {
    }

    public override void OnGetPage(IFactory f) {
        Controls.Add(passwordLabel = f.Label("Enter a new master password", 36));
        Controls.Add(password = f.PasswordBox(36));
        Controls.Add(confirmPasswordLabel = f.Label("Confirm the password", 36));
        Controls.Add(confirmPassword = f.PasswordBox(36));
        Controls.Add(registerCloud = f.CheckBox("Sync with Landevik Cloud", 36));
        Controls.Add(register = f.Button("Create database", 36));
        Controls.Add(cloudLogin = f.LinkButton("Restore from Landevik Cloud", 36));
        // Restoring from the cloud is offered only while the configuration is not already a cloud
        // one.
        cloudLogin.IsVisible = !Context.Configuration.IsCloud();
        Controls.Add(menu = f.LinkButton("Menu", 36));
        // Each binding is keyed by the view model property name that its setter reports through
        // Set.
        Bindings.Add("Password", password, () => ViewModel.Password, x => ViewModel.Password = x);
        Bindings.Add("ConfirmPassword", confirmPassword, () => ViewModel.ConfirmPassword, x => ViewModel.ConfirmPassword = x);
        Bindings.Add("RegisterCloud", registerCloud, () => ViewModel.RegisterCloud, x => ViewModel.RegisterCloud = x);
        Bindings.Add(register.Clicked, ViewModel.RegisterCommand);
        Bindings.Add(cloudLogin.Clicked, ViewModel.CloudLoginCommand);
        Bindings.Add(menu.Clicked, ViewModel.MenuCommand);
    }

    public override IPage GetPage(IFactory f) {
        var page = base.GetPage(f);
        page.Focus = password;
        // Pressing the default key triggers the same RegisterCommand as clicking the button.
        page.DefaultButton = register;
        return page;
    }

    public override void OnGetLayout(GRect rect) {
        Layout.AnchorTop(menu, 8);
        Layout.AnchorLeft(menu, 8);
        Layout.AnchorLeftRight(passwordLabel, 8, 8);
        // The label stretches across the page with 8 units of margin on both sides and sits 8
        // units under the menu link.
        Layout.AnchorToControl(passwordLabel, AnchorBound.Top, menu, AnchorBound.Bottom, 8);
        Layout.AnchorTopLeftToControl(password, passwordLabel, 8, 0);
        // The right anchors stretch the inputs to the page's right edge, while their tops and
        // lefts follow the control above.
        Layout.AnchorRight(password, 8);
        Layout.AnchorTopLeftToControl(confirmPasswordLabel, password, 0, 0);
        Layout.AnchorRight(confirmPasswordLabel, 8);
        Layout.AnchorTopLeftToControl(confirmPassword, confirmPasswordLabel, 8, 0);
        Layout.AnchorRight(confirmPassword, 8);
        Layout.AnchorTopLeftToControl(registerCloud, confirmPassword, 8, 0);
        Layout.AnchorTopLeftToControl(register, registerCloud, 8, 0);
        // The restore link keeps its place below the button even when it is hidden.
        Layout.AnchorTopLeftToControl(cloudLogin, register, 8, 0);
    }
}
