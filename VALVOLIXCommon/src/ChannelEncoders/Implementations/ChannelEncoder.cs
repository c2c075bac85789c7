/*
 * Frames a byte payload for one host. Encode encrypts the payload with the key that the provider
 * returns for the host Guid, gzips the ciphertext and puts the Guid's 16 raw bytes in front.
 * Decode reverses these steps. GetHostId reads only that prefix, so a receiver can find the sender
 * before choosing the Guid to pass to Decode.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using VALVOLIX.Common.Keys;
using Unity;

namespace VALVOLIX.Common.ChannelEncoders.Implementations
{
    public class ChannelEncoder : IChannelEncoder
    {
        [Dependency]
        public IHostKeyProvider HostKeyProvider { get; set; }

        [Dependency]
        public IKeyManager KeyManager { get; set; }

        public byte[] Decode(byte[] data, bool needCrypt, Guid hostId)
        {
            var hostIdSize = Guid.Empty.ToByteArray().Length;
            var hostIdBuffer = data.Take(hostIdSize).ToArray();
            byte[] notZippedData;
            using (var zipStream = new MemoryStream(data.Skip(hostIdBuffer.Length).ToArray()))
            {
                using (var sourceStream = new GZipStream(zipStream, CompressionMode.Decompress))
                {
                    using (var targetStream = new MemoryStream())
                    {
                        sourceStream.CopyTo(targetStream);
                        notZippedData = targetStream.ToArray();
                    }
                }
            }
            
            // The key is chosen from the hostId argument, and the Guid prefix inside data is not
            // compared with it.
            return KeyManager.Decrypt(notZippedData, HostKeyProvider.GetById(hostId,needCrypt), needCrypt);
        }

        public byte[] Encode(Guid hostId, byte[] data, bool needCrypt)
        {
            var hostIdBuffer = hostId.ToByteArray();
            var encryptedStream = new MemoryStream(KeyManager.Encrypt(data, HostKeyProvider.GetById(hostId,needCrypt), needCrypt));
            var zippedBuffer = new MemoryStream();
            // Disposing the GZipStream writes the gzip trailer into zippedBuffer.
            // MemoryStream.ToArray still works after that close, so it is called after the block.
            using (var zipStream = new GZipStream(zippedBuffer, CompressionMode.Compress))
            {
                encryptedStream.CopyTo(zipStream);
            }

            var zippedData = zippedBuffer.ToArray();
            // A message is 16 Guid bytes followed by the compressed bytes, so 40 compressed bytes
            // give a 56-byte result.
            var result = new byte[hostIdBuffer.Length + zippedData.Length];
            hostIdBuffer.CopyTo(result, 0);
            zippedData.CopyTo(result, hostIdBuffer.Length);
            return result;
        }

        public Guid GetHostId(byte[] data)
        {
            // If data is shorter than 16 bytes, Take returns too few bytes and the Guid
            // constructor throws.
            var hostIdSize = Guid.Empty.ToByteArray().Length;
            var hostIdData = data.Take(hostIdSize).ToArray();
            return new Guid(hostIdData);
        }
    }
}
