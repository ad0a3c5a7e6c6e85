/*
 * Wraps a WPF CheckBox, forwarding its Checked and Unchecked events as a single Changed event.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System.Windows.Controls;

    /// <summary>
    /// Changed fires on every change of IsChecked, including ones set in code.
    /// </summary>
    public class GCheckBox : GControl, ICheckBox
    {
        protected CheckBox control;
        public GEvent Changed { get; } = new GEvent();

        public GCheckBox(string text)
        {
            this.NativeControl = this.control = new CheckBox() { Content = text };
            this.control.Checked += (s, e) => this.Changed.Invoke(null);
            this.control.Unchecked += (s, e) => this.Changed.Invoke(null);
        }

        public string Text
        {
            get
            {
                // Yields null when the content has been set to something other than a string.
                return this.control.Content as string;
            }
            set
            {
                this.control.Content = value;
            }
        }

        public bool IsChecked
        {
            get
            {
                // An indeterminate (null) state reads as unchecked.
                return this.control.IsChecked == true;
            }
            set
            {
                this.control.IsChecked = value;
            }
        }
    }
}
