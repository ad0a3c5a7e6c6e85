/*
 * Checks what the WPF screens rest on: where the tabs and the list sit on the passwords page, and
 * that the generator page makes a new password whenever a check box or the size changes. Positions
 * come from the host's Layout, keyed by control.
 */
using Crypta.Cross;
using Pelnevik.Cross.UI;

namespace Crypta.Tests;

/// <summary>
/// What the WPF screens rest on: the layout of the passwords list and the generator's bindings.
/// </summary>
public class ScreenTests
{
    /// <summary>
    /// One password, so the list has a row to show.
    /// </summary>
    const string Vault = """{"Passwords":[{"t":"Bank","p":"1234"}],"MoneyAccounts":[]}""";

    /// <summary>
    /// With 2 pending changes the banner is shown and both the tabs and the list's bottom move up
    /// by 44 pixels.
    /// </summary>
    [Theory]
    [InlineData(0, 556, 548)]
    [InlineData(2, 512, 504)]
    public void TheTabsSplitTheWidthAndTheListFillsTheSpaceAboveThemAndTheBanner(int pending, int tabsTop, int listBottom)
    {
        using var host = Host.LoggedIn(Vault);
        App.Instance.Configuration.CloudUsername = "me@example.com";
        App.Instance.Configuration.CloudSync = true;
        App.Instance.Configuration.CloudPendingChangeCount = pending;
        host.Click("Money");
        host.Click("Passwords");

        var layout = host.Navigation.Layout;
        // The tabs split 8–392 into two 188-pixel halves with an 8-pixel gap; each is 36 pixels
        // tall.
        Assert.Equal(new GRect(8, tabsTop, 196, tabsTop + 36), layout[host.Control("Passwords")]);
        Assert.Equal(new GRect(204, tabsTop, 392, tabsTop + 36), layout[host.Control("Money")]);
        var list = host.Navigation.Page.Controls.Cast<TestControl>().Single(x => x.ItemView != null);
        // The list is the only control built with a row view; it ends 8 pixels above the tabs.
        Assert.Equal(new GRect(8, 104, 392, listBottom), layout[list]);
    }

    [Fact]
    public void ChangingACheckBoxOrTheSizeRegeneratesThePassword()
    {
        using var host = Host.LoggedIn(Vault);
        host.Click("Add password");
        var item = host.View<ItemView>().ViewModel;

        Ui.Run(() =>
        {
            item.GeneratePasswordCommand.Execute(null);
            var controls = host.Navigation.Page.Controls.Cast<TestControl>().ToList();
            var generator = host.View<GeneratePasswordView>().ViewModel;
            // The control showing the password is found by its text, then watched as the options
            // change.
            var shown = controls.Single(x => x.Text == generator.Password);
            host.Control("Uppercase").IsChecked = false;
            host.Control("Symbols").IsChecked = false;
            Assert.Matches("^[a-z0-9]{16}$", shown.Text);
            // The second control is the size box; setting its Number raises Changed as a user's
            // edit would.
            controls[1].Number = 6;
            Assert.Matches("^[a-z0-9]{6}$", shown.Text);
            host.Control("Numbers").IsChecked = false;
            Assert.Matches("^[a-z]{6}$", shown.Text);
            host.Click("OK");
        });

        Assert.Matches("^[a-z]{6}$", item.Item.Password);
    }
}
