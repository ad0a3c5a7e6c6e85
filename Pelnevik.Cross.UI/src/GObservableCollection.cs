/*
 * Subscribes to the PropertyChanged event of each item that offers it when the item enters the
 * collection, and unsubscribes when it leaves. Every change is forwarded to ItemChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Pelnevik.Cross.UI;

/// <summary>
/// An observable collection that also raises ItemChanged, with the item as sender, when a property
/// of one of its items changes.
/// </summary>
public class GObservableCollection<T> : ObservableCollection<T>
{
    public event PropertyChangedEventHandler ItemChanged;

    protected override void InsertItem(int index, T item)
    {
        base.InsertItem(index, item);
        Attach(item, true);
    }

    protected override void SetItem(int index, T item)
    {
        // The replaced item is detached before it leaves, so it stops raising ItemChanged.
        Attach(this[index], false);
        base.SetItem(index, item);
        Attach(item, true);
    }

    protected override void RemoveItem(int index)
    {
        Attach(this[index], false);
        base.RemoveItem(index);
    }

    protected override void ClearItems()
    {
        // Items are detached before the base clears them, while they can still be enumerated.
        foreach (var item in this)
            Attach(item, false);
        base.ClearItems();
    }

    private void Attach(T item, bool attach)
    {
        if (item is INotifyPropertyChanged notifier)
        {
            // Removing the handler first means an item never holds it twice, however often it is
            // attached.
            notifier.PropertyChanged -= OnItemPropertyChanged;
            if (attach)
                notifier.PropertyChanged += OnItemPropertyChanged;
        }
    }

    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        ItemChanged?.Invoke(sender, e);
    }
}
