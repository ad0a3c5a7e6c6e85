/*
 * Behaves exactly like a text box, under the email box contract.
 */
namespace Pelnevik.Cross.UI.WPF
{
    public class GEmailBox : GTextBox, IEmailBox
    {
    }
}
