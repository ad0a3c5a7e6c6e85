/*
 * Base for the WPF-backed controls. It keeps the native control and maps the shared colour, font,
 * alignment, visibility and enabled setters onto it. GetSize is what the canvas layout calls to
 * learn each control's size. It applies the stored width and the factory's height, leaving NaN
 * where natural sizing is wanted.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// A control over its WPF control, with the members that the controls share. Height is the one
    /// the factory was given, 0 for the natural height.
    /// </summary>
    public abstract class GControl : IControl, IForeground, IFont
    {
        /// <summary>
        /// Null until Width is set; null means the natural width is used.
        /// </summary>
        private int? width;

        public Control NativeControl { get; protected set; }
        public int Height;

        public static Color ToNativeColor(GColor color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static GColor FromNativeColor(Color color)
        {
            return new GColor(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// The width set, else the natural one, and the factory's height, else the natural one, for
        /// a page of the given width.
        /// </summary>
        public (int Width, int Height) GetSize(int available)
        {
            // NaN is WPF's "auto" size, so an unset width or a height of 0 lets the control size
            // itself.
            this.NativeControl.Width = this.width ?? double.NaN;
            this.NativeControl.Height = this.Height > 0 ? this.Height : double.NaN;
            // Height is unbounded so the control reports its full natural height at the page's
            // width; sizes are rounded up, so 20.3 by 31.6 gives (21, 32).
            this.NativeControl.Measure(new Size(available, double.PositiveInfinity));
            var size = this.NativeControl.DesiredSize;
            return ((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
        }

        public bool IsVisible
        {
            set
            {
                // Hidden, unlike Collapsed, keeps the control's place in the layout.
                this.NativeControl.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.NativeControl.IsEnabled;
            }
            set
            {
                this.NativeControl.IsEnabled = value;
            }
        }

        /// <summary>
        /// Only stored here; it takes effect the next time GetSize runs.
        /// </summary>
        public int Width
        {
            set
            {
                this.width = value;
            }
        }

        public GColor Background
        {
            set
            {
                this.NativeControl.Background = new SolidColorBrush(ToNativeColor(value));
            }
        }

        public GColor Foreground
        {
            set
            {
                this.NativeControl.Foreground = new SolidColorBrush(ToNativeColor(value));
            }
        }

        public int FontSize
        {
            set
            {
                this.NativeControl.FontSize = value;
            }
        }

        public GHorizontalAlignment HorizontalContentAlignment
        {
            set
            {
                // The cast maps by numeric value, so both enums must keep the same member order.
                this.NativeControl.HorizontalContentAlignment = (HorizontalAlignment)value;
            }
        }

        public GVerticalAlignment VerticalContentAlignment
        {
            set
            {
                this.NativeControl.VerticalContentAlignment = (VerticalAlignment)value;
            }
        }
    }
}
