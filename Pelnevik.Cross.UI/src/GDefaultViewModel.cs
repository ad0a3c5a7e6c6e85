using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Pelnevik.Cross.UI;

/// <summary>
/// Base of the page view models: commands whose failures are shown as messages, message boxes,
/// and the text of a long task, which the window shows while it runs.
/// </summary>
public class GDefaultViewModel : GViewModel
{
    protected IServiceProvider serviceProvider;

    string _title = "";
    string _longTaskText = "";

    public string Title { get => _title; set => Set(ref _title, value); }
    public string LongTaskText { get => _longTaskText; private set => Set(ref _longTaskText, value); }

    public string OkText = "OK";
    public string CancelText = "Cancel";
    public string ErrorText = "Error";

    public ICommand CancelCommand;

    public GDefaultViewModel(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
        CancelCommand = CatchCommand(OnCancel);
    }

    protected virtual Task OnCancel()
    {
        serviceProvider.UseService<INavigationService>().Back();
        return Task.CompletedTask;
    }

    protected ICommand CatchCommand(Func<Task> action)
    {
        return new GCommand(async x => await TryCatch(action));
    }

    protected ICommand CatchCommand(Func<object, Task> action)
    {
        return new GCommand(async x => await TryCatch(() => action(x)));
    }

    /// <summary>
    /// Runs the action; a failure is shown with its message instead of being thrown.
    /// </summary>
    protected async Task TryCatch(Func<Task> action)
    {
        try
        {
            await action();
        }
        catch (Exception ex)
        {
            await serviceProvider.UseService<IShowMessageService>().ShowMessage(ErrorText, ex.Message, new[] { OkText }, 0, 0);
        }
    }

    /// <summary>
    /// Stops the running command; its message is shown to the user.
    /// </summary>
    protected void ThrowException(string message)
    {
        throw new Exception(message);
    }

    /// <summary>
    /// True when the user answers with the first button.
    /// </summary>
    protected async Task<bool> ShowMessage(string title, string text, string ok, string cancel = null)
    {
        var buttons = cancel == null ? new[] { ok } : new[] { ok, cancel };
        var result = await serviceProvider.UseService<IShowMessageService>().ShowMessage(title, text, buttons, 0, buttons.Length - 1);
        return result == 0;
    }

    /// <summary>
    /// Shows the text until the result is disposed, then the text that was shown before.
    /// </summary>
    protected IDisposable LongTask(string text)
    {
        var previous = LongTaskText;
        LongTaskText = text;
        return new LongTaskScope(() => LongTaskText = previous);
    }

    private class LongTaskScope(Action end) : IDisposable
    {
        public void Dispose()
        {
            end();
        }
    }
}
