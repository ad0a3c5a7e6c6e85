/*
 * Makes a check box into an on/off switch whose label follows its state, showing the on text while
 * checked and the off text otherwise. The label is refreshed when either text changes and on every
 * Checked or Unchecked event, while Changed is raised only from Click.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using Pelnevik.Cross;
    using System.Windows;

    public class GSwitch : GCheckBox, ISwitch
    {
        private string onText;
        private string offText;

        public GSwitch(string onText, string offText)
            : base("")
        {
            // The label shows the on text while the switch is on, else the off text.
            this.OnText = onText;
            // OnText is assigned before offText has a value, so while the switch is off the label
            // is briefly null until this line sets it.
            this.OffText = offText;
            // Checked and Unchecked also fire when IsOn is set in code, so the label follows
            // changes made in code too.
            this.control.Checked += (s, e) => this.Text = this.onText;
            this.control.Unchecked += (s, e) => this.Text = this.offText;
            // Click fires when the user toggles the switch but not when IsOn is assigned, so
            // setting IsOn in code raises no Changed.
            this.control.Click += delegate (object s, RoutedEventArgs e)
            {
                this.Changed.Invoke(null);
            };

            this.NativeControl = this.control;
        }

        public string OnText
        {
            get
            {
                return this.onText;
            }
            set
            {
                this.onText = value;
                // With IsOn true, setting OnText to "Yes" shows "Yes" at once; while the switch is
                // off the label keeps the off text.
                this.Text = this.IsOn ? this.onText : this.offText;
            }
        }
        public string OffText
        {
            get
            {
                return this.offText;
            }
            set
            {
                this.offText = value;
                this.Text = this.IsOn ? this.onText : this.offText;
            }
        }
        public bool IsOn
        {
            get
            {
                return this.IsChecked;
            }
            set
            {
                this.IsChecked = value;
            }
        }
    }
}
