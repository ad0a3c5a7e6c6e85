using System.Threading.Tasks;

namespace Pelnevik.Cross
{
    public interface IFileOpenPickerService : IService
    {
        /// <summary>
        /// The picked file's content, or null when the user picks nothing.
        /// </summary>
        Task<byte[]> Pick(string filename);
    }
}
