/*
 * Exposes an organization id as a public static field that any code may reassign.
 */
using System;

namespace VALVOLIX.Analyzer.Constants
{
    public static class AgentConstants
    {
        public static Guid OrganizationId = Guid.Empty;
    }
}
