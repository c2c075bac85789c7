/*
 * Windows and Linux carry short Description strings; Unknown (0) has none.
 */
using System.ComponentModel;

namespace VALVOLIX.Contracts.Enums
{
    public enum RulePlatforms
    {
        Unknown,
        [Description("win")]
        Windows,
        [Description("*nix")]
        Linux
    }
}
