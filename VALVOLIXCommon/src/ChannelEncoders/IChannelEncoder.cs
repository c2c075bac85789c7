/*
 * Declares wrapping and unwrapping of byte messages that are tagged with a host Guid, with
 * optional encryption.
 */
using System;

namespace VALVOLIX.Common.ChannelEncoders
{
    public interface IChannelEncoder
    {
        byte[] Decode(byte[] data,bool needCrypt, Guid hostId);
        byte[] Encode(Guid hostId, byte[] data, bool needCrypt);
        Guid GetHostId(byte[] data);
    }
}
