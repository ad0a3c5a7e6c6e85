using System.Threading.Tasks;

namespace Pelnevik.Cross
{
    public interface IFileSavePickerService : IService
    {
        /// <summary>
        /// Writes data where the user chooses; false when the user cancels.
        /// </summary>
        Task<bool> Pick(string filename, byte[] data);
    }
}
