using System.Collections.Generic;

namespace Pelnevik.Cross.UI;

/// <summary>
/// A page whose controls are created in OnGetPage and anchored in OnGetLayout.
/// </summary>
public abstract class GDefaultView<T> : GBaseView<T> where T : IViewModel
{
    public List<IControl> Controls = new List<IControl>();
    public GLayout Layout;

    protected GDefaultView(string title, T viewModel) : base(title)
    {
        ViewModel = viewModel;
    }

    public abstract void OnGetPage(IFactory f);

    public abstract void OnGetLayout(GRect rect);

    /// <summary>
    /// Builds new controls; the bindings of the controls built before are dropped.
    /// </summary>
    public override IPage GetPage(IFactory f)
    {
        Bindings.Clear();
        Controls.Clear();
        OnGetPage(f);
        return f.Page(Controls);
    }

    public override GLayout GetLayout(GRect rect)
    {
        Layout = new GLayout();
        OnGetLayout(rect);
        return Layout;
    }
}
