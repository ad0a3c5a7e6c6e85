/*
 * Wraps a WPF TextBox behind ITextBox, exposing its text, font size and editability, and raising
 * Changed with a null argument on every TextChanged.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System.Windows;
    using System.Windows.Controls;
    using Pelnevik.Cross;

    public class GTextBox : GControl, ITextBox
    {
        /// <summary>
        /// Protected so that derived boxes can reach the native TextBox.
        /// </summary>
        protected TextBox control;
        public GEvent Changed { get; } = new GEvent();

        public GTextBox()
        {
            this.NativeControl = this.control = new TextBox()
            {
                HorizontalAlignment = HorizontalAlignment.Left
            };
            // TextChanged also fires when Text is assigned in code, so the setter raises Changed
            // too.
            this.control.TextChanged += delegate (object s, TextChangedEventArgs e)
            {
                this.Changed.Invoke(null);
            };
        }

        public string Text
        {
            get
            {
                return this.control.Text;
            }
            set
            {
                this.control.Text = value;
            }
        }
        public int FontSize
        {
            set
            {
                this.control.FontSize = value;
            }
        }

        public bool FireChanges
        {
            set
            {

            }
        }

        public bool IsEnabled
        {
            get
            {
                // Enabled means not read-only: a disabled box still shows its text and lets the
                // user select it, but not edit it.
                return !this.control.IsReadOnly;
            }
            set
            {
                this.control.IsReadOnly = !value;
            }
        }
    }
}
