/*
 * Checks the passwords list and a single password: the title order, search, tabs, the sync banner,
 * add, rename, delete, cancel, masking, copy and open, and the generators. Tests act through a
 * Host and assert on the rows the list shows, the texts the host recorded, the file read back with
 * "secret", and the clipboard and URLs kept by Desktop. One test also checks the saved file's
 * 16-byte blocks. The generator tests open the generator page and answer it inside a single
 * Ui.Run.
 */
using Crypta.Cross;
using Pelnevik.Cross.UI;

namespace Crypta.Tests;

/// <summary>
/// The passwords list, a password, and the generator.
/// </summary>
public class PasswordTests
{
    /// <summary>
    /// Three passwords: Mail has every field, bank and Car only a password.
    /// </summary>
    const string Vault = """{"Passwords":[{"t":"Mail","u":"me","p":"blue","i":"11111","r":"https://mail.example","n":"note"},{"t":"bank","p":"red"},{"t":"Car","p":"green"}],"MoneyAccounts":[]}""";

    /// <summary>
    /// Password titles in the order the list shows them.
    /// </summary>
    static string[] Titles(Host host) => host.View<ItemsView>().ViewModel.Items.Select(x => x.Title).ToArray();

    /// <summary>
    /// For each control on the page whose text equals the value, in page order, whether it is
    /// visible.
    /// </summary>
    static bool[] Shown(Host host, string text) => host.Navigation.Page.Controls.Cast<TestControl>().Where(x => x.Text == text).Select(x => x.IsVisible).ToArray();

    [Fact]
    public void TheListKeepsTitleOrderSearchesTitleAndPasswordAndSwitchesTabs()
    {
        using var host = Host.LoggedIn(Vault);
        // The order ignores case: "bank", "Car", "Mail".
        Assert.Equal(new[] { "bank", "Car", "Mail" }, Titles(host));

        var list = host.View<ItemsView>().ViewModel;
        // "GREEN" matches only Car's password, so the search covers passwords and ignores case.
        list.Search = "GREEN";
        host.Execute(list.SearchChangedCommand);
        Assert.Equal(new[] { "Car" }, Titles(host));
        // "ma" matches Mail only.
        list.Search = "ma";
        host.Execute(list.SearchChangedCommand);
        Assert.Equal(new[] { "Mail" }, Titles(host));

        // After switching to Money and back, the list shows all three passwords again.
        host.Click("Money");
        host.View<MoneyAccountsView>();
        host.Click("Passwords");
        Assert.Equal(new[] { "bank", "Car", "Mail" }, Titles(host));
    }

    [Fact]
    public void AddingAndRenamingKeepTheTitleOrder()
    {
        using var host = Host.LoggedIn(Vault);
        host.Click("Add password");
        var item = host.View<ItemView>().ViewModel;
        // "Alarm" sorts before every other title.
        item.Item.Title = "Alarm";
        host.Execute(item.SaveCommand);
        Assert.Equal(new[] { "Alarm", "bank", "Car", "Mail" }, Titles(host));

        // Index 0 is the new Alarm.
        host.Execute(host.View<ItemsView>().ViewModel.EditCommand, 0);
        item = host.View<ItemView>().ViewModel;
        // The edit command makes the fields editable before the title is changed.
        host.Execute(item.EditCommand);
        item.Item.Title = "Zoo";
        host.Execute(item.SaveCommand);

        // The renamed entry moves from first to last place.
        Assert.Equal(new[] { "bank", "Car", "Mail", "Zoo" }, Titles(host));
        Assert.Contains("\"t\":\"Zoo\"", host.ReadDatabase("secret"));
    }

