using System.Windows.Input;

namespace Pelnevik.Cross.UI;

/// <summary>
/// A caption and the command that its button runs, as a menu lists them.
/// </summary>
public class GCommandButton
{
    public string Text;
    public ICommand Command;

    public GCommandButton(string text, ICommand command)
    {
        Text = text;
        Command = command;
    }
}
