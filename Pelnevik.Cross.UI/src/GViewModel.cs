/*
 * Base view model whose Set helper stores a new value and raises PropertyChanged only when the
 * value differs, naming the calling property by default.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Pelnevik.Cross.UI;

public class GViewModel : IViewModel, INotifyPropertyChanged
{
    protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    #region HELPERS

    public void Set<T>(ref T member, T value, [CallerMemberName] string propertyName = null)
    {
        bool changed = false;

        // default=default equals default
        if (member==null){
            // A null member counts as changed only when the new value is non-null, so null to null
            // raises nothing.
            changed = value!=null;
        }else
            changed = value==null || !member.Equals(value);

        if (changed){
            // The field is assigned before notifying so that handlers read the new value.
            member = value;
            NotifyPropertyChanged(propertyName);
        }
    }

    #endregion
}
