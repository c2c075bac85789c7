namespace VALVOLIX.Agent.Plus.Implementations
{
    using VALVOLIX.Agent.Watcher;
    using VALVOLIX.Common.Threads;
    using VALVOLIX.Common.Threads.Implementations;
    using VALVOLIX.Common.UnityUtils;
    using VALVOLIX.Contracts.Agent;

    using Unity;
    using VALVOLIX.Agent.Settings;

    using NLog;

    using VALVOLIX.Common.Helpers;

    using Thrift.Transport;
    using Thrift.Server;
    using Thrift.Protocol;

    using ThriftPipes;

    using System.Security.Principal;
    using System.Security.AccessControl;
    using System.IO.Pipes;

    using ValvoLix.Agent.DpiSubsystem;

    using VALVOLIX.Agent.Plus.Server;
    using ValvoLix.Agent.AntivirusWatcher;

    /// <summary>
    /// Класс серверного потока, в котором происходит принятие и отправка сообщений (правил и лога).
    /// </summary>
    public class ClientPlusServer : ThreadBase
    {
        private readonly Logger log = LogManager.GetLogger(typeof(ClientPlusServer).ToString());

        private TServer server;

        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        protected override void DoInit() { }

        /// <summary>
        /// Stopping the server makes the blocking Serve call in DoStart return.
        /// </summary>
        protected override void DoStop()
        {
            try
            {
                log.Info("Stop the Server...");
                server.Stop();
            }
            catch (System.Exception e)
            {
                log.Error(e);
            }
        }

        /// <summary>
        /// Serve blocks until the server stops, so one DoWork call spans the server's whole life.
        /// False comes back only when setup or serving throws.
        /// </summary>
        protected override bool DoWork()
        {
            return DoStart();
        }

        private bool DoStart()
        {
            try
            {
                // The handlers are created with new and then built up, so the container fills
                // their [Dependency] properties.
                var handler = ServiceContainer.BuildUp(new ClientPolicyHandler());
                var processor = new DpiSubsystem.Processor(handler);

                var handlerAV = ServiceContainer.BuildUp(new AntivirusWatcherHandler());
                var processorAV = new AntivirusWatcher.Processor(handlerAV);

                // Both services share one pipe. The names registered here must match the service
                // names clients use with the multiplexed protocol.
                var multiplexedProcessor = new TMultiplexedProcessor();
                multiplexedProcessor.RegisterProcessor("DpiSubsystem", processor);
                multiplexedProcessor.RegisterProcessor("AntivirusWatcher", processorAV);

                // Strict read and write, so both sides send and expect the version header.
                TProtocolFactory protocolFactory = new TBinaryProtocol.Factory(true, true);

                SecurePipeFactory pipeFactory = new SecurePipeFactory();
                // Only the LocalSystem account is granted read/write access to the pipe.
                var systemRule = new PipeAccessRule(
                    new SecurityIdentifier(
                        WellKnownSidType.LocalSystemSid,
                        null), PipeAccessRights.ReadWrite, AccessControlType.Allow);
                pipeFactory.AddRule(systemRule);

                TServerTransport serverTransport = new SecurePipeServer("veldeto-valvolix-iplirctrl-transport", pipeFactory);
                // Clients must also use framed transport, or messages will not parse.
                TTransportFactory transportFactory = new TFramedTransport.Factory();

                server = new TSimpleServer(multiplexedProcessor, serverTransport, transportFactory, protocolFactory);

                log.Info("Starting the VipNet Client Server...");
                server.Serve();
            }
            catch (System.Exception exc)
            {
                // Only the stack trace is logged, not the exception message.
                log.Error(exc.StackTrace);
                return false;
            }

            return true;
        }
    }
}
