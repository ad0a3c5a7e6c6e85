/*
 * Contract for opening a URL, with the call returning a task.
 */
using System.Threading.Tasks;

namespace Pelnevik.Cross
{
    public interface IOpenUrlService : IService
    {
        Task OpenUrl(string url);
    }
}
