/*
 * Serializable log entry under the contract name "li", pairing an integer Id with its text.
 */
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.Agent
{
    [DataContract(Name = "li")]
    public class LogItem
    {
        [DataMember(Name = "i")]
        public int Id { get; set; }

        [DataMember(Name = "l")]
        public string Log { get; set; }
    }
}
