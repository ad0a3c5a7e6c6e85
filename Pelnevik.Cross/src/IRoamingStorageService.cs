/*
 * Marker interface for a storage service kind, with no members of its own.
 */
namespace Pelnevik.Cross
{
    public interface IRoamingStorageService : IStorageService
    {
    }
}
