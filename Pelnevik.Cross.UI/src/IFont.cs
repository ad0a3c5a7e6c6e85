/*
 * Lets a control's font size be set but not read.
 */
namespace Pelnevik.Cross.UI;

public interface IFont
{
    int FontSize { set; }
}
