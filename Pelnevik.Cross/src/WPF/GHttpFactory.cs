/*
 * Each call returns a fresh GHttpService with its own credentials and content type.
 */
namespace Pelnevik.Cross.WPF
{
    public class GHttpFactory : IHttpFactory, IService
    {
        public IHttpService CreateHttpService()
        {
            return new GHttpService();
        }
    }
}
