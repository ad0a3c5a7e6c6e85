namespace Pelnevik.Cross.UI;

/// <summary>
/// Version and copyright, with links to the web site, the support address and the privacy policy.
/// </summary>
public class GAboutView : GDefaultView<GAboutViewModel>
{
    ILabel version;
    ILabel copyright;
    ILinkButton web;
    ILinkButton support;
    ILinkButton privacy;

    public GAboutView(GAboutViewModel viewModel) : base(viewModel.Title, viewModel)
    {
    }

    /// <summary>
    /// Five controls, each 36 high; the three links run the view model's commands.
    /// </summary>
    public override void OnGetPage(IFactory f)
    {
        Controls.Add(version = f.Label(ViewModel.Version, 36));
        Controls.Add(copyright = f.Label(ViewModel.Copyright, 36));
        Controls.Add(web = f.LinkButton(ViewModel.Web, 36));
        Controls.Add(support = f.LinkButton(ViewModel.Support, 36));
        Controls.Add(privacy = f.LinkButton(ViewModel.Privacy, 36));
        Bindings.Add(web.Clicked, ViewModel.WebCommand);
        Bindings.Add(support.Clicked, ViewModel.MailCommand);
        Bindings.Add(privacy.Clicked, ViewModel.PrivacyCommand);
    }

    /// <summary>
    /// Only the version is anchored to the top; all controls keep 8 from each side and a gap of 8
    /// between them.
    /// </summary>
    public override void OnGetLayout(GRect rect)
    {
        Layout.AnchorTop(version, 8);
        Layout.AnchorLeftRight(Controls, 8, 8);
        Layout.AnchorVertical(Controls, 8);
    }
}
