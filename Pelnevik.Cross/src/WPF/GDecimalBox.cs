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
                // A dot is read as the culture's decimal separator, so "1.5" reads as 1.5 in every
                // culture.
                decimal.TryParse(this.Text.Replace(".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator), out result);
                return result;
            }
            set
            {
                this.Text = value.ToString();
            }
        }
    }
}
