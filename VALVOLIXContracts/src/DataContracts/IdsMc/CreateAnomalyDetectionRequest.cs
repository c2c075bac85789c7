/*
 * Request to create an anomaly detection, with the same fields as AnomalyDetectionResponse minus
 * the id, which comes back in CreateAnomalyDetectionResponse. Here the Order sequence starts at
 * organizationId.
 */
using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    [DataContract]
    public sealed class CreateAnomalyDetectionRequest
    {
        [DataMember(Name = "endTime", Order = 4)]
        public int EndTime { get; set; }

        [DataMember(Name = "method", Order = 2)]
        public int Method { get; set; }

        [DataMember(Name = "organizationId", Order = 1)]
        public Guid OrganizationId { get; set; }

        [DataMember(Name = "sigs", Order = 5)]
        public int[] Sigs { get; set; }

        [DataMember(Name = "startTime", Order = 3)]
        public int StartTime { get; set; }
    }
}
