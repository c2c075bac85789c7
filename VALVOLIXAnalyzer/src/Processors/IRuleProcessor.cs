/*
 * Declares three rule checks, general, file and process, each for one organization and one
 * EventInfo.
 */
using System;
using VALVOLIX.Analyzer.DataContracts;

namespace VALVOLIX.Analyzer.Processors
{
    public interface IRuleProcessor
    {
        void CheckFileRules(Guid organizationId, EventInfo lf);
        void CheckProcessRules(Guid organizationId, EventInfo lf);
        void CheckRules(Guid organizationId, EventInfo lf);
    }
}
