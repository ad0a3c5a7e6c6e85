/*
 * Stores secret strings so they can be read back only after a Windows Hello check. A Windows Hello
 * key named by storageName is opened or created once and then cached. Each save or load asks that
 * key to sign the storageName bytes, and the Base64 signature becomes the password given to the
 * encryption service. Encrypted values go into the Windows PasswordVault as Base64, with
 * storageName as the resource and the key as the user name. If the user cancels or chooses a
 * password, there is no token, so nothing is saved or loaded and no exception is thrown.
 */
namespace Pelnevik.Cross.WPF
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Threading.Tasks;
    using Pelnevik.Cross;
    using Windows.Security.Cryptography;
    using Windows.Security.Credentials;
    using Windows.Storage.Streams;

    public class GBiometricAuthenticationService : IBiometricAuthenticationService
    {
        private readonly string storageName;
        private readonly IEncryptionService encryptionService;
        /// <summary>
        /// Filled in by InitializeStorage, which SaveKey and LoadKey both await first, so
        /// GetUserToken finds it set.
        /// </summary>
        private KeyCredential credential;

        public string Name => "Windows Hello";

        public bool ProvidesUIConfirmation => true;

        public GBiometricAuthenticationService(string storageName, IEncryptionService encryptionService)
        {
            this.storageName = storageName;
            this.encryptionService = encryptionService;
        }

        public async Task<bool> IsSupported()
        {
            return await KeyCredentialManager.IsSupportedAsync();
        }

        public async Task<bool> SaveKey(string key, string value)
        {
            bool saved = false;

            await this.InitializeStorage();

            IBuffer token = await this.GetUserToken();
            if (token != null)
            {
                // The signature bytes become the encryption password, so LoadKey can decrypt only
                // if signing the same data later gives the same bytes.
                string tokenBase64 = Convert.ToBase64String(token.ToArray());
                var buffer = CryptographicBuffer.ConvertStringToBinary(value, BinaryStringEncoding.Utf8);

                string encryptedBase64 = Convert.ToBase64String(await this.encryptionService.Encrypt(buffer.ToArray(), tokenBase64));

                PasswordVault vault = new PasswordVault();
                // Stored under resource storageName and user name key, the same pair that LoadKey
                // searches for.
                vault.Add(new PasswordCredential(this.storageName, key, encryptedBase64));
                saved = true;
            }
            // False means the user cancelled the Windows Hello prompt or chose a password instead.
            return saved;
        }

        private async Task<IBuffer> GetUserToken()
        {
            IBuffer buffer = null;
            var dataToSign = CryptographicBuffer.ConvertStringToBinary(this.storageName, BinaryStringEncoding.Utf8);
            // Signing with the key is the step that shows the Windows Hello prompt to the user.
            var result = await this.credential.RequestSignAsync(dataToSign);
            // Cancelling or preferring a password counts as a plain refusal and returns null; any
            // other failed status throws.
            if (result.Status != KeyCredentialStatus.UserCanceled && result.Status != KeyCredentialStatus.UserPrefersPassword)
            {
                if (result.Status != KeyCredentialStatus.Success)
                {
                    throw new NotSupportedException($"Windows Hello is supported on this system but it was not possibile to sign data: {result.Status}");
                }
                buffer = result.Result;
            }
            return buffer;
        }

        public async Task<Tuple<bool, string>> LoadKey(string key)
        {
            bool loaded = false;
            string value = null;

            await this.InitializeStorage();

            var vault = new PasswordVault();
            // Matches on both resource and user name; if several entries match, the first one is
            // used.
            var entry = vault.RetrieveAll()?.Where(x => x.Resource == this.storageName && x.UserName == key).FirstOrDefault();

            if (entry == null)
            {
                throw new InvalidOperationException("The password is no longer in the Windows Credentials Locker");
            }

            // Entries from RetrieveAll come without their password; RetrievePassword fills in
            // Password.
            entry.RetrievePassword();
            string encryptedBase64 = entry.Password;
            // The stored text is the Base64 that SaveKey wrote; any other content makes
            // FromBase64String throw FormatException.
            byte[] encoded = Convert.FromBase64String(encryptedBase64);
            var buffer = await this.GetUserToken();

            if (buffer != null)
            {
                string tokenBase64 = Convert.ToBase64String(buffer.ToArray());
                var decrypted = await this.encryptionService.Decrypt(encoded, tokenBase64);

                value = CryptographicBuffer.ConvertBinaryToString(BinaryStringEncoding.Utf8, decrypted.AsBuffer());
                loaded = true;
            }
            // Gives (false, null) when the user declined the check, and otherwise (true, decrypted
            // text).
            return new Tuple<bool, string>(loaded, value);
        }

        private async Task InitializeStorage()
        {
            if (this.credential == null)
            {
                // If the credential does not exist, ask the user for consent to create it
                if (!await KeyCredentialManager.IsSupportedAsync())
                {
                    throw new NotSupportedException("Windows Hello is not supported on this system.");
                }

                var keyResult = await KeyCredentialManager.OpenAsync(this.storageName);
                // A key is created only for a NotFound result; any other failure from OpenAsync
                // reaches the status check below and throws.
                if (keyResult.Status == KeyCredentialStatus.NotFound)
                {
                    // ReplaceExisting overwrites any key that already has this name.
                    keyResult = await KeyCredentialManager.RequestCreateAsync(this.storageName, KeyCredentialCreationOption.ReplaceExisting);
                }
                if (keyResult.Status != KeyCredentialStatus.Success)
                {
                    throw new NotSupportedException($"Windows Hello is supported on this system but it was not possibile to create new credentials: {keyResult.Status}");
                }
                this.credential = keyResult.Credential;
            }
        }

        public Task<bool> RemoveKey(string key)
        {
            // Not needed
            return Task.FromResult(true);
        }
    }
}
