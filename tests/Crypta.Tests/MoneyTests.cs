/*
 * Checks the money accounts and their operations through the screens: listing, search, adding with
 * a unique title, rename and delete, the balance after each change, and the CSV export. The vault
 * holds Cash, whose stored balance is 0 but whose operations add up to 100 − 30 = 70, and an empty
 * account bank; the tests expect 70, so the shown balance comes from the operations. Each change
 * is also checked in the file or after a new login.
 */
using System.Text;
using Crypta.Cross;

namespace Crypta.Tests;

/// <summary>
/// The money accounts and their operations.
/// </summary>
public class MoneyTests
{
    const string Vault = """
        {"Passwords":[],"MoneyAccounts":[
        {"t":"Cash","b":0,"o":[{"d":"2024-01-01T00:00:00","t":"Salary","a":100.0},{"d":"2024-02-01T00:00:00","t":"Food, drinks","a":-30.0}]},
        {"t":"bank","b":0,"o":[]}]}
        """;

    /// <summary>
    /// Logs in and switches to the money tab.
    /// </summary>
    static Host OpenMoney()
    {
        var host = Host.LoggedIn(Vault);
        host.Click("Money");
        return host;
    }

    /// <summary>
    /// Index 1 is Cash, because the list sorts ignoring case: bank, Cash.
    /// </summary>
    static MoneyOperationsViewModel OpenCash(Host host)
    {
        host.Execute(host.View<MoneyAccountsView>().ViewModel.OperationsCommand, 1);
        return host.View<MoneyOperationsView>().ViewModel;
    }

    /// <summary>
    /// Account titles in the order the list shows them.
    /// </summary>
    static string[] Titles(Host host) => host.View<MoneyAccountsView>().ViewModel.Items.Select(x => x.Title).ToArray();

    [Fact]
    public void AccountsAreListedSearchedAddedWithAUniqueTitleRenamedAndDeleted()
    {
        using var host = OpenMoney();
        // The sort ignores case, so "bank" comes before "Cash".
        Assert.Equal(new[] { "bank", "Cash" }, Titles(host));
        var accounts = host.View<MoneyAccountsView>().ViewModel;
        // "CA" matches "Cash" only, so the search also ignores case.
        accounts.Search = "CA";
        host.Execute(accounts.SearchChangedCommand);
        Assert.Equal(new[] { "Cash" }, Titles(host));
        accounts.Search = "";
        host.Execute(accounts.SearchChangedCommand);

        host.Click("Add account");
        var account = host.View<MoneyAccountView>().ViewModel;
        // The first save has an empty title; the next one, "cash", matches "Cash" ignoring case.
        host.Execute(account.SaveCommand);
        account.Item.Title = "cash";
        host.Execute(account.SaveCommand);
        account.Item.Title = "Savings";
        // A locked database makes this save fail with a third message whose text is not checked;
        // the save that follows succeeds.
        using (host.LockDatabase())
            host.Execute(account.SaveCommand);
        host.Execute(account.SaveCommand);
        Assert.Equal(new[] { "The title cannot be empty.", "The title 'cash' is already present." }, host.Messages.Texts.Take(2));
        Assert.Equal(3, host.Messages.Texts.Count);
        Assert.Equal(new[] { "bank", "Cash", "Savings" }, Titles(host));

        var cash = OpenCash(host);
        // Edit on the operations page opens the account; Edit there makes its fields editable.
        host.Click("Edit");
        account = host.View<MoneyAccountView>().ViewModel;
        host.Click("Edit");
        account.Item.Title = "Wallet";
        host.Click("Save");
        // The operations page still open below takes the new title.
        Assert.Equal("Wallet", cash.Account.Title);
        host.Control("Wallet");

        host.Click("Edit");
        // Delete asks first; "Yes" removes the account from the list and from the file.
        host.Messages.Answers.Enqueue("Yes");
        host.Click("Delete");
        Assert.Equal(new[] { "bank", "Savings" }, Titles(host));
        Assert.DoesNotContain("Wallet", host.ReadDatabase("secret"));
        // The first list's screen is gone, so it no longer follows the accounts.
        Assert.Equal(3, accounts.Items.Count);
    }

