using System.Threading.Tasks;

namespace Pelnevik.Cross
{
    public interface IStorageService : IService
    {
        Task<bool> FileExists(string filename);

        Task<byte[]> ReadFile(string filename);

        /// <summary>
        /// Creates the file or replaces its content.
        /// </summary>
        Task WriteFile(string filename, byte[] data);

        Task DeleteFile(string filename);
    }
}
