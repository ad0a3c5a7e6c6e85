/*
 * Contract for picking a photo at a given width, height and quality.
 */
using System.Threading.Tasks;

namespace Pelnevik.Cross
{
    public interface IPhotoPickerService : IService
    {
        Task<byte[]> Pick(int width, int height, int quality);
    }
}
