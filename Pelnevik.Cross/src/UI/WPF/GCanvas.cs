namespace Pelnevik.Cross.UI.WPF
{
    using System;
    using System.Linq;
    using System.Windows.Controls;

    /// <summary>
    /// The surface of a page: places the page's controls where the view's layout puts them.
    /// </summary>
    public class GCanvas : Canvas
    {
        /// <summary>
        /// Lays the view out on a rectangle of this size, and gives the bottom of the lowest control.
        /// </summary>
        public int Layout(GBaseView view, double width, double height)
        {
            var rect = new GRect(0, 0, (int)width, (int)height);
            var rects = view.GetLayout(rect).Evaluate(rect, x => ((GControl)x).GetSize(rect.Right));
            foreach (var (control, r) in rects)
            {
                var native = ((GControl)control).NativeControl;
                SetLeft(native, r.Left);
                SetTop(native, r.Top);
                native.Width = Math.Max(0, r.Right - r.Left);
                native.Height = Math.Max(0, r.Bottom - r.Top);
            }
            return rects.Values.Select(x => x.Bottom).DefaultIfEmpty(0).Max();
        }
    }
}
