/*
 * Shows each row view's canvas as one ListBox item. When a row's width changes, its height is
 * recomputed from its own layout. Rows have no scroll bar across, so they always match the list's
 * width. Clicks are reported as the row's position at the moment of the click.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// One row per item: each row is its view's page, laid out by the view's layout to the list's
    /// width. ItemClicked gives the index of the clicked row.
    /// </summary>
    public class GListView : GControl, IListView
    {
        private GFactory factory;
        private ListBox control;

        public GEvent ItemClicked { get; } = new GEvent();
        public GBaseView ItemView { get; }

        public GListView(GFactory factory, GBaseView itemView)
        {
            this.factory = factory;
            this.ItemView = itemView;
            this.NativeControl = this.control = new ListBox()
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
            };
            // Without a horizontal scroll bar, rows are held to the list's width, which their
            // layout depends on.
            ScrollViewer.SetHorizontalScrollBarVisibility(this.control, ScrollBarVisibility.Disabled);
        }

        public void Insert(int index, GBaseView row)
        {
            var page = (GPage)row.GetPage(this.factory);
            var canvas = page.ExtractContent();
            canvas.Background = System.Windows.Media.Brushes.Transparent;
            // Passing height 0 lays the row out by width alone; the canvas then takes the bottom
            // of its lowest control as its height.
            canvas.SizeChanged += (s, e) =>
            {
                if (e.WidthChanged)
                {
                    canvas.Height = canvas.Layout(row, e.NewSize.Width, 0);
                }
            };
            // The index is looked up at click time, so it stays right after earlier rows are
            // inserted or removed.
            canvas.PreviewMouseLeftButtonUp += (s, e) => this.ItemClicked.Invoke(this.control.Items.IndexOf(canvas));
            this.control.Items.Insert(index, canvas);
        }

        public void RemoveAt(int index)
        {
            this.control.Items.RemoveAt(index);
        }

        public void Clear()
        {
            this.control.Items.Clear();
        }
    }
}
