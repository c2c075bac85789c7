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

        /// <summary>
        /// Each request goes over a channel of its own: a streamed net.tcp channel carries one
        /// request under Mono.
        /// </summary>
        public byte[] Send(byte[] request)
        {
            var channel = base.ChannelFactory.CreateChannel();
            try
            {
                return channel.Send(request);
            }
            finally
            {
                ((System.ServiceModel.IClientChannel)channel).Close();
            }
        }
    }
}
