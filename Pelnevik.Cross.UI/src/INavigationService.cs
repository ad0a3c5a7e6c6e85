using System.Threading.Tasks;
using System.Windows.Input;

namespace Pelnevik.Cross.UI;

public interface INavigationService : IService
{
    /// <summary>
    /// Shows the view. With canGoBack the current view is kept for Back, else the history is
    /// cleared; forwardCommand is what Forward runs while the view shows.
    /// </summary>
    void Navigate(GBaseView view, bool canGoBack = true, ICommand forwardCommand = null);

    void Back();

    void Forward();

    /// <summary>
    /// Shows the view and completes when Back leaves it.
    /// </summary>
    Task<int> ShowDialog(GBaseView view);

    bool CanGoBack();
}
