/*
 * Holds one CEF event record: alert and log payloads, the source host's id, IP and MAC, a
 * timestamp, a category and name, and an anomaly flag.
 */
namespace VALVOLIX.Contracts.DataContracts
{
    using Contracts.Agent;
    using System;

    public class CefMessage
    {
        #region Properties

        public AlertData Alert { get; set; }

        public string Category { get; set; }

        public DateTime DateTimeOffset { get; set; }

        public string HostId { get; set; }

        public string Ip { get; set; }

        public LogItem Log { get; set; }

        public string Name { get; set; }

        public bool IsAnomaly { get; set; }

        public long Id { get; set; }

        public string Mac { get; set; }

        #endregion

        public override string ToString()
        {
            // Only IP, timestamp and name go into the text, and the timestamp uses the current
            // culture's format; a null Ip or Name leaves an empty part between the commas.
            return $"{Ip}, {DateTimeOffset}, {Name}";
        }
    }
}
