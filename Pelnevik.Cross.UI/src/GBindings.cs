/*
 * Keeps a view's controls in step with its view model, and the rows of a list in step with an
 * observable collection. Property and collection subscriptions are recorded as undo actions in
 * detach, so Clear can drop them before a page builds new controls. Handlers added to control
 * events are not recorded there.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;

namespace Pelnevik.Cross.UI;

/// <summary>
/// Joins a view's controls to its view model: a property name's binding runs now and on each
/// change of that property, the boxes are bound both ways, events run commands and lists follow
/// their collections.
/// </summary>
public class GBindings
{
    private readonly GBaseView view;
    private readonly List<Action> detach = new List<Action>();

    public GBindings(GBaseView view)
    {
        this.view = view;
    }

    public void Add(string name, Action<object> action)
    {
        var model = view.Model;
        PropertyChangedEventHandler handler = (s, e) =>
        {
            if (e.PropertyName == name)
                action(e);
        };
        // Running the action once, with a null argument, before subscribing shows the current
        // value at once.
        action(null);
        model.PropertyChanged += handler;
        // The captured model is the one unsubscribed, even if view.Model changes later.
        detach.Add(() => model.PropertyChanged -= handler);
    }

    public void Add(string name, GEvent changed, Action<object> action)
    {
        Add(name, action);
        // The control's event also runs the action, with that event's argument.
        changed.Add(action);
    }

    public void Add(GEvent changed, ICommand command)
    {
        changed.Add(x => command.Execute(x));
    }

    public void Add(string name, ITextBox control, Func<string> get, Action<string> set)
    {
        // The text is written only when it differs from the model. So a change the user typed,
        // stored through set and echoed back by PropertyChanged, does not rewrite the box.
        Add(name, control.Changed, () => { if (control.Text != get()) control.Text = get(); }, () => set(control.Text));
    }

    public void Add(string name, ICheckBox control, Func<bool> get, Action<bool> set)
    {
        Add(name, control.Changed, () => { if (control.IsChecked != get()) control.IsChecked = get(); }, () => set(control.IsChecked));
    }

    public void Add(string name, IDecimalBox control, Func<decimal> get, Action<decimal> set)
    {
        Add(name, control.Changed, () => { if (control.Number != get()) control.Number = get(); }, () => set(control.Number));
    }

    public void Add(string name, IDateBox control, Func<DateTime> get, Action<DateTime> set)
    {
        Add(name, control.Changed, () => { if (control.Date != get()) control.Date = get(); }, () => set(control.Date));
    }

    /// <summary>
    /// One new TView per item, in the collection's order.
    /// </summary>
    public void Add<TItem, TView>(GObservableCollection<TItem> items, IListView list) where TItem : IViewModel where TView : GBaseView<TItem>, new()
    {
        Add(items, list, () => new TView());
    }

    /// <summary>
    /// One row per item, of the type of the list's item view.
    /// </summary>
    public void Add<TItem>(GObservableCollection<TItem> items, IListView list) where TItem : IViewModel
    {
        // The row type is the runtime type of the list's item view. It needs a parameterless
        // constructor and must derive from GBaseView<TItem>, else creating or casting the row
        // throws.
        Add(items, list, () => (GBaseView<TItem>)Activator.CreateInstance(list.ItemView.GetType()));
    }

    public void Clear()
    {
        foreach (var action in detach)
            action();
        detach.Clear();
    }

    private void Add(string name, GEvent changed, Action show, Action store)
    {
        Add(name, x => show());
        changed.Add(x => store());
    }

    private void Add<TItem>(GObservableCollection<TItem> items, IListView list, Func<GBaseView<TItem>> create) where TItem : IViewModel
    {
        GBaseView Row(object item)
        {
            var row = create();
            row.ViewModel = (TItem)item;
            return row;
        }

        void Reset()
        {
            list.Clear();
            for (int i = 0; i < items.Count; i++)
                list.Insert(i, Row(items[i]));
        }

        NotifyCollectionChangedEventHandler handler = (s, e) =>
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                    list.Insert(e.NewStartingIndex + i, Row(e.NewItems[i]));
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                    list.RemoveAt(e.OldStartingIndex);
            }
            else
            {
                // Replace, Move and Reset rebuild every row from the collection.
                Reset();
            }
        };
        Reset();
        items.CollectionChanged += handler;
        detach.Add(() => items.CollectionChanged -= handler);
    }
}
