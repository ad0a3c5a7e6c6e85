/*
 * Collects a new master password, its confirmation and a cloud-sync choice for a first-run setup.
 * Register checks the two entries, saves a new database with the password, keeps the password in
 * Context and saves the configuration. It then either starts cloud pre-registration or goes to the
 * passwords page. Menu opens a menu page with restore, cloud and info entries.
 */
using Pelnevik;
using Pelnevik.Cross.UI;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Crypta.Cross;

internal class RegisterViewModel : BaseViewModel {

    private string _password = "";
    private string _confirmPassword = "";
    private bool _registerCloud;

    public string Password { get => _password; set => Set(ref _password, value); }
    public string ConfirmPassword { get => _confirmPassword; set => Set(ref _confirmPassword, value); }
    public bool RegisterCloud { get => _registerCloud; set => Set(ref _registerCloud, value); }

    public System.Windows.Input.ICommand RegisterCommand;
    public System.Windows.Input.ICommand MenuCommand;

    public RegisterViewModel() {
        RegisterCommand = CatchCommand(async () => await Register());
        MenuCommand = new GCommand(() => Menu());
    }

    private async Task Register() {
        if(string.IsNullOrEmpty(Password))
            ThrowException("Enter the password.");
        // Because of the else, the two entries are compared only when the confirmation is not
        // empty.
        if(string.IsNullOrEmpty(ConfirmPassword))
            ThrowException("Confirm the password.");
        else if(Password != ConfirmPassword)
            ThrowException("The passwords did not match.");
        using(LongTask("Creating database...")) {
            await Context.SaveDatabase(Password);
            // Set only after the database is saved, and later saves, such as
            // MoneyOperationViewModel's SaveItems, reuse this password.
            Context.Password = Password;
            await Context.SaveConfiguration();
        }
        // Pre-registration is skipped when the configuration is already a cloud one, even if the
        // box is checked.
        if(RegisterCloud && !Context.Configuration.IsCloud())
            await CloudPreRegister();
        else
            await NavigateToPasswords();
    }

    private void Menu() {
        var menuViewModel = new MenuViewModel();
        var buttons = new System.Collections.Generic.List<GCommandButton>();
        buttons.Add(new GCommandButton("Restore", menuViewModel.RestoreMenuCommand));
        buttons.Add(new GCommandButton("Cloud", menuViewModel.CloudMenuCommand));
        buttons.Add(new GCommandButton("Info", menuViewModel.AboutCommand));
        var view = new MenuView(menuViewModel, buttons);
        NavigationService.Navigate(view, true, null);
    }
}
