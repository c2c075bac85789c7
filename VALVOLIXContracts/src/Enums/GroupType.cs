/*
 * Group kinds with explicit numbers 0 to 5, so a new kind should take 6.
 */
namespace VALVOLIX.Contracts.Enums
{
    public enum GroupType
    {
        Common          = 0,
        Request		    = 1,
        New			    = 2,
        ViPNetNetwork	= 3,
        ActiveDirectory	= 4,
        AllHosts        = 5,
    }
}