    [Fact]
    public void OperationsAreNewestFirstAndTheBalanceFollowsEachChange()
    {
        using var host = OpenMoney();
        // The first operations page is left by going back, so later changes no longer reach its
        // list.
        var gone = OpenCash(host);
        host.Navigation.Back();
        var cash = OpenCash(host);
        // Newest first: February's Food, drinks before January's Salary.
        Assert.Equal(new[] { "Food, drinks", "Salary" }, cash.Items.Select(x => x.Title));
        Assert.Equal(70m, cash.Account.Balance);

        host.Click("Add");
        var operation = host.View<MoneyOperationView>().ViewModel;
        operation.Item.Title = "Gift";
        // Add records the amount as entered: 70 + 50 = 120.
        operation.Item.Amount = 50;
        host.Execute(operation.SaveCommand);
        Assert.Equal(120m, cash.Account.Balance);
        Assert.Equal(2, gone.Items.Count);

        host.Click("Subtract");
        operation = host.View<MoneyOperationView>().ViewModel;
        // DateTime.MinValue counts as an empty date.
        operation.Item.Date = DateTime.MinValue;
        host.Execute(operation.SaveCommand);
        operation.Item.Date = new DateTime(2024, 3, 1);
        // The date is now set but the title is still empty.
        host.Execute(operation.SaveCommand);
        operation.Item.Title = "Rent";
        // Subtract turns the 20 into −20, so the balance goes from 120 to 100.
        operation.Item.Amount = 20;
        using (host.LockDatabase())
            host.Execute(operation.SaveCommand);
        host.Execute(operation.SaveCommand);
        Assert.Equal(new[] { "The date cannot be empty.", "The title cannot be empty." }, host.Messages.Texts.Take(2));
        Assert.Equal(3, host.Messages.Texts.Count);
        Assert.Equal(new[] { "Gift", "Rent", "Food, drinks", "Salary" }, cash.Items.Select(x => x.Title));
        Assert.Equal(100m, cash.Account.Balance);

        // Index 2 is "Food, drinks" in the list Gift, Rent, Food, drinks, Salary; its −30 is shown
        // as 30.
        host.Execute(cash.EditCommand, 2);
        operation = host.View<MoneyOperationView>().ViewModel;
        Assert.Equal(30m, operation.Item.Amount);
        host.Click("Edit");
        // Changing −30 to −10 raises the balance by 20: 100 becomes 120.
        operation.Item.Amount = 10;
        host.Click("Save");
        Assert.Equal(120m, cash.Account.Balance);

        // Index 0 is Gift; deleting its 50 brings 120 down to 70.
        host.Execute(cash.EditCommand, 0);
        host.Messages.Answers.Enqueue("Yes");
        host.Click("Delete");
        Assert.Equal(70m, cash.Account.Balance);
        cash.Search = "sal";
        host.Execute(cash.SearchChangedCommand);
        Assert.Equal(new[] { "Salary" }, cash.Items.Select(x => x.Title));

        // A new login reads the file again, so the balance of 70 is the one that was saved.
        host.Click("Logout");
        host.Login("secret");
        Assert.Equal(70m, App.Instance.Database.MoneyAccounts.Single(x => x.Title == "Cash").Balance);
    }

    [Fact]
    public void ExportWritesTheOperationsOldestFirstWithTheRunningTotal()
    {
        using var host = OpenMoney();
        OpenCash(host);

        host.Click("Menu");
        host.Click("Export to CSV file");

        // The CSV is UTF-16 with CRLF line ends.
        var lines = Encoding.Unicode.GetString(host.Desktop.SavedFiles["Crypta.csv"]).Split("\r\n");
        Assert.Equal("date,title,amount,total", lines[0]);
        // Dates follow the current culture's format; the last column is the running total, 100
        // then 100 − 30 = 70.
        Assert.Equal(Convert.ToString(new DateTime(2024, 1, 1)) + ",Salary,100.0,100.0", lines[1]);
        // A title with a comma is written in quotes.
        Assert.Equal(Convert.ToString(new DateTime(2024, 2, 1)) + ",\"Food, drinks\",-30.0,70.0", lines[2]);
        // After the export the operations page is still shown.
        host.View<MoneyOperationsView>();
    }
}
