/*
 * A WCF contract with one sessionless operation that exchanges an opaque request byte array for a
 * response byte array.
 */
using System.ServiceModel;

namespace VALVOLIX.Contracts.ServiceContracts
{
    [ServiceContract(SessionMode=SessionMode.NotAllowed)]
    public interface IValvoLixAgentInterOp
    {
        [OperationContract]
        byte[] Send(byte[] request);
    }
}
