/*
 * Shows an error message centered in the page, with a Retry button below it.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;

namespace Crypta.Cross
{
    class ErrorView : BaseView<ErrorViewModel>
    {
        ILabel text;
        IButton retry;

        public ErrorView(ErrorViewModel vm) : base(App.Instance.Title, vm)
        {

        }

        public override void OnGetPage(IFactory f)
        {
            // The label's text and the button's visibility come only from bindings to the view
            // model.
            Controls.Add(text = f.Label(""));
            text.HorizontalContentAlignment = GHorizontalAlignment.Center;
            text.VerticalContentAlignment = GVerticalAlignment.Center;

            Controls.Add(retry = f.Button("Retry"));
            retry.HorizontalContentAlignment = GHorizontalAlignment.Center;
            retry.VerticalContentAlignment = GVerticalAlignment.Center;

            Bindings.Add(nameof(ErrorViewModel.Text), x => text.Text = ViewModel.Text);
            Bindings.Add(nameof(ErrorViewModel.ErrorOccurred), x => retry.IsVisible = ViewModel.ErrorOccurred);
            Bindings.Add(retry.Clicked, ViewModel.RetryCommand);

            
        }

        public override void OnGetLayout(GRect rect)
        {
            // The label fills the page except a 52-unit strip at the bottom, which holds the
            // centered Retry button 8 units above the edge.
            Layout.AnchorTop(text, 0);
            Layout.AnchorLeftRight(text, 0, 0);
            Layout.AnchorBottom(text, 52);

            Layout.AnchorCenterHorizontally(retry, 0);
            Layout.AnchorBottom(retry, 8);

        }
    }
}
