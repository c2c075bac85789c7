using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace VALVOLIX.Common.Keys.Implementations
{
    /// <summary>
    /// Ключ хоста: Base64 от идентификатора хоста (16 байт) и симметричного ключа AES-256 (32 байта).
    /// Данные шифруются AES-CBC, вектор инициализации идёт перед шифротекстом.
    /// </summary>
    public class KeyManager : IKeyManager
    {
        private const int IdSize = 16;
        private const int SecretSize = 32;

        public string CreateHostKey(Guid id, bool needCrypt)
        {
            var secret = new byte[SecretSize];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(secret);
            }
            // Base64 of 16 + 32 = 48 bytes, which is always 64 characters.
            return Convert.ToBase64String(id.ToByteArray().Concat(secret).ToArray());
        }

        public byte[] Decrypt(byte[] data, string key, bool needCrypt)
        {
            // With needCrypt false the data is returned as it is, and the key is never parsed.
            if (!needCrypt) return data;
            using (var aes = CreateAes(key))
            {
                // The first 16 bytes (AES block size of 128 bits divided by 8) are the IV written
                // by Encrypt.
                aes.IV = data.Take(aes.BlockSize / 8).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    var cipher = data.Skip(aes.IV.Length).ToArray();
                    // A wrong key or damaged data usually fails the padding check and throws
                    // CryptographicException.
                    return decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
                }
            }
        }

        public byte[] Encrypt(byte[] data, string key, bool needCrypt)
        {
            if (!needCrypt) return data;
            using (var aes = CreateAes(key))
            {
                // A fresh IV per call means equal plaintexts encrypt differently. The output is a
                // 16-byte IV plus padded ciphertext, so 20 bytes in give 16 + 32 = 48 bytes out.
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    return aes.IV.Concat(encryptor.TransformFinalBlock(data, 0, data.Length)).ToArray();
                }
            }
        }

        /// <summary>
        /// Guid.Empty for an empty key or a text that is not a host key.
        /// </summary>
        public Guid GetId(string hostKey)
        {
            var bytes = Parse(hostKey);
            return bytes == null ? Guid.Empty : new Guid(bytes.Take(IdSize).ToArray());
        }

        private static byte[] Parse(string hostKey)
        {
            try
            {
                var bytes = Convert.FromBase64String(hostKey ?? string.Empty);
                // Only exactly 48 decoded bytes count as a host key; any other length or invalid
                // Base64 gives null.
                return bytes.Length == IdSize + SecretSize ? bytes : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static Aes CreateAes(string key)
        {
            var bytes = Parse(key);
            if (bytes == null) throw new CryptographicException("Invalid host key.");
            var aes = Aes.Create();
            // The AES key is bytes 16 to 47; the leading 16 bytes are the host id.
            aes.Key = bytes.Skip(IdSize).ToArray();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }
    }
}
