/*
 * Flags for license validation failures, one bit each, so several combine, e.g. NotStartedError |
 * ExpiredError = 6.
 */
using System;

namespace VALVOLIX.Contracts.Enums
{
    [Flags]
    public enum LicenseValidationErrors
    {
        None                     = 0,
        ComputerCodeChangedError = 1,
        NotStartedError          = 2,
        ExpiredError             = 4,
        VersionInvalidError      = 8,
        UnknownError             = 16
    }
}
