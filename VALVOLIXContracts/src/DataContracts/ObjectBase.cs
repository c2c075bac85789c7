/*
 * Empty common base class for the configuration and settings types; it declares no members.
 */
namespace VALVOLIX.Contracts.DataContracts
{
    public class ObjectBase
    {
    }
}
