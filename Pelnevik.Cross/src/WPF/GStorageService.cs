/*
 * File storage in a single folder: every method joins the given file name to that folder, which
 * the constructor creates if it does not exist. Reads, existence checks and deletes run
 * synchronously and return completed Tasks; only WriteFile writes asynchronously.
 */
using System.IO;
using System.Threading.Tasks;

namespace Pelnevik.Cross.WPF
{
    public class GStorageService : IStorageService, IService
    {
        private string folder;

        public GStorageService(string folder)
        {
            this.folder = folder;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        public async Task DeleteFile(string filename)
        {
            // File.Delete raises no error when the file is absent.
            File.Delete(Path.Combine(folder, filename));
            await Task.FromResult(0);
        }

        public async Task<bool> FileExists(string filename)
        {
            return await Task.FromResult(File.Exists(Path.Combine(folder, filename)));
        }

        public async Task<byte[]> ReadFile(string filename)
        {
            // A missing file raises FileNotFoundException here rather than returning null.
            return await Task.FromResult(File.ReadAllBytes(Path.Combine(folder, filename)));
        }

        public async Task WriteFile(string filename, byte[] data)
        {
            // FileMode.Create replaces any existing file, and FileShare.None locks the file while
            // it is written.
            using (var file = new FileStream(Path.Combine(folder, filename), FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
            {
                await file.WriteAsync(data, 0, data.Length);
            }
        }
    }
}
