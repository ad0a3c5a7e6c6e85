/*
 * File storage in subFolder under the user's Documents folder, created if missing; serves as both
 * local and roaming storage.
 */
using System;
using System.IO;

namespace Pelnevik.Cross.WPF
{
    public class GLocalStorageService : GStorageService, ILocalStorageService, IStorageService, IService, IRoamingStorageService
    {
        public GLocalStorageService(string subFolder) : base(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), subFolder))
        {
        }
    }
}
