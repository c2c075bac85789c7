/*
 * Declares decoder offset flags and decoder type values, each on its own bit.
 */
namespace VALVOLIX.Analyzer.DataContracts
{
    using System;

    [Flags]
    public enum DecoderOffsets
    {
        NotDefined = 0x00,
        AfterParent = 0x01,
        AfterPrematch = 0x02,
        AfterRegex = 0x04,
        AfterError = 0x08,
    }

    public enum DecoderTypes
    {
        /// <summary>
        /// Unlike DecoderOffsets, this enum has no [Flags] attribute.
        /// </summary>
        UnKnown = 0,
        Syslog = 0x01,
        Firewall = 0x02,
        Ids = 0x04,
        WebLog = 0x08,
        Squid = 0x10,
        Windows = 0x20,
        HostInfo = 0x40,
        Ossec = 0x80,
    }
}
