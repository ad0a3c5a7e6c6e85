using System.Collections.Generic;

namespace Pelnevik.Cross.UI;

/// <summary>
/// Creates the platform's controls; a height of 0 leaves the natural height.
/// </summary>
public interface IFactory
{
    ILabel Label(string text = "", int height = 0);
    ILabel Label(int height);
    IButton Button(string text, int height = 0);
    ILinkButton LinkButton(string text, int height = 0);
    ITextBox TextBox(int height = 0);
    IPasswordBox PasswordBox(int height = 0);
    IEmailBox EmailBox(int height = 0);
    ICheckBox CheckBox(string text, int height = 0);
    IDecimalBox DecimalBox(int height = 0);
    ICurrencyBox CurrencyBox(int height = 0);
    IDateBox DateBox(int height = 0);

    /// <summary>
    /// A list whose rows are views like itemView.
    /// </summary>
    IListView ListView(GBaseView itemView);

    IPage Page(IEnumerable<IControl> controls);
    bool HasHardwareKeyboard();
}
