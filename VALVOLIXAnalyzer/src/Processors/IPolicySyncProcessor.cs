/*
 * Declares checking the current audit policy settings, with a bool result.
 */
using VALVOLIX.Contracts.Agent.AuditPolicy;

namespace VALVOLIX.Analyzer.Processors
{
    public interface IPolicySyncProcessor
    {
        bool IsChanged(AuditPolicyInfo currentSettings);
    }
}
