/*
 * Reports the platform name as the fixed string "WPF".
 */
namespace Pelnevik.Cross.WPF
{
    public class GPlatformService : IPlatformService, IService
    {
        public string GetName()
        {
            return "WPF";
        }
    }
}
