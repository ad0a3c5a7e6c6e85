/*
 * Hosts one view at a time in WPF. Refresh detaches the old view, builds the new view's page, and
 * subscribes to its model. From then on, model changes either toggle the long-task overlay or lay
 * the page out again. Layout hands the content area's size to the page's canvas, which places
 * every control.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;

    /// <summary>
    /// The main window: a bar with Back, the view's title and Forward over the view's page, and the
    /// text of a long task over the page while it runs.
    /// </summary>
    public class GBaseWindow : Window
    {
        private Button back = new Button() { Content = "< Back", Padding = new Thickness(8, 4, 8, 4) };
        private Button forward = new Button() { Content = "Forward >", Padding = new Thickness(8, 4, 8, 4) };
        private TextBlock title = new TextBlock() { FontSize = 20, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        private ContentControl content = new ContentControl();
        private TextBlock longTask = new TextBlock() { FontSize = 20, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// A semi-transparent white layer that dims the page while a long task runs; it stays
        /// collapsed until the model gives it text.
        /// </summary>
        private Border longTaskPanel = new Border() { Background = new SolidColorBrush(Color.FromArgb(192, 255, 255, 255)), Visibility = Visibility.Collapsed };
        private INavigationService navigationService;
        private GBaseView view;
        private GPage page;

        public GBaseWindow()
        {
            this.Width = 480;
            this.Height = 720;
            this.longTaskPanel.Child = this.longTask;
            // The navigation service is only known after the first Refresh, so clicks before then
            // do nothing.
            this.back.Click += (s, e) => this.navigationService?.Back();
            this.forward.Click += (s, e) => this.navigationService?.Forward();
            // Any resize of the content area moves and sizes the page's controls again.
            this.content.SizeChanged += (s, e) => this.Layout();

            var bar = new DockPanel() { Margin = new Thickness(8) };
            DockPanel.SetDock(this.back, Dock.Left);
            DockPanel.SetDock(this.forward, Dock.Right);
            bar.Children.Add(this.back);
            bar.Children.Add(this.forward);
            bar.Children.Add(this.title);

            var main = new Grid();
            main.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            // This star-sized row takes all the height the bar leaves over.
            main.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(this.content, 1);
            // The overlay shares the page's row and is added after it, so it is drawn on top and
            // covers the page.
            Grid.SetRow(this.longTaskPanel, 1);
            main.Children.Add(bar);
            main.Children.Add(this.content);
            main.Children.Add(this.longTaskPanel);
            this.Content = main;
        }

        /// <summary>
        /// Shows the view in place of the one shown: its page, laid out again on each resize and
        /// each change of its view model, and its focus.
        /// </summary>
        public async Task Refresh(GFactory factory, GBaseView view, bool canGoBack, bool canGoForward, INavigationService navigationService)
        {
            var old = this.view;
            if (old != null)
            {
                // Unsubscribe before the old view unloads, so its model can no longer re-lay or
                // overlay the new page.
                old.Model.PropertyChanged -= this.OnModelChanged;
                await old.OnUnloaded();
            }

            this.navigationService = navigationService;
            this.view = view;
            this.title.Text = view.Title;
            this.back.Visibility = canGoBack ? Visibility.Visible : Visibility.Hidden;
            this.forward.Visibility = canGoForward ? Visibility.Visible : Visibility.Hidden;
            this.page = (GPage)view.GetPage(factory);
            this.content.Content = this.page.GetContent();
            // ShowLongTask reads this.view, so it must run after the new view is assigned.
            this.ShowLongTask();
            view.Model.PropertyChanged += this.OnModelChanged;
            this.Layout();
            var focused = this.page.FocusedControl;
            // Focus is deferred to Loaded priority, because a control not yet in the visual tree
            // cannot take focus.
            this.Dispatcher.BeginInvoke(new Action(() => focused?.NativeControl.Focus()), DispatcherPriority.Loaded);

            // The view's own loading runs only after its page is shown and laid out.
            await view.OnLoaded();
        }

        private void OnModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GDefaultViewModel.LongTaskText))
            {
                this.ShowLongTask();
            }
            else
            {
                this.Layout();
            }
        }

        private void ShowLongTask()
        {
            var text = (this.view.Model as GDefaultViewModel)?.LongTaskText;
            this.longTask.Text = text;
            this.longTaskPanel.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Layout()
        {
            // ActualWidth stays 0 until WPF first measures the content area, and laying out on a
            // zero-size rectangle would be useless; the SizeChanged handler calls again once the
            // area has a size.
            if (this.page != null && this.content.ActualWidth > 0)
            {
                ((GCanvas)this.page.GetContent()).Layout(this.view, this.content.ActualWidth, this.content.ActualHeight);
            }
        }
    }
}
