/*
 * A control showing text that can be read and set.
 */
namespace Pelnevik.Cross.UI;

public interface ILabel : IControl, IForeground, IFont
{
    string Text { get; set; }
}
