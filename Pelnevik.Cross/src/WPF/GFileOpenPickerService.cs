/*
 * Shows a modal open-file dialog with the given name prefilled and returns the chosen file's
 * bytes, or null when the dialog is cancelled.
 */
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Pelnevik.Cross.WPF
{
    public class GFileOpenPickerService : IFileOpenPickerService, IService
    {
        public Task<byte[]> Pick(string filename)
        {
            byte[] data = null;

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.FileName = filename;
            if (dialog.ShowDialog() == true)
            {
                data = File.ReadAllBytes(dialog.FileName);
            }

            return Task.FromResult<byte[]>(data);
        }
    }
}
