/*
 * Generic envelope that pairs a typed result with a success flag, serialized as result and then
 * success.
 */
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    [DataContract]
    public class CommonResultResponse<T>
    {
        [DataMember(Name = "result", Order = 1)]
        public T Result { get; set; }

        [DataMember(Name = "success", Order = 2)]
        public bool Success { get; set; }
    }
}
