using System.Threading.Tasks;

namespace Pelnevik.Cross
{
    public interface IEncryptionService : IService
    {
        Task<byte[]> Encrypt(byte[] data, string key);

        /// <summary>
        /// Throws when the key does not fit the data.
        /// </summary>
        Task<byte[]> Decrypt(byte[] data, string key);
    }
}
