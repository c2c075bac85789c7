/*
 * Declares key-pair creation as two strings, plus byte encryption with a public key and decryption
 * with a private key.
 */
using System;

namespace VALVOLIX.Common.Keys
{
    public interface IAsymmetricKeyManager
    {
        Tuple<string, string> CreateKeyPair();
        byte[] Decrypt(string privateKey, byte[] data);
        byte[] Encrypt(string publicKey, byte[] data);
    }
}
