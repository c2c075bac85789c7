using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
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
        /// Null when the key or the data does not fit: the data must be whole blocks of the key's
        /// size, each holding a PKCS#1 v1.5 padded payload for this key.
        /// </summary>
        public byte[] Decrypt(string privateKey, byte[] data)
        {
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(privateKey);
                    var key = rsa.ExportParameters(true);
                    var size = key.Modulus.Length;
                    if (data.Length == 0 || data.Length % size != 0) return null;
                    var modulus = ToInteger(key.Modulus);
                    var exponent = ToInteger(key.D);
                    var result = new List<byte>();
                    for (var offset = 0; offset < data.Length; offset += size)
                    {
                        var block = BigInteger.ModPow(ToInteger(data.Skip(offset).Take(size).ToArray()), exponent, modulus)
                            .ToByteArray().Reverse().SkipWhile(x => x == 0).ToArray();
                        // Unpadded: 00 02 <at least 8 nonzero bytes> 00 <payload>; the leading 00 is dropped above.
                        var separator = Array.IndexOf(block, (byte)0);
                        if (block.Length != size - 1 || block[0] != 2 || separator < 9) return null;
                        result.AddRange(block.Skip(separator + 1));
                    }
                    return result.ToArray();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static BigInteger ToInteger(byte[] bigEndian)
        {
            return new BigInteger(bigEndian.Reverse().Concat(new byte[] { 0 }).ToArray());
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
