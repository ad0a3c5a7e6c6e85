/*
 * Drives the program end to end against a local cloud server, as a user would. Each test makes a
 * fresh Cloud, whose outbox supplies the mailed codes, and a Host. It then clicks through the
 * cloud menu and forms, and checks the saved cloud settings, the messages shown and the bytes the
 * server holds. Helpers fill the cloud form, walk the navigation history back to an earlier form,
 * and set up a logged-in host with sync on for a confirmed account. Settings reads App.Instance,
 * so it belongs to whichever Host was made last.
 */
using Crypta.Cross;

namespace Crypta.Tests;

/// <summary>
/// Landevik Cloud, against its stand-in on 127.0.0.1.
/// </summary>
public class CloudTests
{
    /// <summary>
    /// The vault the tests start from, with one password item titled Bank; Host.LoggedIn saves it
    /// under the password "secret".
    /// </summary>
    const string Vault = """{"Passwords":[{"t":"Bank","p":"1234"}],"MoneyAccounts":[]}""";
    const string Me = "me@example.com";
    const string You = "you@example.com";

    static Configuration Settings => App.Instance.Configuration;

    /// <summary>
    /// Sets every field of the shown cloud form, so a field that is not given is reset rather than
    /// kept. The confirmation repeats the password, and the code and the old password become empty.
    /// It fails unless a CloudView is shown.
    /// </summary>
    static void Fill(Host host, string me = Me, string password = "cloud", string confirmation = null, string code = null, string old = null)
    {
        var form = host.View<CloudView>().ViewModel;
        form.Username = me;
        form.Password = password;
        form.ConfirmPassword = confirmation ?? password;
        form.Token = code ?? "";
        form.OldPassword = old ?? "";
    }

    static void OpenCloudMenu(Host host)
    {
        host.Click("Menu");
        host.Click("Cloud");
    }

    /// <summary>
    /// Back through the history to the form of this status, as the user can.
    /// </summary>
    static void BackTo(Host host, CloudViewModel.StatusEnum status)
    {
        // Stops at the first CloudView with that status, or when the history runs out, whatever
        // view is shown then; views of other types never match.
        while (host.Navigation.CanGoBack() && (host.Navigation.View as CloudView)?.ViewModel.Status != status)
            host.Navigation.Back();
    }

    static void CreateAccount(Host host, string me = Me)
    {
        Fill(host, me);
        host.Click("Create account");
    }

    static void ConfirmWithTheMailedCode(Host host, Cloud cloud)
    {
        Fill(host, code: cloud.Code(Me));
        host.Click("Confirm account");
    }

    /// <summary>
    /// Logged in with sync on for an account that holds this database.
    /// </summary>
    static Host Synced(Cloud cloud)
    {
        // The local database is under "secret" and the cloud account starts with no file, so this
        // cloud login ends with the local copy uploaded.
        var host = Host.LoggedIn(Vault);
        cloud.Account(Me, "cloud");
        OpenCloudMenu(host);
        host.Click("Login");
        Fill(host);
        host.Click("Login");
        return host;
    }

    static void Confirmed(Host host, Cloud cloud)
    {
        Assert.Empty(host.Messages.Texts);
        // Sync must be on with no pending changes, and the cloud copy must equal the local file
        // byte for byte, so no local save came after the last upload.
        Assert.Equal((Me, "cloud", true, 0), (Settings.CloudUsername, Settings.CloudPassword, Settings.CloudSync, Settings.CloudPendingChangeCount));
        Assert.Equal(File.ReadAllBytes(host.DatabasePath), cloud.Download(Me, "cloud"));
        host.View<ItemsView>();
    }

    [Fact]
    public void SetupCreatesTheAccountAndTheOutboxCodeConfirmsIt()
    {
        using var cloud = new Cloud();
        using var host = new Host();
        // With no database written, the start shows the first-run pages, and three Forward steps
        // reach the registration form.
        host.Start();
        host.Navigation.Forward();
        host.Navigation.Forward();
        host.Navigation.Forward();
        var setup = host.View<RegisterView>().ViewModel;
        setup.Password = setup.ConfirmPassword = "secret";
        setup.RegisterCloud = true;
        host.Execute(setup.RegisterCommand);

        CreateAccount(host);
        ConfirmWithTheMailedCode(host, cloud);

        Confirmed(host, cloud);
    }

