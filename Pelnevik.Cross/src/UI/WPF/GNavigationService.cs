/*
 * Keeps a back stack of views for one window and redraws the window through GBaseWindow.Refresh on
 * each move. viewInfo is the view now shown, with its optional forward command, and views holds
 * the views that Back returns to, newest last. ShowDialog works with Back through a
 * TaskCompletionSource held in a static field. It navigates with back enabled, and its task
 * completes with 0 on the next Back call.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Pelnevik.Cross;

    public class GNavigationService : INavigationService
    {
        private class ViewInfo
        {
            public GBaseView View;
            public System.Windows.Input.ICommand ForwardCommand;
        }

        /// <summary>
        /// Static, so a dialog opened through one instance is completed by Back on any instance.
        /// </summary>
        private static TaskCompletionSource<int> tcs;
        private GFactory factory;
        private GBaseWindow window;
        private ViewInfo viewInfo;
        private List<ViewInfo> views;

        public GNavigationService(GBaseWindow window, GFactory factory)
        {
            this.window = window;
            this.factory = factory;
            this.views = new List<ViewInfo>();
        }

        /// <summary>
        /// With canGoBack false the history is dropped, so the new view becomes the root and
        /// CanGoBack returns false; the forward button is offered only when forwardCommand is not
        /// null.
        /// </summary>
        public async void Navigate(GBaseView view, bool canGoBack, System.Windows.Input.ICommand forwardCommand)
        {
            if (canGoBack && this.viewInfo != null)
            {
                // The current view is pushed before being replaced; on the first navigation there
                // is none.
                this.views.Add(this.viewInfo);
            }
            else
            {
                this.views.Clear();
            }
            this.viewInfo = new ViewInfo
            {
                View = view,
                ForwardCommand = forwardCommand,
            };
            await this.window.Refresh(this.factory, view, canGoBack, forwardCommand != null, this);
        }

        public async void Back()
        {
            if (this.views.Count > 0)
            {
                // Pops the newest entry. For example, after navigating to A and then to B with
                // back enabled, views is [A]; Back shows A with back disabled because views is now
                // empty.
                this.viewInfo = this.views.Last();
                this.views.RemoveAt(this.views.Count - 1);
                await this.window.Refresh(this.factory, this.viewInfo.View, this.views.Count > 0, this.viewInfo.ForwardCommand != null, this);
            }

            // Completes a pending ShowDialog even when there was nothing to pop, and clears the
            // field so a later Back does not try to set the result a second time.
            if (tcs != null)
            {
                tcs.SetResult(0);
                tcs = null;
            }
        }

        public async void Forward()
        {
            // Runs the current view's forward command if it has one; any further navigation is
            // left to that command.
            this.viewInfo?.ForwardCommand?.Execute(null);
            await Task.FromResult(0);
        }

        public async Task<int> ShowDialog(GBaseView view)
        {
            tcs = new TaskCompletionSource<int>();
            this.Navigate(view, true, null);
            return await tcs.Task;
        }

        public bool CanGoBack()
        {
            return this.views.Count > 0;
        }
    }
}
