/*
 * Wraps a WPF DatePicker behind IDateBox, turning its optional selected date into a plain DateTime
 * and passing SelectedDateChanged on as Changed with a null argument.
 */
namespace Pelnevik.Cross.WPF
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Pelnevik.Cross.UI;
    using Pelnevik.Cross.UI.WPF;

    public class GDateBox : GControl, IDateBox
    {
        private DatePicker control;

        public GDateBox()
        {
            this.NativeControl = this.control = new DatePicker()
            {
                HorizontalAlignment = HorizontalAlignment.Left
            };
            // The Changed initialiser runs before this constructor body, so the handler can use
            // it; assigning Date also raises it.
            this.control.SelectedDateChanged += delegate (object s, SelectionChangedEventArgs e)
            {
                this.Changed.Invoke(null);
            };
        }

        public DateTime Date
        {
            get
            {
                // No selection reads as DateTime.MinValue, and because the setter always stores a
                // value, the date can't be cleared through this property.
                return this.control.SelectedDate ?? DateTime.MinValue;
            }
            set
            {
                this.control.SelectedDate = value;
            }
        }

        public Pelnevik.Cross.UI.GEvent Changed { get; } = new Pelnevik.Cross.UI.GEvent();

        public int FontSize
        {
            set
            {
                this.control.FontSize = value;
            }
        }
    }
}