    /// <summary>
    /// Each case is pending changes, sync, read-only and session sync, followed by the expected
    /// text; an empty text means the banner is hidden.
    /// </summary>
    [Theory]
    [InlineData(2, true, false, true, "2 CHANGE(S) NOT SYNCED")]
    [InlineData(0, true, true, true, "READ-ONLY MODE")]
    [InlineData(0, true, false, false, "CLOUD SYNC DISABLED (TEMPORARY)")]
    [InlineData(0, false, false, true, "SYNC DISABLED")]
    [InlineData(0, true, false, true, "")]
    public void TheBannerTellsTheSyncState(int pending, bool sync, bool readOnly, bool sessionSync, string text)
    {
        using var host = Host.LoggedIn(Vault);
        // The test sets the configuration and flags directly; going to Money and back rebuilds the
        // page so the banner reads them.
        App.Instance.Configuration = new Configuration { CloudUsername = "me@example.com", CloudSync = sync, CloudPendingChangeCount = pending };
        App.Instance.IsReadOnly = readOnly;
        App.Instance.IsCloudSync = sessionSync;

        host.Click("Money");
        host.Click("Passwords");

        // The banner is the page's first control.
        var banner = (TestControl)host.Navigation.Page.Controls[0];
        Assert.Equal((text, text != ""), (banner.Text, banner.IsVisible));
    }

    [Fact]
    public void APasswordIsAddedOnlyWithAUniqueTitle()
    {
        using var host = Host.LoggedIn(Vault);
        host.Click("Add password");
        var item = host.View<ItemView>().ViewModel;

        // The first save has an empty title; "BANK" then matches "bank" ignoring case.
        host.Execute(item.SaveCommand);
        item.Item.Title = "BANK";
        host.Execute(item.SaveCommand);
        item.Item.Title = "Phone";
        item.Item.Password = "pw";
        // The 48 identical characters give the 16-byte block check below repeated plain text to
        // work on.
        item.Item.Notes = new string('n', 48);
        // The locked save adds a third message whose text is not checked; the save after it
        // succeeds.
        using (host.LockDatabase())
            host.Execute(item.SaveCommand);
        host.Execute(item.SaveCommand);

        Assert.Equal(new[] { "The title cannot be empty.", "The title 'BANK' is already present." }, host.Messages.Texts.Take(2));
        Assert.Equal(3, host.Messages.Texts.Count);
        Assert.Equal(new[] { "bank", "Car", "Mail", "Phone" }, Titles(host));
        // The new entry is written with an empty username next to its password.
        Assert.Contains("{\"t\":\"Phone\",\"u\":\"\",\"p\":\"pw\"", host.ReadDatabase("secret"));

        // Repeated text leaves no repeated block in the file, and the same vault saved again differs.
        var saved = File.ReadAllBytes(host.DatabasePath);
        // The file is cut into 16-byte blocks, each turned into hex so blocks compare as strings.
        var blocks = saved.Chunk(16).Select(Convert.ToHexString).ToArray();
        // Distinct equal to the whole list means no two blocks are alike.
        Assert.Equal(blocks.Distinct(), blocks);
        // The save runs inside Ui.Run so the file is written before it is read again.
        Ui.Run(async () => await App.Instance.SaveDatabase("secret"));
        Assert.NotEqual(saved, File.ReadAllBytes(host.DatabasePath));
    }

