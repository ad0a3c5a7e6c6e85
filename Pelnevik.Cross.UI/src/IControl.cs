namespace Pelnevik.Cross.UI;

public interface IControl
{
    bool IsVisible { set; }
    bool IsEnabled { get; set; }

    /// <summary>
    /// A fixed width; without one the control keeps its natural width.
    /// </summary>
    int Width { set; }

    GColor Background { set; }
    GHorizontalAlignment HorizontalContentAlignment { set; }
    GVerticalAlignment VerticalContentAlignment { set; }
}