    [Fact]
    public void TheMenuCreatesTheAccountAndTheOutboxCodeConfirmsIt()
    {
        using var cloud = new Cloud();
        using var host = Host.LoggedIn(Vault);
        OpenCloudMenu(host);
        host.Click("Create account");
        CreateAccount(host);
        ConfirmWithTheMailedCode(host, cloud);

        Confirmed(host, cloud);
    }

    [Fact]
    public void AnAccountConfirmedLaterAsksForItsPasswordAndLogsIn()
    {
        using var cloud = new Cloud();
        using var host = Host.LoggedIn(Vault);
        OpenCloudMenu(host);
        host.Click("Create account");
        CreateAccount(host);
        // The account is created but not yet confirmed; after a new start the cloud menu must
        // still offer Confirm account.
        host.Restart();
        host.Login("secret");

        OpenCloudMenu(host);
        host.Click("Confirm account");
        // The password is left empty, so confirming moves the form to Login instead of finishing,
        // and the password is asked for next.
        Fill(host, password: "", code: cloud.Code(Me));
        host.Click("Confirm account");
        Assert.Equal(CloudViewModel.StatusEnum.Login, host.View<CloudView>().ViewModel.Status);
        Fill(host);
        host.Click("Login");

        Confirmed(host, cloud);
    }

    [Fact]
    public void CloudLoginBacksUpWhenTheCloudHoldsNoNewerCopy()
    {
        using var cloud = new Cloud();
        using var host = Synced(cloud);
        Confirmed(host, cloud);
    }

    [Fact]
    public void CloudLoginRestoresANewerCloudCopyWhenNothingChangedHere()
    {
        using var cloud = new Cloud();
        using var host = Host.LoggedIn(Vault);
        // The cloud copy is encrypted under "other" and the local file under "secret". The login
        // after the restore asks for "other", which shows the file was replaced.
        host.WriteDatabase("""{"Passwords":[{"t":"Other"}],"MoneyAccounts":[]}""", "other");
        cloud.Account(Me, "cloud", File.ReadAllBytes(host.DatabasePath));
        host.WriteDatabase(Vault, "secret");

        OpenCloudMenu(host);
        host.Click("Login");
        Fill(host);
        host.Click("Login");
        host.Login("other");

        Assert.Equal("Other", Assert.Single(host.View<ItemsView>().ViewModel.Items).Title);
        Assert.True(Settings.CloudSync);
    }

    [Fact]
    public void SyncIsTurnedOffAndOnFromTheMenu()
    {
        using var cloud = new Cloud();
        using var host = Synced(cloud);
        OpenCloudMenu(host);
        host.Click("Turn off sync");
        Assert.False(Settings.CloudSync);
        // With sync off, a banner with this text must be shown; Control throws unless exactly one
        // visible control carries it.
        host.Control("SYNC DISABLED");

        OpenCloudMenu(host);
        host.Click("Turn on sync");
        Assert.True(Settings.CloudSync);
        Assert.Equal("", ((TestControl)host.Navigation.Page.Controls[0]).Text);
    }

    [Fact]
    public void BackupToTheCloudThenRestoreFromIt()
    {
        using var cloud = new Cloud();
        using var host = Synced(cloud);
        App.Instance.Database.Passwords.Add(new Item { Title = "Unsynced" });
        Ui.Run(async () => await App.Instance.SaveDatabase("secret"));
        host.Click("Menu");
        host.Click("Backup");
        // Queued before the click because TestMessages answers each message at once, in order. The
        // text must match a button, else IndexOf gives -1.
        host.Messages.Answers.Enqueue("Backup");
        host.Click("Backup to cloud");
        // SaveDatabase changed the file above, so this equality shows that the backup uploaded
        // that latest save.
        Assert.Equal(File.ReadAllBytes(host.DatabasePath), cloud.Download(Me, "cloud"));

        // Overwriting the local file drops Unsynced locally, so finding it after the restore
        // proves it came from the cloud.
        host.WriteDatabase(Vault, "secret");
        host.Click("Menu");
        host.Click("Restore");
        host.Click("Restore from cloud");
        host.Login("secret");

        Assert.Contains("Unsynced", host.View<ItemsView>().ViewModel.Items.Select(x => x.Title));
    }

