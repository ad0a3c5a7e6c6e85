/*
 * View model whose Text the GHtmlView label shows and follows.
 */
namespace Pelnevik.Cross.UI;

public class GHtmlViewModel : GDefaultViewModel
{
    string _text = "";

    public string Text { get => _text; set => Set(ref _text, value); }

    public GHtmlViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}
