using System.ComponentModel;

namespace Pelnevik.Cross.UI;

/// <summary>
/// What a view shows and binds to; it tells its changes through PropertyChanged.
/// </summary>
public interface IViewModel : INotifyPropertyChanged
{
}
