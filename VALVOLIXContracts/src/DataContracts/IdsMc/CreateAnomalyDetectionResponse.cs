/*
 * Carries only the id of a newly created anomaly detection, under the key id.
 */
using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    [DataContract]
    public sealed class CreateAnomalyDetectionResponse
    {
        [DataMember(Name = "id", Order = 1)]
        public Guid Id { get; set; }
    }
}
