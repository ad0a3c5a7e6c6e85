/*
 * Shows a modal save dialog with the given name prefilled and, if the user confirms, writes data
 * to the chosen path, replacing any existing file; returns whether it was confirmed.
 */
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Pelnevik.Cross.WPF
{
    public class GFileSavePickerService : IFileSavePickerService, IService
    {
        public async Task<bool> Pick(string filename, byte[] data)
        {
            var dialog = new SaveFileDialog();
            dialog.FileName = filename;
            var ok = dialog.ShowDialog() == true;
            if (ok)
            {
                using (var file = new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
                {
                    await file.WriteAsync(data, 0, data.Length);
                }
            }
            return ok;
        }
    }
}
