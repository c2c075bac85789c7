/*
 * Flags for success and failure; both gives 3, neither gives 0.
 */
using System;

namespace VALVOLIX.Contracts.Enums
{
    [Flags]
    public enum AuditPolicyInformationType
    {
        None    = 0,
        Success = 1,
        Failure = 2
    }
}
