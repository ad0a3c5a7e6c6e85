namespace Pelnevik.Cross.UI.WPF
{
    using Pelnevik.Cross;
    using System.Windows;

    /// <summary>
    /// Shown as a check box whose single label holds either the on or the off text.
    /// </summary>
    public class GSwitch : GCheckBox, ISwitch
    {
        private string onText;
        private string offText;

        public GSwitch(string onText, string offText)
            : base("")
        {
            // OffText is set last, so the label starts with the off text whatever the initial
            // state.
            this.OnText = onText;
            this.OffText = offText;
            // Changed is raised on user clicks only, not when IsOn is set in code.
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
                this.Text = value;
            }
        }
        /// <summary>
        /// Both setters overwrite the same label, so the last one assigned is what is shown.
        /// </summary>
        public string OffText
        {
            get
            {
                return this.offText;
            }
            set
            {
                this.offText = value;
                this.Text = value;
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
