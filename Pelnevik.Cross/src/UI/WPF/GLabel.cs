/*
 * A WPF Label that holds a wrapping TextBlock. Text reads and writes the inner TextBlock, not the
 * Label's content.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A label whose text wraps to its width.
    /// </summary>
    public class GLabel : GControl, ILabel
    {
        private TextBlock text;

        public GLabel(string text)
        {
            this.text = new TextBlock() { Text = text, TextWrapping = TextWrapping.Wrap };
            this.NativeControl = new Label() { Content = this.text };
        }

        public string Text
        {
            get
            {
                return this.text.Text;
            }
            set
            {
                this.text.Text = value;
            }
        }
    }
}
