/*
 * Data contract for an anomaly detection record read from the IdsMc side. DataMember names set the
 * wire keys, and Order fixes the sequence: id, organizationId, method, startTime, endTime, sigs.
 */
using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    [DataContract]
    public sealed class AnomalyDetectionResponse
    {
        [DataMember(Name = "endTime", Order = 5)]
        public int EndTime { get; set; }

        [DataMember(Name = "id", Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Name = "method", Order = 3)]
        public int Method { get; set; }

        [DataMember(Name = "organizationId", Order = 2)]
        public Guid OrganizationId { get; set; }

        /// <summary>
        /// When the sigs key is absent from the input, this stays null after deserialization.
        /// </summary>
        [DataMember(Name = "sigs", Order = 6)]
        public int[] Sigs { get; set; }

        [DataMember(Name = "startTime", Order = 4)]
        public int StartTime { get; set; }
    }
}