    [Fact]
    public void APasswordIsMaskedUntilShownAndItsFieldsAreCopiedAndOpened()
    {
        using var host = Host.LoggedIn(Vault);
        // Index 2 is Mail, the entry that has every field.
        host.Execute(host.View<ItemsView>().ViewModel.EditCommand, 2);
        var item = host.View<ItemView>().ViewModel;
        // Two controls carry each value: the first is hidden and the second shown until the show
        // command swaps them.
        Assert.Equal(new[] { false, true }, Shown(host, "blue"));
        Assert.Equal(new[] { false, true }, Shown(host, "11111"));

        host.Execute(item.ShowPasswordCommand);
        host.Execute(item.ShowPinCommand);
        Assert.Equal(new[] { true, false }, Shown(host, "blue"));
        Assert.Equal(new[] { true, false }, Shown(host, "11111"));
        // Hiding the password leaves the PIN shown.
        host.Execute(item.HidePasswordCommand);
        Assert.Equal(new[] { false, true }, Shown(host, "blue"));

        var copies = new List<string>();
        // Each copy overwrites the clipboard, so it is read right after each command.
        foreach (var copy in new[] { item.CopyUsernameCommand, item.CopyPasswordCommand, item.CopyPinCommand, item.CopyUrlCommand, item.CopyNotesCommand })
        {
            host.Execute(copy);
            copies.Add(host.Desktop.Clipboard);
        }
        host.Execute(item.OpenUrlCommand);

        Assert.Equal(new[] { "me", "blue", "11111", "https://mail.example", "note" }, copies);
        Assert.Equal(new[] { "https://mail.example" }, host.Desktop.Urls);
    }

    [Fact]
    public void CancelUndoesAnEditAndDeleteAsksFirst()
    {
        using var host = Host.LoggedIn(Vault);
        // Index 0 is bank.
        host.Execute(host.View<ItemsView>().ViewModel.EditCommand, 0);
        var item = host.View<ItemView>().ViewModel;
        host.Click("Edit");
        item.Item.Title = "Changed";
        // Cancel puts back the saved title and leaves edit mode.
        host.Click("Cancel");
        Assert.Equal("bank", item.Item.Title);
        Assert.Equal(ItemViewModel.StatusEnum.ReadOnly, item.Status);

        // Answering "No" to the question keeps the entry in the file.
        host.Messages.Answers.Enqueue("No");
        host.Click("Delete");
        Assert.Contains("\"bank\"", host.ReadDatabase("secret"));
        host.Messages.Answers.Enqueue("Yes");
        host.Click("Delete");

        Assert.Equal(new[] { "Car", "Mail" }, Titles(host));
        Assert.DoesNotContain("\"bank\"", host.ReadDatabase("secret"));
    }

    [Fact]
    public void GeneratePasswordAndPinHandTheirValueBackAndCancelKeepsTheOldOne()
    {
        using var host = Host.LoggedIn(Vault);
        host.Click("Add password");
        var item = host.View<ItemView>().ViewModel;
        // A known value shows whether Cancel in the generator leaves the field alone.
        item.Item.Password = "old";

        // The command waits for the generator page, so the page is answered within the same Ui.Run
        // that started the command.
        Ui.Run(() =>
        {
            item.GeneratePasswordCommand.Execute(null);
            host.Click("Cancel");
        });
        Assert.Equal("old", item.Item.Password);
        Ui.Run(() =>
        {
            item.GeneratePasswordCommand.Execute(null);
            host.Click("OK");
        });
        Ui.Run(() =>
        {
            item.GeneratePinCommand.Execute(null);
            host.Click("OK");
        });

        // The generated password has the default length of 16; the PIN is five digits.
        Assert.Equal(16, item.Item.Password.Length);
        Assert.Matches("^[0-9]{5}$", item.Item.Pin);
        host.View<ItemView>();
    }

    [Fact]
    public void TheGeneratorPutsEachEnabledKindAndNoneGivesAnEmptyPassword()
    {
        using var host = Host.LoggedIn(Vault);
        // With size 4 and all four kinds enabled, each lookahead in the pattern needs one
        // character of its kind.
        var generator = new GeneratePasswordViewModel { Size = 4 };
        host.Execute(generator.GenerateCommand);
        Assert.Matches("^(?=.*[a-z])(?=.*[A-Z])(?=.*[0-9])(?=.*[!$%&£?]).{4}$", generator.Password);

        // With no kind enabled the result is empty.
        generator.Lowercase = generator.Uppercase = generator.Numbers = generator.Symbols = false;
        host.Execute(generator.GenerateCommand);
        Assert.Equal("", generator.Password);
    }
}
