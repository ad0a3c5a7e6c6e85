/*
 * Declares a control with on and off labels, a settable on state and a Changed event.
 */
namespace Pelnevik.Cross.UI;

public interface ISwitch : IControl
{
    string OnText { get; set; }
    string OffText { get; set; }
    bool IsOn { get; set; }

    GEvent Changed { get; }

}
