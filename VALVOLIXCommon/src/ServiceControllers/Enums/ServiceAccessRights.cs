/*
 * Combinable access-right flags. AllAccess ORs StandardRightsRequired with the nine rights from
 * QueryConfig to UserDefinedControl, which gives 0xF01FF.
 */
using System;

namespace VALVOLIX.Common.ServiceControllers.Enums
{
    [Flags]
    public enum ServiceAccessRights
    {
        QueryConfig = 0x00001,
        ChangeConfig = 0x00002,
        QueryStatus = 0x00004,
        EnumerateDependants = 0x00008,
        Start = 0x00010,
        Stop = 0x00020,
        PauseContinue = 0x00040,
        Interrogate = 0x00080,
        UserDefinedControl = 0x00100,
        /// <summary>
        /// Delete's bit 0x10000 lies inside StandardRightsRequired (0xF0000), so AllAccess includes
        /// it without naming it.
        /// </summary>
        Delete = 0x10000,
        StandardRightsRequired = 0xF0000,
        AllAccess = StandardRightsRequired | QueryConfig | ChangeConfig | QueryStatus | EnumerateDependants |
                    Start | Stop | PauseContinue | Interrogate | UserDefinedControl,
    }
}
