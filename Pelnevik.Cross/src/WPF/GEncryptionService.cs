/*
 * Encrypts and decrypts byte arrays under a password string, and hashes bytes, all synchronously
 * behind completed Tasks. Encrypt derives an AES key and an HMAC key from the password and a fresh
 * salt, encrypts in CBC mode and appends a tag over the whole output. Decrypt recognises that
 * layout by its length and leading byte, checks the tag and then reverses the steps, or falls back
 * to the older unsalted ECB form. Decrypt collects its plaintext with the ReadToEnd extension on
 * BinaryReader.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Pelnevik.Cross.WPF
{
    public class GEncryptionService : IEncryptionService, IService
    {
        // Encrypt writes the version byte, a salt, an IV, the CBC ciphertext and an HMAC of all of
        // them. Data written before is whole ECB blocks under an unsalted SHA-256 key: its length is
        // never a block and one byte, so Decrypt still reads it as before.
        private const byte Version = 1;
        /// <summary>
        /// PBKDF2 round count shared by Encrypt and Decrypt; salted data verifies only if both use
        /// the same value.
        /// </summary>
        private const int Iterations = 600000;

        public Task<byte[]> Encrypt(byte[] data, string key)
        {
            byte[] encrypted;
            byte[] keyData = Encoding.UTF8.GetBytes(key);
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            // The 64 derived bytes are split: bytes 0–31 become the AES-256 key and bytes 32–63
            // the HMAC-SHA256 key, the same split Decrypt uses.
            byte[] keys = Rfc2898DeriveBytes.Pbkdf2(keyData, salt, Iterations, HashAlgorithmName.SHA256, 64);

            using (var hmac = new HMACSHA256(keys[32..]))
            {
                byte[] keyDataHashed = keys[..32];

                using (var provider = new AesCryptoServiceProvider())
                {
                    provider.Mode = CipherMode.CBC;
                    provider.Padding = PaddingMode.PKCS7;
                    provider.Key = keyDataHashed;
                    // A new random IV for each call, stored in the output so Decrypt can read it
                    // back.
                    provider.IV = RandomNumberGenerator.GetBytes(16);

                    using (var encryptor = provider.CreateEncryptor(provider.Key, provider.IV))
                    {
                        using (var ms = new MemoryStream())
                        {
                            // The header is written before the CryptoStream wraps ms, so it stays
                            // plaintext: 1 version byte, 16 salt bytes, 16 IV bytes.
                            ms.WriteByte(Version);
                            ms.Write(salt);
                            ms.Write(provider.IV);
                            using (var cryptostream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                            {
                                using (BinaryWriter writer = new BinaryWriter(cryptostream))
                                {
                                    // BinaryWriter.Write(byte[]) writes the raw bytes with no
                                    // length prefix, so Decrypt gets back exactly the input.
                                    writer.Write(data);
                                }
                            }

                            // Read only after the CryptoStream is disposed, because disposing it
                            // writes the final padded block; reading earlier would lose that
                            // block.
                            encrypted = ms.ToArray();
                        }
                    }
                }
                // The 32-byte tag covers header and ciphertext. For example, 20 input bytes pad to
                // 32, giving 1+16+16+32+32 = 97 bytes, and 97 % 16 == 1 is what Decrypt tests for.
                encrypted = encrypted.Concat(hmac.ComputeHash(encrypted)).ToArray();
            }

            return Task.FromResult<byte[]>(encrypted);
        }

        public Task<byte[]> Decrypt(byte[] data, string key)
        {
            byte[] result;
            byte[] keyData = Encoding.UTF8.GetBytes(key);
            // Every salted output is 65 + 16n bytes, so its length % 16 is 1, while legacy output
            // is whole 16-byte blocks. Data with that length but another first byte takes the
            // legacy path.
            bool salted = data.Length % 16 == 1 && data[0] == Version;

            using (var sha = new SHA256CryptoServiceProvider())
            {
                // Legacy key: SHA-256 of the UTF-8 password, replaced below for salted data.
                byte[] keyDataHashed = sha.ComputeHash(keyData);
                // ECB ignores the IV, so the legacy path keeps this zero array.
                byte[] iv = new byte[16];
                if (salted)
                {
                    byte[] keys = Rfc2898DeriveBytes.Pbkdf2(keyData, data[1..17], Iterations, HashAlgorithmName.SHA256, 64);
                    // The tag is checked before any decryption, over everything but the last 32
                    // bytes, with a comparison whose time does not depend on where the bytes
                    // differ. A wrong password also fails here, since it changes the HMAC key.
                    if (!CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(keys[32..], data[..^32]), data[^32..]))
                    {
                        throw new CryptographicException("The key is wrong or the data was changed.");
                    }
                    keyDataHashed = keys[..32];
                    iv = data[17..33];
                    // Layout offsets: salt at 1..17, IV at 17..33, ciphertext from 33 up to the
                    // 32-byte tag.
                    data = data[33..^32];
                }

                using (var provider = new AesCryptoServiceProvider())
                {
                    provider.Mode = salted ? CipherMode.CBC : CipherMode.ECB;
                    provider.Padding = PaddingMode.PKCS7;
                    provider.Key = keyDataHashed;
                    provider.IV = iv;

                    using (var decryptor = provider.CreateDecryptor(provider.Key, provider.IV))
                    {
                        using (var ms = new MemoryStream(data))
                        {
                            using (var cryptostream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                            {
                                using (BinaryReader reader = new BinaryReader(cryptostream))
                                {
                                    // ReadToEnd pulls the plaintext through the CryptoStream,
                                    // which strips the PKCS7 padding.
                                    result = reader.ReadToEnd();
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
            // SHA-1 digest of the data, always 20 bytes, returned as a completed Task.
            using (var provider = new SHA1CryptoServiceProvider())
            {
                return Task.FromResult(provider.ComputeHash(data));
            }
        }
    }

    public static class BinaryReaderExtensions
    {
        /// <summary>
        /// Reads 4096-byte chunks until Read returns 0 and joins them; an empty stream gives an
        /// empty array.
        /// </summary>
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
