using System;
using System.Threading.Tasks;

namespace Pelnevik.Cross
{
    public interface IBiometricAuthenticationService : IService
    {
        string Name { get; }

        /// <summary>
        /// True when the platform asks the user itself, so no confirmation of ours is needed.
        /// </summary>
        bool ProvidesUIConfirmation { get; }

        Task<bool> IsSupported();

        Task<bool> SaveKey(string key, string value);

        /// <summary>
        /// (false, null) when the user cancels.
        /// </summary>
        Task<Tuple<bool, string>> LoadKey(string key);

        Task<bool> RemoveKey(string key);
    }
}
