using System.Threading.Tasks;

namespace Pelnevik.Cross
{
    public interface IHttpService : IService
    {
        /// <summary>
        /// Basic credentials, sent when the server asks for them.
        /// </summary>
        void SetCredential(string username, string password);

        void SetContentType(string contentType);

        /// <summary>
        /// GET; throws when the answer is not a success.
        /// </summary>
        Task<byte[]> Download(string url);

        /// <summary>
        /// POST of data; throws when the answer is not a success.
        /// </summary>
        Task<byte[]> Upload(string url, byte[] data);

        Task<byte[]> Delete(string url);

        /// <summary>
        /// HEAD; the ETag header, or empty when there is none.
        /// </summary>
        Task<string> GetETag(string url);
    }
}
