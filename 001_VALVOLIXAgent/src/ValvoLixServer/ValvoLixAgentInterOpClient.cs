namespace VALVOLIX.Agent.ValvoLixServer
{
    /// <summary>
    ///  Клиент веб-сервиса для сбора данных с клиентских машин.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ValvoLixAgentInterOpClient : System.ServiceModel.ClientBase<IValvoLixAgentInterOp>, IValvoLixAgentInterOp
    {
        public ValvoLixAgentInterOpClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public byte[] Send(byte[] request)
        {
            return base.Channel.Send(request);
        }
    }
}
