/*
 * Groups a HostData value with a date and an IP string.
 */
using System;

namespace VALVOLIX.Contracts.Agent
{
    public class HostStateCacheItem
    {
        public DateTime Date { get; set; }

        public HostData HostData { get; set; }

        public String Ip { get; set; }
    }
}
