/*
 * Data contract for a network alert whose members serialize under short names "c", "p", "l", "sid"
 * and "t".
 */
using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.Agent
{
    [DataContract]
    public class NetAlertData
    {
        [DataMember(Name = "c")]
        public String Classification { get; set; }

        /// <summary>
        /// Details travels under "p", a name not taken from the property name.
        /// </summary>
        [DataMember(Name = "p")]
        public String Details { get; set; }

        [DataMember(Name = "l")]
        public Int32 Level { get; set; }

        [DataMember(Name = "sid")]
        public Int32 Sid { get; set; }

        [DataMember(Name = "t")]
        public String Title { get; set; }
    }
}
