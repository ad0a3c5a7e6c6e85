/*
 * Lets the user add or edit one money operation of an account and keeps the account's balance in
 * step with it. The constructor copies the operation being edited, or a fresh one dated today,
 * into a separate working Item, so changes reach the account only when Save runs. The amount is
 * edited as a positive number, and the Add flag sets its sign when saving, so expenses are stored
 * negative. Save and Delete both change the account's list and balance before persisting through
 * SaveItems. Undo copies the stored operation back and returns to read-only.
 */
using Pelnevik.Cross.UI;
using System;
using System.Threading.Tasks;

namespace Crypta.Cross;

internal class MoneyOperationViewModel : BaseViewModel {

    public enum StatusEnum {
        ReadOnly,
        ShowPassword,
        Edit
    }

    private StatusEnum _status;
    public StatusEnum Status { get => _status; set => Set(ref _status, value); }

    public bool Add;
    public MoneyOperation Item;

    public System.Windows.Input.ICommand SaveCommand;
    public System.Windows.Input.ICommand DeleteCommand;
    public System.Windows.Input.ICommand EditCommand;

    private MoneyAccount account;
    private MoneyOperation sourceItem;

    public MoneyOperationViewModel(MoneyAccount account, bool add, MoneyOperation sourceItem) {
        this.account = account;
        Add = add;
        this.sourceItem = sourceItem;
        Item = new MoneyOperation();
        Init();
        // Forwards the working item's change notifications as this view model's own, so bindings
        // to it refresh while the user edits.
        Item.PropertyChanged += (s, e) => NotifyPropertyChanged(e.PropertyName);
        SaveCommand = CatchCommand(async () => await Save());
        DeleteCommand = CatchCommand(async () => await Delete());
        EditCommand = new GCommand(() => Status = StatusEnum.Edit);
        // Cancel is offered only when there is a stored operation to revert to.
        if(sourceItem != null)
            CancelCommand = CatchCommand(async () => await Undo());
        // A new operation opens ready for editing, and an existing one opens read-only until
        // EditCommand runs.
        Status = sourceItem == null ? StatusEnum.Edit : StatusEnum.ReadOnly;
    }

    private void Init() {
        if(sourceItem == null)
            new MoneyOperation() { Date = DateTime.Today }.CopyTo(Item);
        else {
            sourceItem.CopyTo(Item);
            // An expense stored as -25 is shown as 25, and Save gives it its sign again.
            Item.Amount = Math.Abs(Item.Amount);
        }
    }

    private async Task Save() {
        // Both checks come before anything is changed on the account.
        if(Item.Date == DateTime.MinValue)
            ThrowException("The date cannot be empty.");
        if(string.IsNullOrEmpty(Item.Title))
            ThrowException("The title cannot be empty.");
        // With Add false, an entered 25 becomes -25.
        if(!Add)
            Item.Amount = -Item.Amount;
        if(sourceItem == null) {
            account.Operations.Add(Item);
            account.Balance += Item.Amount;
        }
        else {
            // The old amount is taken out before CopyTo overwrites it: balance 100, old -25, new
            // -40 gives 125, then 85.
            account.Balance -= sourceItem.Amount;
            Item.CopyTo(sourceItem);
            account.Balance += Item.Amount;
        }
        try {
            await SaveItems();
        }
        catch {
            // Undoes what a retry of Save would repeat: a new operation leaves the list and the
            // balance again, and an expense's amount gets its sign back.
            if(sourceItem == null) {
                account.Operations.Remove(Item);
                account.Balance -= Item.Amount;
            }
            if(!Add)
                Item.Amount = -Item.Amount;
            throw;
        }
        NavigationService.Back();
    }

    private async Task SaveItems() {
        using(LongTask("Saving...")) {
            await Context.SaveDatabase(Context.Password);
        }
        await SyncCloud();
    }

    private async Task Delete() {
        if(sourceItem == null)
            NavigationService.Back();
        else if(await ShowMessage("Question", "Delete the operation " + sourceItem.Title + "?", "Yes", "No")) {
            await TryCatch(async () => {
                account.Operations.Remove(sourceItem);
                account.Balance -= sourceItem.Amount;
                // Once cleared, a later Delete on this page only navigates back.
                sourceItem = null;
                await SaveItems();
                NavigationService.Back();
            });
        }
    }

    private async Task Undo() {
        Init();
        Status = StatusEnum.ReadOnly;
        // Completes at once, so the command gets a Task like the other handlers.
        await Task.FromResult(0);
    }
}
