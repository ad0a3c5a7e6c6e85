namespace Pelnevik.Cross.UI;

public interface IPage
{
    /// <summary>
    /// The control that takes the keyboard when the page shows.
    /// </summary>
    IControl Focus { set; }

    /// <summary>
    /// Pressed by Enter.
    /// </summary>
    IButton DefaultButton { set; }

    /// <summary>
    /// Pressed by Escape.
    /// </summary>
    IButton CancelButton { set; }
}
