/*
 * Base for views whose model derives from BaseViewModel. It adds a red banner label pinned to the
 * bottom, shown only while InfoText is non-empty, and lets subclasses stack controls above that
 * banner with AnchorToInfo. TabButton styles tab-like buttons according to whether they are
 * enabled.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;

namespace Crypta.Cross
{
    abstract class BaseView<T> : GDefaultView<T> where T : BaseViewModel
    {
        internal App Context => App.Instance;

        public BaseView(string title, T viewModel) : base(title, viewModel)
        {
        }

        ILabel? info;

        public override void OnGetPage(IFactory f)
        {
            Controls.Add(info = f.Label("", 36)!);
            info.Foreground = GColor.White;
            info.Background = GColor.Red;
            info.HorizontalContentAlignment = GHorizontalAlignment.Center;
            info.VerticalContentAlignment = GVerticalAlignment.Center;

            // Runs whenever InfoText changes; an empty string hides the banner, and any other text
            // is shown in it.
            Bindings.Add(nameof(BaseViewModel.InfoText), (_) =>
            {
                info.IsVisible = ViewModel.InfoText != "";
                info.Text = ViewModel.InfoText;
            });
        }

        /// <summary>
        /// Stretches the banner across the width with 8-unit side margins and keeps it 8 units from
        /// the bottom.
        /// </summary>
        public override void OnGetLayout(GRect rect)
        {
            Layout.AnchorLeftRight(info, 8, 8);
            Layout.AnchorBottom(info, 8);
        }

        /// <summary>
        /// Needs OnGetPage to have created info first. It checks the banner text rather than its
        /// visibility: with empty text the controls anchor to the bottom by margin, and otherwise
        /// each one anchors above the banner.
        /// </summary>
        protected void AnchorToInfo(int margin, params IControl[] controls)
        {
            if (info.Text == "")
            {
                Layout.AnchorBottom(margin, controls);
                return;
            }

            foreach (var control in controls)
                Layout.AnchorBottomToControl(control, info!, margin);

        }

        protected IButton TabButton(IFactory f, string text, int height, bool enabled)
        {
            var button = f.Button(text, height);
            button.Background = enabled ? GColor.LightBlue : GColor.LightGray;
            button.Foreground = GColor.Black;
            return button;
        }
    }
}
