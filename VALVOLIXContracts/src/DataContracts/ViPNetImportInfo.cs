/*
 * Host id, IP address and user name for one imported host entry.
 */
using System;

namespace VALVOLIX.Contracts.DataContracts
{
    public class ViPNetImportInfo
    {
        public Guid HostId { get; set; }

        public string IpAddress { get; set; }

        public string UserName { get; set; }
    }
}
