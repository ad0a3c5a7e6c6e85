using System.Threading.Tasks;

namespace Pelnevik.Cross.UI;

/// <summary>
/// A page, or a row of a list: it builds its controls for a factory and lays them out for a
/// rectangle.
/// </summary>
public abstract class GBaseView
{
    public string Title;

    public IViewModel Model { get; protected set; }

    protected GBaseView(string title)
    {
        Title = title;
    }

    public abstract IPage GetPage(IFactory f);

    public abstract GLayout GetLayout(GRect rect);

    public virtual Task OnLoaded()
    {
        return Task.CompletedTask;
    }

    public virtual Task OnUnloaded()
    {
        return Task.CompletedTask;
    }
}

public abstract class GBaseView<T> : GBaseView where T : IViewModel
{
    public T ViewModel { get => (T)Model; set => Model = value; }

    public GBindings Bindings { get; }

    protected GBaseView(string title) : base(title)
    {
        Bindings = new GBindings(this);
    }
}