    [Fact]
    public void TheCloudPasswordIsChanged()
    {
        using var cloud = new Cloud();
        using var host = Synced(cloud);
        OpenCloudMenu(host);
        host.Click("Change password");
        // The username stays Me, and the old password is the one Synced set.
        Fill(host, password: "new", old: "cloud");
        host.Click("Change password");

        Assert.Equal("new", Settings.CloudPassword);
        Assert.NotNull(cloud.Download(Me, "new"));

        cloud.Account(You, "yours");
        OpenCloudMenu(host);
        host.Click("Logout (me@example.com)");
        OpenCloudMenu(host);
        host.Click("Login");
        Fill(host, You, "yours");
        host.Click("Login");
        // The change-password form from before the logout is still in the history. Submitting
        // there with Me's details must leave the settings holding You's credentials.
        BackTo(host, CloudViewModel.StatusEnum.ChangePassword);
        Fill(host, password: "newer", old: "new");
        host.Click("Change password");
        Assert.Equal((You, "yours"), (Settings.CloudUsername, Settings.CloudPassword));
    }

    [Fact]
    public void AForgottenPasswordIsResetWithTheOutboxCode()
    {
        using var cloud = new Cloud();
        cloud.Account(Me, "lost");
        using var host = Host.LoggedIn(Vault);
        OpenCloudMenu(host);
        host.Click("Login");
        host.Click("Forgot password?");
        Fill(host);
        host.Click("Reset password");
        // The second fill keeps the password "cloud" and adds the code of the reset mail, the last
        // one sent to Me. Confirmed then checks Me with that password.
        Fill(host, code: cloud.Code(Me));
        host.Click("Change password");

        Confirmed(host, cloud);

        cloud.Account(You, "lost");
        // A reset for another account from an earlier form must leave the stored settings naming
        // Me with "cloud".
        BackTo(host, CloudViewModel.StatusEnum.PreResetPassword);
        Fill(host, You);
        host.Click("Reset password");
        Fill(host, You, "yours", code: cloud.Code(You));
        host.Click("Change password");
        Assert.Equal((Me, "cloud"), (Settings.CloudUsername, Settings.CloudPassword));
    }

    [Fact]
    public void DeletingTheAccountAsksThenRemovesItAndItsFiles()
    {
        using var cloud = new Cloud();
        using var host = Synced(cloud);
        OpenCloudMenu(host);
        host.Click("Delete account");
        Fill(host);
        // The deletion asks first; the queued Delete answers it.
        host.Messages.Answers.Enqueue("Delete");
        host.Click("Delete account");

        Assert.Equal(("", false), (Settings.CloudUsername, Settings.CloudSync));
        // Once the account is gone the server refuses its credentials, which surfaces here as a
        // WebException, and its files are gone from the data folder.
        Assert.Throws<System.Net.WebException>(() => cloud.Download(Me, "cloud"));
        Assert.Empty(Directory.GetFiles(Path.Combine(cloud.Folder, "files")));
    }

    [Fact]
    public void CloudLogoutForgetsTheAccount()
    {
        using var cloud = new Cloud();
        using var host = Synced(cloud);
        OpenCloudMenu(host);
        host.Click("Logout (me@example.com)");

        Assert.Equal(("", "", false), (Settings.CloudUsername, Settings.CloudPassword, Settings.CloudSync));
        host.View<ItemsView>();
    }

    [Fact]
    public void AChangeWhileSyncIsOnIsUploaded()
    {
        using var cloud = new Cloud();
        using var host = Synced(cloud);
        host.Click("Add password");
        var item = host.View<ItemView>().ViewModel;
        item.Item.Title = "New";
        host.Execute(item.SaveCommand);

        Confirmed(host, cloud);
        Assert.Contains("New", host.ReadDatabase("secret"));
    }

