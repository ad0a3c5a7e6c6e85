/*
 * One label fills the page inside an 8 margin on every side. Its text is the view model's Text,
 * set when the page is built and again on each change.
 */
namespace Pelnevik.Cross.UI;

/// <summary>
/// Shows the view model's text over the whole page.
/// </summary>
public class GHtmlView : GDefaultView<GHtmlViewModel>
{
    ILabel text;

    public GHtmlView(string title, GHtmlViewModel viewModel) : base(title, viewModel)
    {
    }

    public override void OnGetPage(IFactory f)
    {
        Controls.Add(text = f.Label());
        Bindings.Add(nameof(GHtmlViewModel.Text), x => text.Text = ViewModel.Text);
    }

    public override void OnGetLayout(GRect rect)
    {
        Layout.AnchorLeftRight(text, 8, 8);
        Layout.AnchorTop(text, 8);
        Layout.AnchorBottom(text, 8);
    }
}
