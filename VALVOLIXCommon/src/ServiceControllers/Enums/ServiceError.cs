/*
 * Four ordered levels, from 0 for Ignore up to 3 for Critical.
 */
namespace VALVOLIX.Common.ServiceControllers.Enums
{
    public enum ServiceError
    {
        Ignore = 0x00000000,
        Normal = 0x00000001,
        Severe = 0x00000002,
        Critical = 0x00000003
    }
}
