/*
 * Wraps a WPF Button around a TextBlock and turns Click into the Clicked event.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System.Windows.Controls;

    public class GButton : GControl, IButton
    {
        public Button Control;
        public GEvent Clicked { get; } = new GEvent();

        public GButton(string text)
        {
            this.NativeControl = this.Control = new Button() { Content = new TextBlock() { Text = text } };
            this.Control.Click += (s, e) => this.Clicked.Invoke(null);
        }
    }
}
