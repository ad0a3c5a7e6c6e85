/*
 * Builds a blue heading, 48 high with font size 32, over a text label.
 */
namespace Pelnevik.Cross.UI;

/// <summary>
/// A heading over a text, such as a page of a welcome wizard.
/// </summary>
public class GSimpleView : GDefaultView<GDefaultViewModel>
{
    ILabel heading;
    ILabel text;
    readonly string content;

    public GSimpleView(IServiceProvider serviceProvider, string title, string text) : base(title, new GDefaultViewModel(serviceProvider) { Title = title })
    {
        content = text;
    }

    public override void OnGetPage(IFactory f)
    {
        Controls.Add(heading = f.Label(Title, 48));
        heading.FontSize = 32;
        heading.Foreground = GColor.Blue;
        Controls.Add(text = f.Label(content));
    }

    public override void OnGetLayout(GRect rect)
    {
        Layout.AnchorTop(heading, 8);
        Layout.AnchorLeftRight(Controls, 8, 8);
        // The text sits 8 under the heading with its left at the heading's left. With its bottom
        // anchored too, it stretches to 8 above the page's bottom.
        Layout.AnchorTopLeftToControl(text, heading, 8);
        Layout.AnchorBottom(text, 8);
    }
}
