/*
 * Wraps a WPF PasswordBox behind IPasswordBox, exposing the entered password as Text and passing
 * each PasswordChanged on as a Changed event with a null argument.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System.Windows;
    using Pelnevik.Cross;

    public class GPasswordBox : GControl, IPasswordBox
    {
        private System.Windows.Controls.PasswordBox control;
        public GEvent Changed { get; } = new GEvent();

        public GPasswordBox()
        {
            this.NativeControl = this.control = new System.Windows.Controls.PasswordBox()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            // PasswordChanged fires for typing and also for assignments to Text, so setting Text
            // raises Changed as well.
            this.control.PasswordChanged += delegate (object s, RoutedEventArgs e)
            {
                this.Changed.Invoke(null);
            };
        }

        public string Text
        {
            get
            {
                return this.control.Password;
            }
            set
            {
                this.control.Password = value;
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

        public bool UsePin
        {
            set
            {

            }
        }


    }
}
