/*
 * Implements the shared control factory for WPF. Each control is created and then given the
 * caller's height through Sized. Pages get the window, and list views get the factory itself,
 * which they use to build each row's page.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System.Collections.Generic;
    using Pelnevik.Cross.WPF;

    /// <summary>
    /// Makes the WPF controls and pages of the window; a height of 0 keeps the natural height.
    /// </summary>
    public class GFactory : IFactory
    {
        /// <summary>
        /// Handed to every page this factory makes.
        /// </summary>
        private GBaseWindow window;

        public GFactory(GBaseWindow window)
        {
            this.window = window;
        }

        /// <summary>
        /// Stores the height that GetSize later applies; 0 means natural height.
        /// </summary>
        private static T Sized<T>(T control, int height) where T : GControl
        {
            control.Height = height;
            return control;
        }

        public ILabel Label(string text = "", int height = 0) => Sized(new GLabel(text), height);
        /// <summary>
        /// A label with empty text and a fixed height, used for example as a spacer.
        /// </summary>
        public ILabel Label(int height) => Label("", height);
        public IButton Button(string text, int height = 0) => Sized(new GButton(text), height);
        public ILinkButton LinkButton(string text, int height = 0) => Sized(new GLinkButton(text), height);
        public ITextBox TextBox(int height = 0) => Sized(new GTextBox(), height);
        public IPasswordBox PasswordBox(int height = 0) => Sized(new GPasswordBox(), height);
        public IEmailBox EmailBox(int height = 0) => Sized(new GEmailBox(), height);
        public ICheckBox CheckBox(string text, int height = 0) => Sized(new GCheckBox(text), height);
        public IDecimalBox DecimalBox(int height = 0) => Sized(new GDecimalBox(), height);
        public ICurrencyBox CurrencyBox(int height = 0) => Sized(new GCurrencyBox(), height);
        public IDateBox DateBox(int height = 0) => Sized(new GDateBox(), height);
        /// <summary>
        /// List views are not passed through Sized, so their Height stays 0 and takes the natural
        /// height.
        /// </summary>
        public IListView ListView(GBaseView itemView) => new GListView(this, itemView);
        public IPage Page(IEnumerable<IControl> controls) => new GPage(this.window, controls);
        /// <summary>
        /// Always true on the desktop.
        /// </summary>
        public bool HasHardwareKeyboard() => true;
    }
}
