/*
 * Converts host configuration, host state and text requests to and from byte messages. In each
 * message the first byte names the kind and the remaining bytes are text in DataEncoding.
 * Configuration and state travel as DataContract JSON, and each has one serializer that is reused
 * for the encoder's lifetime. Text requests carry the string unchanged. A decoder returns null
 * when the first byte names another kind, so the same bytes can be offered to several decoders in
 * turn.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using VALVOLIX.Contracts.Agent;
using VALVOLIX.Contracts.Constants;

namespace VALVOLIX.Common.ChannelEncoders.Implementations
{
    public class HostDataEncoder : IHostDataEncoder
    {
        private readonly DataContractJsonSerializer hostConfigSerializer = new DataContractJsonSerializer(typeof(HostConfig));

        private readonly DataContractJsonSerializer hostDataSerializer = new DataContractJsonSerializer(typeof(HostData));

        public HostConfig DecodeHostConfig(byte[] data)
        {
            return DoDecode(hostConfigSerializer, HostMessageTypes.Config, data) as HostConfig;
        }

        public HostData DecodeHostData(byte[] data)
        {
            return DoDecode(hostDataSerializer, HostMessageTypes.State, data) as HostData;
        }

        public string DecodeTextRequest(byte[] data)
        {
            // An empty array throws when data[0] is read, while a wrong tag gives null instead.
            if (data[0] != (byte)HostMessageTypes.Rules)
            {
                return null;
            }

            var buffer = data.Skip(1).ToArray();
            return EncodingConstants.DataEncoding.GetString(buffer);
        }

        public byte[] EncodeHostConfig(HostConfig hostConfig)
        {
            return DoEncode(hostConfigSerializer, HostMessageTypes.Config, hostConfig);
        }

        public byte[] EncodeHostData(HostData hostData)
        {
            return DoEncode(hostDataSerializer, HostMessageTypes.State, hostData);
        }

        public byte[] EncodeTextRequest(string textRequest)
        {
            var encodedData = EncodingConstants.DataEncoding.GetBytes(textRequest);
            // Byte 0 holds the Rules tag, so a string that encodes to 5 bytes yields a 6-byte
            // message.
            var result = new byte[1 + encodedData.Length];
            result[0] = (byte)HostMessageTypes.Rules;
            encodedData.CopyTo(result, 1);
            return result;
        }

        private static object DoDecode(XmlObjectSerializer serializer, HostMessageTypes messageType, byte[] data)
        {
            if (data[0] != (byte)messageType)
            {
                return null;
            }

            // NUL characters after the tag become spaces. JSON accepts whitespace around values,
            // so NUL padding still parses, but NULs inside string values come out as spaces.
            var chars = EncodingConstants.DataEncoding.GetChars(data.Skip(1).ToArray())
                .Select(x => x == 0 ? ' ' : x).ToArray();
            using (var memoryStream = new MemoryStream())
            {
                // The characters are re-encoded with StreamWriter's default UTF-8, which the JSON
                // serializer reads whatever DataEncoding is.
                using (var streamWriter = new StreamWriter(memoryStream))
                {
                    streamWriter.Write(chars);
                    streamWriter.Flush();
                    // Without the Flush and the rewind, ReadObject would read from the end of an
                    // unflushed stream.
                    memoryStream.Position = 0;
                    return serializer.ReadObject(memoryStream);
                }
            }
        }

        private static byte[] DoEncode(XmlObjectSerializer serializer, HostMessageTypes messageType, object data)
        {
            using (var memoryStream = new MemoryStream())
            {
                // The serializer writes UTF-8 JSON. It is read back as a string so that it can be
                // re-encoded in DataEncoding, the form DoDecode expects after the tag.
                serializer.WriteObject(memoryStream, data);
                memoryStream.Position = 0;
                using (var streamReader = new StreamReader(memoryStream))
                {
                    var message = streamReader.ReadToEnd();
                    var encodedData = EncodingConstants.DataEncoding.GetBytes(message);
                    var result = new byte[1 + encodedData.Length];
                    result[0] = (byte)messageType;
                    encodedData.CopyTo(result, 1);
                    return result;
                }
            }
        }
    }
}
