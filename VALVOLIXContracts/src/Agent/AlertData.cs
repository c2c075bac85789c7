/*
 * Data contracts for an alert and its details, serialized under one- or two-letter member names,
 * so those wire names, not the property names, must match on both ends. AlertData holds a list of
 * AlertItem, each pairing a count with a journal record identifier.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace VALVOLIX.Contracts.Agent
{
    [DataContract]
    public class AlertData
    {
        [DataMember(Name = "d")]
        public String Description { get; set; }

        [DataMember(Name = "ai")]
        public List<AlertItem> Details { get; set; }

        [DataMember(Name = "l")]
        public Int32 Level { get; set; }

        [DataMember(Name = "i")]
        public String SigId { get; set; }

        [DataMember(Name = "t")]
        public Int32 Total { get; set; }
    }

    /// <summary>
    /// The contract name "ai" is the same string used for the Details member of AlertData.
    /// </summary>
    [DataContract(Name = "ai")]
    public class AlertItem
    {
        /// <summary>
        /// Количество
        /// </summary>
        [DataMember(Name = "c")]
        public Int32 Count { get; set; }

        /// <summary>
        /// Идентификатор записи журнала
        /// </summary>
        [DataMember(Name = "l")]
        public Int32 LogId { get; set; }
    }
}
