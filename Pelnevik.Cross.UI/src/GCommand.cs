using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Pelnevik.Cross.UI;

/// <summary>
/// A command that can always run; Execute starts the action and does not wait for it.
/// </summary>
public class GCommand : ICommand
{
    private readonly Func<object, Task> execute;

    public GCommand(Action execute) : this(x => { execute(); return Task.CompletedTask; })
    {
    }

    public GCommand(Func<object, Task> execute)
    {
        this.execute = execute;
    }

    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter)
    {
        return true;
    }

    public async void Execute(object parameter)
    {
        await execute(parameter);
    }
}
