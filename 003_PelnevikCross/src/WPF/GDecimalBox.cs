namespace Pelnevik.Cross.WPF
{
    using Pelnevik.Cross.UI;
    using Pelnevik.Cross.UI.WPF;

    public class GDecimalBox : GTextBox, IDecimalBox
    {
        /// <summary>
        /// Parse failure yields 0, so empty or invalid text reads as zero.
        /// </summary>
        public decimal Number 
        {
            get
            {
                decimal result;
                // Dots become commas before parsing under the current culture, so "1.5" reads as
                // 1.5 only where comma is the decimal separator.
                decimal.TryParse(this.Text.Replace(".", ","), out result);
                return result;
            }
            set
            {
                this.Text = value.ToString();
            }
        }
    }
}
