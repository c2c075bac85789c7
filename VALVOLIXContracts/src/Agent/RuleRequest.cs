/*
 * Plain request object pairing a Guid Id with an integer rules version.
 */
using System;

namespace VALVOLIX.Contracts.Agent
{
    public class RuleRequest
    {
        public Guid Id { get; set; }

        public int Version { get; set; }
    }
}
