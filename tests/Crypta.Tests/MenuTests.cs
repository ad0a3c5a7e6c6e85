/*
 * Checks the menu's jobs on a logged-in vault: changing the master password, backup and restore,
 * reset, logout and Windows Hello, plus the info page, the error page shown when start fails, and
 * the lock on resume. Each test builds its own Host, clicks controls by their text, then asserts
 * on the database file, App.Instance, the shown view and the texts the host recorded. An answer in
 * host.Messages.Answers is queued before the click that asks the question. Reflection is used
 * once, to backdate a private field that the app sets on suspend.
 */
using System.Reflection;
using Crypta.Cross;
using Pelnevik.Cross.UI;

namespace Crypta.Tests;

/// <summary>
/// The menu's jobs, the start's error page and the relock.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// One password titled Bank and no money accounts; the tests read it back with the password
    /// "secret".
    /// </summary>
    const string Vault = """{"Passwords":[{"t":"Bank","p":"1234"}],"MoneyAccounts":[]}""";

    [Fact]
    public void ChangingTheMasterPasswordNeedsTheOldOne()
    {
        using var host = Host.LoggedIn(Vault);
        host.Click("Menu");
        host.Click("Change password");
        var change = host.View<ChangePasswordView>().ViewModel;
        change.Password = "wrong";
        change.NewPassword = change.ConfirmPassword = "new";
        // The file's bytes are kept so the refusal can be shown to leave the file untouched.
        var before = File.ReadAllBytes(host.DatabasePath);

        host.Execute(change.ChangeCommand);
        Assert.Equal(new[] { "Access denied." }, host.Messages.Texts);
        Assert.Equal(before, File.ReadAllBytes(host.DatabasePath));

        // With the right old password the vault is re-encrypted: it now reads with "new", the
        // session password follows, and the app returns to the passwords list.
        change.Password = "secret";
        host.Execute(change.ChangeCommand);
        Assert.Contains("Bank", host.ReadDatabase("new"));
        Assert.Equal("new", App.Instance.Password);
        host.View<ItemsView>();
    }

    [Fact]
    public void BackupToFileAndEmailThenRestoreFromFileAndLoginWithItsPassword()
    {
        using var host = Host.LoggedIn(Vault);
        host.Click("Menu");
        host.Click("Backup");
        // The file backup lands in Desktop.SavedFiles and the email backup in Desktop.Mails, each
        // under the name Database.Crypta.
        host.Click("Backup to file");
        host.Click("Backup");
        host.Click("Backup to email");
        var (subject, attachments) = Assert.Single(host.Desktop.Mails);
        Assert.Equal("Crypta archive", subject);
        Assert.Equal(File.ReadAllBytes(host.DatabasePath), attachments["Database.Crypta"]);
        // Putting the saved copy back in place and reading it with "secret" shows that the file
        // backup is the same vault.
        File.WriteAllBytes(host.DatabasePath, host.Desktop.SavedFiles["Database.Crypta"]);
        Assert.Contains("Bank", host.ReadDatabase("secret"));

        // A second vault under "other" becomes the file the picker returns, then the first vault
        // is written back, so a restore visibly swaps one vault for the other.
        host.WriteDatabase("""{"Passwords":[{"t":"Other"}],"MoneyAccounts":[]}""", "other");
        host.Desktop.PickedFile = File.ReadAllBytes(host.DatabasePath);
        host.WriteDatabase(Vault, "secret");
        host.Click("Restore");
        host.Messages.Answers.Enqueue("Restore");
        host.Click("Restore from file");
        // After the restore the login asks for the restored vault's password, not the one in use
        // before.
        host.Login("other");

        Assert.Equal("Other", Assert.Single(host.View<ItemsView>().ViewModel.Items).Title);
    }

    [Fact]
    public void ResetAsksThenDeletesTheDatabaseAndShowsTheWelcomePages()
    {
        using var host = Host.LoggedIn(Vault);
        host.Click("Menu");
        // Cancel refuses the reset, so the file must survive the first click.
        host.Messages.Answers.Enqueue("Cancel");
        host.Click("Reset database");
        Assert.True(File.Exists(host.DatabasePath));

        // With no answer queued this time, the test expects the reset to go ahead.
        host.Click("Reset database");

        Assert.False(File.Exists(host.DatabasePath));
        Assert.Equal("", App.Instance.Password);
        Assert.Equal("Welcome to Crypta", host.View<GSimpleView>().Title);
    }

    [Fact]
    public void LogoutForgetsTheMasterPassword()
    {
        using var host = Host.LoggedIn(Vault);
        host.Click("Logout");
        Assert.Equal("", App.Instance.Password);
        Assert.True(host.View<LoginView>().ViewModel.FromLogout);
        // The login page is the root after logout, so there is no page to go back to.
        Assert.False(host.Navigation.CanGoBack());
        // Back runs inside Ui.Run so its async work ends before the check that the login page is
        // still shown.
        Ui.Run(host.Navigation.Back);
        host.View<LoginView>();
    }

    /// <summary>
    /// Windows Hello, offered after a password login in mode Ask, is enabled.
    /// </summary>
    static Host WindowsHelloEnabledAtLogin()
    {
        var host = new Host();
        // The offer to enable Windows Hello only makes sense when biometrics report support.
        host.Biometric.Supported = true;
        host.WriteDatabase(Vault, "secret");
        host.Start();
        // The offer is raised during the login that follows, so its answer has to be queued first.
        host.Messages.Answers.Enqueue("Enable Windows Hello");
        host.Login("secret");
        return host;
    }

    [Fact]
    public void WindowsHelloIsOfferedAfterALoginThenUnlocksAndIsDisabledFromTheMenu()
    {
        using var host = WindowsHelloEnabledAtLogin();
        // Enabling stores the master password in the biometric key store under this key.
        Assert.Equal("secret", host.Biometric.Keys["CryptaMasterPassword"]);

        // After a restart the stored key unlocks straight into the passwords list.
        host.Restart();
        host.View<ItemsView>();
        host.Click("Logout");
        host.Click("Login using Windows Hello");
        host.View<ItemsView>();

        host.Click("Menu");
        // Disabling removes the stored key.
        host.Click("Disable login using Windows Hello");
        Assert.Empty(host.Biometric.Keys);
        host.Click("Menu");
        host.Click("Enable login using Windows Hello");
        // Enabling from the menu goes through the login again; answering "Not now" to the offer
        // leaves the mode Disabled.
        host.Messages.Answers.Enqueue("Not now");
        host.Login("secret");
        Assert.Equal(Configuration.BiometricAuthorizationMode.Disabled, App.Instance.Configuration.AuthorizationMode);
    }

    [Fact]
    public void AWindowsHelloErrorFallsBackToAsk()
    {
        using var host = WindowsHelloEnabledAtLogin();
        // The failure is set after enabling, so only the unlock at restart fails.
        host.Biometric.Failure = new Exception("No finger");

        host.Restart();

        Assert.Equal("An error occured using Windows Hello: No finger. Please enter it again.", host.Messages.Texts.Last());
        // After the error the mode falls back to Ask and the login page is shown.
        Assert.Equal(Configuration.BiometricAuthorizationMode.Ask, App.Instance.Configuration.AuthorizationMode);
        host.View<LoginView>();
    }

    [Fact]
    public void InfoShowsTheVersionAndOpensTheLinks()
    {
        using var host = Host.LoggedIn(Vault);
        host.Click("Menu");
        host.Click("Info");
        // Control finds a control by its text, so finding it is the assertion.
        host.Control("Version 2.3.1 of 28 May 2025");
        host.Control("Copyright © 2017-2025 Landevik Srl");

        host.Click("www.landevik.example");
        host.Click("support@landevik.example");
        host.Click("Privacy policy");

        // Each link opens through Desktop.Urls in click order; the email link opens as a mailto
        // address.
        Assert.Equal(new[] { "https://www.landevik.example/", "mailto:support@landevik.example", "https://www.landevik.example/crypta/contract-en.html" }, host.Desktop.Urls);
    }

    [Fact]
    public void AFailureAtStartShowsTheErrorPageAndRetryStartsAgain()
    {
        using var host = new Host();
        var configuration = Path.Combine(host.Folder, "Configuration.json");
        // A lone "{" is not valid JSON, so reading the configuration fails at start.
        File.WriteAllText(configuration, "{");
        host.Start();
        host.View<ErrorView>();
        Assert.True(host.Control("Retry").IsVisible);

        // With the bad configuration gone, Retry runs the start again as a first start.
        File.Delete(configuration);
        host.Click("Retry");

        Assert.Equal("Welcome to Crypta", host.View<GSimpleView>().Title);
    }

    /// <summary>
    /// A resume five minutes after the suspend shows the login page; four minutes keeps the
    /// passwords list.
    /// </summary>
    [Theory]
    [InlineData(5, typeof(LoginView))]
    [InlineData(4, typeof(ItemsView))]
    public void AResumeFiveMinutesAfterASuspendLocks(int minutes, Type view)
    {
        using var host = Host.LoggedIn(Vault);
        // The events are raised inside Ui.Run so the handlers' async work ends before the next
        // step.
        Ui.Run(() => host.Desktop.Suspended.Invoke(null));
        // The private field is backdated so the resume sees that many minutes as passed: 5 gives
        // LoginView, 4 gives ItemsView.
        typeof(App).GetField("suspendedTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(App.Instance, DateTime.Now.AddMinutes(-minutes));

        Ui.Run(() => host.Desktop.Resumed.Invoke(null));

        Assert.IsType(view, host.Navigation.View);
    }
}
