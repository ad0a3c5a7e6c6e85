/*
 * Wraps a WPF ScrollViewer around the native element of another GControl, showing each scroll bar
 * only when the content overflows in that direction.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using Pelnevik.Cross;
    using System.Windows.Controls;

    public class GScroller : GControl, IScroller
    {
        private ScrollViewer scroller;

        public GScroller(GControl content)
        {
            this.scroller = new ScrollViewer();
            this.scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            this.scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            this.NativeControl = this.scroller;
            this.Content = content;
        }

        public IControl Content
        {
            set
            {
                // Only a GControl's native element is placed in the viewer.
                this.scroller.Content = (value as GControl).NativeControl;
            }
        }
        public float ZoomFactor
        {
            get
            {
                // Reports a fixed 1.0; no zoom is applied.
                return 1.0f;
            }
            set
            {

            }
        }
    }
}
