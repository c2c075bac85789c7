namespace VALVOLIX.Agent.ValvoLixServer
{
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    using System;

    /// <summary>
    ///  Интерфейс веб-сервиса для сбора данных с клиентских машин.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ValvoLixServer.IValvoLixAgentInterOp", SessionMode=System.ServiceModel.SessionMode.NotAllowed)]
    public interface IValvoLixAgentInterOp
    {

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IValvoLixAgentInterOp/Send", ReplyAction="http://tempuri.org/IValvoLixAgentInterOp/SendResponse")]
        byte[] Send(byte[] request);
    }
}
