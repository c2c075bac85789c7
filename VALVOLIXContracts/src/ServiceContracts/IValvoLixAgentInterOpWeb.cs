/*
 * HTTP endpoints: POST /Connect takes a JSON ConnectionRequest, GET /Rules reads agentId and
 * version as strings from the query, and POST /State takes JSON HostData. Each returns a raw
 * Stream, so the implementation writes the response body itself, and the ResponseFormat setting
 * does not format it.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using VALVOLIX.Contracts.Agent;

namespace VALVOLIX.Contracts.ServiceContracts
{
    [ServiceContract]
    public interface IValvoLixAgentInterOpWeb
    {
        [OperationContract]
        [WebInvoke(Method = "POST", 
                   RequestFormat  = WebMessageFormat.Json, 
                   ResponseFormat = WebMessageFormat.Json, 
                   UriTemplate = "/Connect")]
        Stream Connect(ConnectionRequest request);

        [OperationContract]
        [WebGet(UriTemplate = "/Rules?agentid={agentId}&version={version}")]
        Stream GetRules(string agentId, string version);

        [OperationContract]
        [WebInvoke(Method = "POST",
                   RequestFormat  = WebMessageFormat.Json,
                   ResponseFormat = WebMessageFormat.Json,
                   UriTemplate = "/State")]
        Stream SendState(HostData hostData);
    }
}
