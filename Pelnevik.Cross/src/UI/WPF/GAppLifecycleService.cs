/*
 * Turns the WPF window's state changes into the app's lifecycle events, so shared code need not
 * know about window states.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System.Windows;

    /// <summary>
    /// Suspended when the window is minimised, Resumed when it is shown again.
    /// </summary>
    public class GAppLifecycleService : IAppLifecycleService
    {
        /// <summary>
        /// Set on minimising so that Resumed fires only after a Suspended; a change between Normal
        /// and Maximized fires neither event.
        /// </summary>
        private bool minimized;

        public GEvent Suspended { get; } = new GEvent();
        public GEvent Resumed { get; } = new GEvent();

        public GAppLifecycleService(Window window)
        {
            window.StateChanged += (s, e) =>
            {
                if (window.WindowState == WindowState.Minimized)
                {
                    this.minimized = true;
                    this.Suspended.Invoke(null);
                }
                else if (this.minimized)
                {
                    this.minimized = false;
                    this.Resumed.Invoke(null);
                }
            };
        }
    }
}
