/*
 * Pairs a HostConfig with a Guid and a string key.
 */
using System;

namespace VALVOLIX.Contracts.Agent
{
    public class ConnectionResponse
    {
        public HostConfig Config { get; set; }

        public Guid Id { get; set; }

        public String Key { get; set; }
    }
}
