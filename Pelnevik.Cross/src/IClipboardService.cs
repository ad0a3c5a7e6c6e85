/*
 * Contract for copying text to and pasting text from the clipboard.
 */
using System.Threading.Tasks;

namespace Pelnevik.Cross
{
    public interface IClipboardService : IService
    {
        Task Copy(string text);

        Task<string> Paste();
    }
}
