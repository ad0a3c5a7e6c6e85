/*
 * Builds a modal WPF dialog and blocks until it closes. The result is the index of the pressed
 * button.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A modal dialog with the title, the text and a button for each answer: Enter presses the
    /// default button, Escape or closing the dialog the cancel button. Gives the pressed index.
    /// </summary>
    public class GShowMessageService : IShowMessageService
    {
        private Window owner;

        public GShowMessageService(Window owner)
        {
            this.owner = owner;
        }

        public Task<int> ShowMessage(string title, string message, string[] buttons, int defaultButtonIndex, int cancelButtonIndex)
        {
            // Starting at the cancel index means closing the dialog by its title bar gives the
            // cancel answer. For buttons ["Yes", "No"] with cancel index 1, Escape or closing both
            // yield 1.
            var result = cancelButtonIndex;
            var dialog = new Window()
            {
                Title = title,
                Owner = this.owner,
                SizeToContent = SizeToContent.WidthAndHeight,
                MaxWidth = 480,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            var row = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            for (int i = 0; i < buttons.Length; i++)
            {
                // A fresh copy per iteration, so each click handler reports its own button rather
                // than the loop's final value.
                var index = i;
                var button = new Button()
                {
                    Content = buttons[i],
                    IsDefault = i == defaultButtonIndex,
                    IsCancel = i == cancelButtonIndex,
                    Margin = new Thickness(8, 0, 0, 0),
                    Padding = new Thickness(12, 4, 12, 4),
                };
                button.Click += (s, e) =>
                {
                    result = index;
                    dialog.Close();
                };
                row.Children.Add(button);
            }
            var panel = new StackPanel() { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock() { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 16) });
            panel.Children.Add(row);
            dialog.Content = panel;
            // ShowDialog returns only after the dialog closes, so the returned task is already
            // complete.
            dialog.ShowDialog();
            return Task.FromResult(result);
        }
    }
}
