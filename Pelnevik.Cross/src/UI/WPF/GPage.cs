/*
 * Holds a page's controls on one GCanvas that the window displays, along with page-wide settings:
 * the default and cancel buttons, a focus target and the background colour. The constructor places
 * each control's native element on the canvas in the given order, and Add appends further WPF
 * elements. SetContent swaps in another canvas, and from then on Add, Background and both content
 * getters use the new one.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System.Collections.Generic;
    using System.Linq;

    public class GPage : IPage
    {
        /// <summary>
        /// Set by Focus and only stored here; nothing in this class moves keyboard focus.
        /// </summary>
        public GControl FocusedControl;
        private GBaseWindow window;
        private GCanvas canvas;

        public GPage(GBaseWindow window, IEnumerable<IControl> controls)
        {
            this.window = window;
            this.canvas = new GCanvas();
            // Cast throws InvalidCastException during the loop when a control is not a GControl.
            foreach (GControl control in controls.Cast<GControl>())
            {
                this.canvas.Children.Add(control.NativeControl);
            }
        }

        public void Add(System.Windows.UIElement child)
        {
            this.canvas.Children.Add(child);
        }

        public object GetContent()
        {
            return this.canvas;
        }

        public void SetContent(GCanvas content)
        {
            this.canvas = content;
        }

        public GCanvas ExtractContent()
        {
            return canvas;
        }

        public IButton CancelButton
        {
            set
            {
                var button = value as GButton;
                // WPF clicks a cancel button when the user presses Esc in its window.
                button.Control.IsCancel = true;
            }
        }

        public IButton DefaultButton
        {
            set
            {
                var button = value as GButton;
                // WPF clicks a default button when the user presses Enter in its window.
                button.Control.IsDefault = true;
            }
        }
        public IControl Focus
        {
            set
            {
                this.FocusedControl = value as GControl;
            }
        }
        public GColor Background
        {
            get 
            {
                // Reads the canvas background that the setter writes; until one is set, the window
                // background shows through. A non-solid brush throws.
                var brush = (this.canvas.Background ?? this.window.Background) as System.Windows.Media.SolidColorBrush;
                return GControl.FromNativeColor(brush.Color);
            }
            set
            {
                // Each assignment makes a new solid brush, which the getter then reads back.
                this.canvas.Background = new System.Windows.Media.SolidColorBrush(GControl.ToNativeColor(value));
            }
        }
    }
}
