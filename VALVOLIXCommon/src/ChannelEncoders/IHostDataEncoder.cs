/*
 * Declares conversion in both directions between byte messages and three kinds of content: host
 * configuration, host state and text requests.
 */
using VALVOLIX.Contracts.Agent;

namespace VALVOLIX.Common.ChannelEncoders
{
    public interface IHostDataEncoder
    {
        HostConfig DecodeHostConfig(byte[] data);
        HostData DecodeHostData(byte[] data);
        string DecodeTextRequest(byte[] data);
        byte[] EncodeHostConfig(HostConfig hostData);
        byte[] EncodeHostData(HostData hostData);
        byte[] EncodeTextRequest(string rulesSetVersion);
    }
}
