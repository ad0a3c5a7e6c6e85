/*
 * Contract for a factory that hands out new HTTP service instances.
 */
namespace Pelnevik.Cross
{
    public interface IHttpFactory : IService
    {
        IHttpService CreateHttpService();
    }
}
