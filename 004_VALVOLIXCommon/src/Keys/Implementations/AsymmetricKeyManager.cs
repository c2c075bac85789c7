using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace VALVOLIX.Common.Keys.Implementations
{
    /// <summary>
    /// RSA (1024 бит, PKCS#1 v1.5) с ключами в XML-виде. Данные длиннее одного блока шифруются поблочно.
    /// </summary>
    public class AsymmetricKeyManager : IAsymmetricKeyManager
    {
        private const int KeySize = 1024;
        private const int PaddingSize = 11;

        /// <summary>
        /// Public key first, private key second.
        /// </summary>
        public Tuple<string, string> CreateKeyPair()
        {
            using (var rsa = new RSACryptoServiceProvider(KeySize))
            {
                return Tuple.Create(rsa.ToXmlString(false), rsa.ToXmlString(true));
            }
        }

        /// <summary>
        /// Null when the key or the data does not fit: the data must be whole blocks of the key's size.
        /// </summary>
        public byte[] Decrypt(string privateKey, byte[] data)
        {
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(privateKey);
                    if (data.Length == 0 || data.Length % (rsa.KeySize / 8) != 0) return null;
                    return Transform(data, rsa.KeySize / 8, block => rsa.Decrypt(block, false));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public byte[] Encrypt(string publicKey, byte[] data)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKey);
                return Transform(data, rsa.KeySize / 8 - PaddingSize, block => rsa.Encrypt(block, false));
            }
        }

        private static byte[] Transform(byte[] data, int blockSize, Func<byte[], byte[]> transform)
        {
            var result = new List<byte>();
            for (var offset = 0; offset < data.Length; offset += blockSize)
            {
                result.AddRange(transform(data.Skip(offset).Take(blockSize).ToArray()));
            }
            return result.ToArray();
        }
    }
}
