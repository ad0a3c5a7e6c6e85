/*
 * Makes GStorageService available as IAppStorageService, adding no members and passing a fixed
 * empty string to the base constructor.
 */
namespace Pelnevik.Cross.WPF
{
    using System.Runtime.InteropServices.WindowsRuntime;
    using Pelnevik.Cross;

    /// <summary>
    /// App storage service
    /// </summary>
    public class GAppStorageService : GStorageService, IAppStorageService
    {
        public GAppStorageService() : base("")
        {
        }
    }
}