    [Theory]
    [InlineData("Yes, using read-only mode", "READ-ONLY MODE")]
    [InlineData("Yes, disabling sync (temporary)", "CLOUD SYNC DISABLED (TEMPORARY)")]
    [InlineData("No", null)]
    public void ALoginWithTheCloudOutOfReachAsksHowToGoOn(string answer, string? banner)
    {
        // Not in a using, because the server is stopped midway. Disposing it clears
        // LANDEVIK_CLOUD_URL, so the next line points the client at an address where this test
        // starts no server.
        var cloud = new Cloud();
        using var host = Synced(cloud);
        host.Click("Logout");
        cloud.Dispose();
        Environment.SetEnvironmentVariable("LANDEVIK_CLOUD_URL", "http://127.0.0.1:9/");

        host.Messages.Answers.Enqueue(answer);
        // After the logout, this login contacts the cloud; the queued answer picks how to go on,
        // and No leaves the login form shown.
        host.Login("secret");

        Assert.Equal("Cannot contact cloud. Do you want to continue?", host.Messages.Texts.Last());
        if (banner == null)
            host.View<LoginView>();
        else
            host.Control(banner);
        Environment.SetEnvironmentVariable("LANDEVIK_CLOUD_URL", null);
    }

    [Theory]
    [InlineData("Local", "Here")]
    [InlineData("Cloud", "There")]
    [InlineData("Cancel", null)]
    public void WhenBothSidesChangedTheUserChooses(string answer, string? kept)
    {
        using var cloud = new Cloud();
        using var host = Synced(cloud);
        host.Click("Logout");
        host.WriteDatabase("""{"Passwords":[{"t":"There"}],"MoneyAccounts":[]}""", "secret");
        var there = File.ReadAllBytes(host.DatabasePath);
        Ui.Run(async () => await Cloud.Client(Me, "cloud").Upload("Crypta/Database.Crypta", there));
        host.WriteDatabase("""{"Passwords":[{"t":"Here"}],"MoneyAccounts":[]}""", "secret");
        // A pending change count of one marks the local file as changed since the last sync. The
        // cloud copy is newer too, so the login must ask which one to keep.
        Settings.CloudPendingChangeCount = 1;

        host.Messages.Answers.Enqueue(answer);
        // Answers any message that follows the choice; if none comes, it stays queued.
        host.Messages.Answers.Enqueue("Backup");
        host.Login("secret");

        Assert.Equal("Which is the most up-to-date database?", host.Messages.Texts[0]);
        if (kept == null)
        {
            host.View<LoginView>();
            // Cancel leaves the login form shown and the cloud copy as uploaded above.
            Assert.Equal(there, cloud.Download(Me, "cloud"));
        }
        else
        {
            Assert.Equal(kept, Assert.Single(host.View<ItemsView>().ViewModel.Items).Title);
            Assert.Equal(File.ReadAllBytes(host.DatabasePath), cloud.Download(Me, "cloud"));
        }
    }

    [Fact]
    public void AWrongCodeAWrongPasswordAndATakenAddressEachFail()
    {
        using var cloud = new Cloud();
        cloud.Account(Me, "cloud");
        using var host = Host.LoggedIn(Vault);
        OpenCloudMenu(host);
        host.Click("Create account");
        // Me already exists and is confirmed, so this attempt gets 409; the next address is new
        // and gets a code mailed.
        CreateAccount(host);
        CreateAccount(host, "new@example.com");
        // Seven characters including a letter can never equal a six-digit code, so the
        // confirmation gets 400.
        Fill(host, me: "new@example.com", code: "000000x");
        host.Click("Confirm account");
        // Two steps back reach the form with the Login button, where a wrong password for Me gets
        // 401.
        host.Navigation.Back();
        host.Navigation.Back();
        host.Click("Login");
        Fill(host, password: "wrong");
        host.Click("Login");

        // Five characters from the first '(' take the status, e.g. "(409)", and the three must
        // come in the order of the attempts.
        Assert.Equal(new[] { "(409)", "(400)", "(401)" }, host.Messages.Texts.Select(x => x.Substring(x.IndexOf('('), 5)));
        // None of the failed steps may have stored an account name.
        Assert.Equal("", Settings.CloudUsername);
    }
}
