/*
 * Declares creating a host key from a Guid, getting the Guid back from a key, and keyed byte
 * encryption and decryption.
 */
using System;

namespace VALVOLIX.Common.Keys
{
    public interface IKeyManager
    {
        string CreateHostKey(Guid id, bool needCrypt);

        byte[] Decrypt(byte[] data, string key, bool needCrypt);

        byte[] Encrypt(byte[] data, string key, bool needCrypt);

        Guid GetId(string hostKey);
    }
}
