namespace Pelnevik.Cross.UI;

public interface IListView : IControl
{
    /// <summary>
    /// Raised with the index of the clicked row.
    /// </summary>
    GEvent ItemClicked { get; }

    /// <summary>
    /// The view that the factory was given for the rows.
    /// </summary>
    GBaseView ItemView { get; }

    void Insert(int index, GBaseView row);
    void RemoveAt(int index);
    void Clear();
}
