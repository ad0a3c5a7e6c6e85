/*
 * Checks the first start and the login. A first start leads through three welcome pages to the
 * setup, which refuses a missing or mismatched password and otherwise creates an empty vault. A
 * login opens the vault in the current or the older file format, refuses an empty or wrong
 * password, and converts a vault in the older JSON shape only if the user agrees.
 */
using Crypta.Cross;
using Pelnevik.Cross.UI;

namespace Crypta.Tests;

/// <summary>
/// The first start, and the login.
/// </summary>
public class StartTests
{
    /// <summary>
    /// One password titled Bank, written with "secret" where a test needs an existing vault.
    /// </summary>
    const string Vault = """{"Passwords":[{"t":"Bank","p":"1234"}],"MoneyAccounts":[]}""";

    [Fact]
    public void FirstStartLeadsThroughTheWelcomePagesToSetupAndCreatesTheDatabase()
    {
        // With no vault on disk, start shows the welcome pages, whose first page has nothing to go
        // back to.
        using var host = new Host();
        host.Start();
        Assert.Equal("Welcome to Crypta", host.View<GSimpleView>().Title);
        Assert.False(host.Navigation.CanGoBack());
        // Three Forward steps pass the welcome pages and open the setup.
        host.Navigation.Forward();
        Assert.Equal("How to begin", host.View<GSimpleView>().Title);
        host.Navigation.Forward();
        Assert.Equal("Landevik Cloud", host.View<GSimpleView>().Title);
        host.Navigation.Forward();
        var setup = host.View<RegisterView>().ViewModel;

        setup.Password = "secret";
        setup.ConfirmPassword = "secret";
        host.Execute(setup.RegisterCommand);

        Assert.Empty(host.Messages.Texts);
        // The new vault has an empty password list and reads with the chosen password.
        Assert.Contains("\"Passwords\":[]", host.ReadDatabase("secret"));
        Assert.Equal("secret", App.Instance.Password);
        host.View<ItemsView>();
    }

    [Theory]
    [InlineData("", "", "Enter the password.")]
    [InlineData("secret", "", "Confirm the password.")]
    [InlineData("secret", "other", "The passwords did not match.")]
    public void SetupRefusesAMissingOrMismatchedPassword(string password, string confirmation, string message)
    {
        using var host = new Host();
        host.Start();
        // The view model is built directly, not from a page, and its command still refuses.
        var setup = new RegisterViewModel { Password = password, ConfirmPassword = confirmation };

        host.Execute(setup.RegisterCommand);

        Assert.Equal(new[] { message }, host.Messages.Texts);
        // A refused setup writes no file.
        Assert.False(File.Exists(host.DatabasePath));
    }

    [Fact]
    public void SetupWithCloudSyncLeadsOnToCreateAccount()
    {
        using var host = new Host();
        host.Start();
        // Choosing cloud sync leads to the cloud page in its pre-register state.
        var setup = new RegisterViewModel { Password = "secret", ConfirmPassword = "secret", RegisterCloud = true };

        host.Execute(setup.RegisterCommand);

        Assert.Equal(CloudViewModel.StatusEnum.PreRegister, host.View<CloudView>().ViewModel.Status);
    }

    // Vault as the encryption wrote it before it took a salt, an IV and a MAC.
    const string OldFile = "d47d30e+f7XA4WBrKaHjaRpm3E6qcgW3frcm/lP11SGPQ2KimhMt0s6M1EWYvMO/H8Ym4owH2Gf4WgTTwERg6w==";

    /// <summary>
    /// Opening the vault works both in the current file format and in the older one.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LoginWithTheMasterPasswordOpensThePasswordsList(bool oldFile)
    {
        using var host = new Host();
        host.WriteDatabase(Vault, "secret");
        if (oldFile)
            File.WriteAllBytes(host.DatabasePath, Convert.FromBase64String(OldFile));
        host.Start();
        var login = host.View<LoginView>().ViewModel;

        login.Password = "secret";
        host.Execute(login.LoginCommand);

        Assert.Empty(host.Messages.Texts);
        Assert.Equal("Bank", Assert.Single(host.View<ItemsView>().ViewModel.Items).Title);
    }

    [Theory]
    [InlineData("", "Enter the password.")]
    [InlineData("wrong", "Access denied.")]
    public void LoginRefusesAnEmptyOrWrongPassword(string password, string message)
    {
        using var host = new Host();
        host.WriteDatabase(Vault, "secret");
        host.Start();
        var login = host.View<LoginView>().ViewModel;

        login.Password = password;
        host.Execute(login.LoginCommand);

        Assert.Equal(new[] { message }, host.Messages.Texts);
        // A refused login leaves the session password empty.
        Assert.Equal("", App.Instance.Password);
        host.View<LoginView>();
    }

    [Fact]
    public void AnOldDatabaseIsConvertedWhenTheUserAgrees()
    {
        using var host = new Host();
        // A bare array of passwords is the older JSON shape.
        host.WriteDatabase("""[{"t":"Bank","p":"1234"}]""", "secret");
        host.Start();
        var login = host.View<LoginView>().ViewModel;

        login.Password = "secret";
        // "Convert" rewrites the file as an object with a Passwords list.
        host.Messages.Answers.Enqueue("Convert");
        host.Execute(login.LoginCommand);

        Assert.StartsWith("{\"Passwords\":[{\"t\":\"Bank\"", host.ReadDatabase("secret"));
        Assert.Equal("Bank", Assert.Single(host.View<ItemsView>().ViewModel.Items).Title);
    }

    [Fact]
    public void AnOldDatabaseIsLeftAsItWasWhenTheUserRefuses()
    {
        using var host = new Host();
        host.WriteDatabase("""[{"t":"Bank","p":"1234"}]""", "secret");
        var before = File.ReadAllBytes(host.DatabasePath);
        host.Start();
        var login = host.View<LoginView>().ViewModel;

        login.Password = "secret";
        // Refusing leaves the file as it was and shows a message.
        host.Messages.Answers.Enqueue("No");
        host.Execute(login.LoginCommand);

        Assert.Equal("The database is too old and cannot be used by this app.", host.Messages.Texts.Last());
        Assert.Equal(before, File.ReadAllBytes(host.DatabasePath));
        host.View<LoginView>();
    }
}
