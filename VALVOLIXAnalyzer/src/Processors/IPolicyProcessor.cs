/*
 * Declares applying a new audit policy, given the current one.
 */
namespace VALVOLIX.Analyzer.Processors
{
    using VALVOLIX.Contracts.Agent.AuditPolicy;

    public interface IPolicyProcessor
    {
        void Apply(AuditPolicyInfo current, AuditPolicyInfo newPolicy);
    }
}
