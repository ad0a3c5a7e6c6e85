/*
 * A button whose clicks are reported through the Clicked event.
 */
namespace Pelnevik.Cross.UI;

public interface IButton : IControl, IForeground, IFont
{
    GEvent Clicked { get; }
}
