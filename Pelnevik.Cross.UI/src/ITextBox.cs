/*
 * Declares a text control with foreground and font, a Changed event and a write-only FireChanges
 * setting.
 */
namespace Pelnevik.Cross.UI;

public interface ITextBox : IControl, IForeground, IFont
{
    string Text { get; set; }
    GEvent Changed { get; }

    bool FireChanges { set; }

}
