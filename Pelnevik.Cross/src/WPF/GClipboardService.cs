/*
 * Exposes the WPF clipboard's text through the async IClipboardService by doing the work
 * synchronously and returning tasks that are already complete.
 */
namespace Pelnevik.Cross.WPF
{
    using System.Threading.Tasks;

    public class GClipboardService : IClipboardService
    {
        public Task Copy(string text)
        {
            System.Windows.Clipboard.SetText(text);
            return Task.FromResult(0);
        }

        public Task<string> Paste()
        {
            return Task.FromResult(System.Windows.Clipboard.GetText());
        }
    }
}
