using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Pelnevik.Cross.WPF
{
    public class GEncryptionService : IEncryptionService, IService
    {
        public Task<byte[]> Encrypt(byte[] data, string key)
        {
            byte[] encrypted;
            byte[] keyData = Encoding.UTF8.GetBytes(key);

            using (var sha = new SHA256CryptoServiceProvider())
            {
                byte[] keyDataHashed = sha.ComputeHash(keyData);

                using (var provider = new AesCryptoServiceProvider())
                {
                    provider.Mode = CipherMode.ECB;
                    provider.Padding = PaddingMode.PKCS7;
                    provider.Key = keyDataHashed;
                    provider.IV = new byte[16];

                    using (var encryptor = provider.CreateEncryptor(provider.Key, provider.IV))
                    {
                        using (var ms = new MemoryStream())
                        {
                            using (var cryptostream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                            {
                                using (BinaryWriter sw = new BinaryWriter(cryptostream))
                                {
                                    sw.Write(data);
                                }
                            }

                            encrypted = ms.ToArray();
                        }
                    }
                }
            }

            return Task.FromResult<byte[]>(encrypted);
        }

        public Task<byte[]> Decrypt(byte[] data, string key)
        {
            byte[] result;
            byte[] keyData = Encoding.UTF8.GetBytes(key);

            using (var sha = new SHA256CryptoServiceProvider())
            {
                byte[] keyDataHashed = sha.ComputeHash(keyData);

                using (var provider = new AesCryptoServiceProvider())
                {
                    provider.Mode = CipherMode.ECB;
                    provider.Padding = PaddingMode.PKCS7;
                    provider.Key = keyDataHashed;
                    provider.IV = new byte[16];

                    using (var decryptor = provider.CreateDecryptor(provider.Key, provider.IV))
                    {
                        using (var ms = new MemoryStream(data))
                        {
                            using (var cryptostream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                            {
                                using (BinaryReader sw = new BinaryReader(cryptostream))
                                {
                                    result = sw.ReadToEnd();
                                }
                            }
                        }
                    }
                }
            }

            return Task.FromResult<byte[]>(result);
        }

        public Task<byte[]> Hash(byte[] data)
        {
            using (var provider = new SHA1CryptoServiceProvider())
            {
                return Task.FromResult(provider.ComputeHash(data));
            }
        }
    }

    public static class BinaryReaderExtensions
    {
        public static byte[] ReadToEnd(this BinaryReader reader)
        {
            using (var memoryStream = new MemoryStream())
            {
                byte[] chunk = new byte[4096];
                int bytesRead;
                while ((bytesRead = reader.Read(chunk, 0, chunk.Length)) != 0)
                {
                    memoryStream.Write(chunk, 0, bytesRead);
                }
                return memoryStream.ToArray();
            }
        }
    }
}
