/*
 * Builds one button 36 high for each command, each button running its command on click. It stacks
 * them in a column, 8 from the top and sides and 8 apart.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelnevik.Cross.UI;

/// <summary>
/// A column of buttons, one for each given command.
/// </summary>
public class GMenuView<T> : GDefaultView<T> where T : IViewModel
{
    private readonly List<GCommandButton> buttons;

    public GMenuView(string title, T viewModel, List<GCommandButton> buttons) : base(title, viewModel)
    {
        this.buttons = buttons;
    }

    public override void OnGetPage(IFactory f)
    {
        foreach (var button in buttons)
        {
            var control = f.Button(button.Text, 36);
            Controls.Add(control);
            Bindings.Add(control.Clicked, button.Command);
        }
    }

    public override void OnGetLayout(GRect rect)
    {
        // With no commands there is nothing to anchor, and First would throw on the empty list.
        if (Controls.Count == 0)
            return;
        Layout.AnchorTop(Controls.First(), 8);
        Layout.AnchorLeftRight(Controls, 8, 8);
        Layout.AnchorVertical(Controls, 8);
    }
}
