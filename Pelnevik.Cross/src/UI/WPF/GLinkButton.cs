namespace Pelnevik.Cross.UI.WPF
{
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// A button drawn as a link: blue text, no frame.
    /// </summary>
    public class GLinkButton : GButton, ILinkButton
    {
        public GLinkButton(string text)
            : base(text)
        {
            this.Control.Background = Brushes.Transparent;
            this.Control.BorderThickness = new System.Windows.Thickness(0);
            this.Control.Foreground = Brushes.Blue;
            this.Control.Cursor = Cursors.Hand;
        }
    }
}
