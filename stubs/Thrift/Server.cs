// Stand-in for the synchronous Thrift C# library (namespace Thrift.Server): a server that serves one client at a time.
using Thrift.Protocol;
using Thrift.Transport;

namespace Thrift.Server
{
    public abstract class TServer
    {
        protected readonly TProcessor processor;
        protected readonly TServerTransport serverTransport;
        protected readonly TTransportFactory transportFactory;
        protected readonly TProtocolFactory protocolFactory;

        protected TServer(TProcessor processor, TServerTransport serverTransport, TTransportFactory transportFactory, TProtocolFactory protocolFactory)
        {
            this.processor = processor;
            this.serverTransport = serverTransport;
            this.transportFactory = transportFactory;
            this.protocolFactory = protocolFactory;
        }

        public abstract void Serve();

        public abstract void Stop();
    }

    public class TSimpleServer : TServer
    {
        private volatile bool stopped;

        public TSimpleServer(TProcessor processor, TServerTransport serverTransport, TTransportFactory transportFactory, TProtocolFactory protocolFactory)
            : base(processor, serverTransport, transportFactory, protocolFactory)
        {
        }

        /// <summary>
        /// Serves clients one after another until Stop.
        /// </summary>
        public override void Serve()
        {
            stopped = false;
            serverTransport.Listen();
            while (!stopped)
            {
                TTransport client;
                try
                {
                    client = serverTransport.Accept();
                }
                catch (TTransportException)
                {
                    if (stopped) break;
                    throw;
                }

                using (var transport = transportFactory.GetTransport(client))
                {
                    var protocol = protocolFactory.GetProtocol(transport);
                    try
                    {
                        // Any exception other than a transport or IO error ends Serve here.
                        // Thrift's TSimpleServer logs such an error and goes on to the next
                        // client.
                        while (!stopped && processor.Process(protocol, protocol))
                        {
                        }
                    }
                    catch (TTransportException)
                    {
                        // The client has gone.
                    }
                    catch (System.IO.IOException)
                    {
                        // The client has gone.
                    }
                }
            }
        }

        public override void Stop()
        {
            stopped = true;
            serverTransport.Close();
        }
    }
}
