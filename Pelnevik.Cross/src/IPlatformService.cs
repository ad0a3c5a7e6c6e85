/*
 * Contract for a service that reports the platform's name as a string.
 */
namespace Pelnevik.Cross
{
    public interface IPlatformService : IService
    {
        string GetName();
    }
}
