/*
 * Byte-sized codes for host message kinds; values 4, 5 and 7 are unassigned.
 */
namespace VALVOLIX.Contracts.Agent
{
    public enum HostMessageTypes : byte
    {
        Unknown = 0x00,
        State = 0x01,
        Rules = 0x02,
        Config = 0x03,
        Error = 0x06,
        Connection = 0x08
    }
}
