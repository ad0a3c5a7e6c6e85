/*
 * A text box adding no members to ITextBox.
 */
namespace Pelnevik.Cross.UI;

public interface IEmailBox : ITextBox
{
}
