/*
 * Declares a text control with foreground and font and a settable Text, with no change event.
 */
namespace Pelnevik.Cross.UI;

public interface ITextView : IControl, IForeground, IFont
{
    string Text { get; set; }

}
