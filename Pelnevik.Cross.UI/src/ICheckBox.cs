/*
 * A check box that GBindings binds both ways through Changed.
 */
namespace Pelnevik.Cross.UI;

public interface ICheckBox : IControl, IForeground, IFont
{
    bool IsChecked { get; set; }
    GEvent Changed { get; }
}
