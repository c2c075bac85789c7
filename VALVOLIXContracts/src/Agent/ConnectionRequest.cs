/*
 * Plain holder of connection request fields: host name, Guid, login, organization id as a string,
 * OS version and public key.
 */
using System;

namespace VALVOLIX.Contracts.Agent
{
    public class ConnectionRequest
    {
        public String HostName { get; set; }

        public Guid Id { get; set; }

        public String Login { get; set; }

        public String OrganizationId { get; set; }

        public String OsVersion { get; set; }

        public String PublicKey { get; set; }
    }
}
