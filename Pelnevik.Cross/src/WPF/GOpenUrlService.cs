/*
 * Opens a URL through the shell's default handler, which needs UseShellExecute; returns an already
 * completed Task.
 */
using System.Diagnostics;
using System.Threading.Tasks;

namespace Pelnevik.Cross.WPF
{
    public class GOpenUrlService : IOpenUrlService, IService
    {
        public Task OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            return Task.FromResult(0);
        }
    }
}
