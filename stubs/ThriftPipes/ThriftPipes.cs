// Stand-in for ThriftPipes: a Thrift server transport on a named pipe whose access rules come from SecurePipeFactory.
using System;
using System.IO;
using System.IO.Pipes;
using Thrift.Transport;

namespace ThriftPipes
{
    public class SecurePipeFactory
    {
        private readonly PipeSecurity security = new PipeSecurity();

        public void AddRule(PipeAccessRule rule)
        {
            security.AddAccessRule(rule);
        }

        /// <summary>
        /// A new server end of the pipe; where the platform cannot set access rules on pipes, they
        /// are left out.
        /// </summary>
        public NamedPipeServerStream Create(string pipeName)
        {
            try
            {
                return new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte, PipeOptions.None, 0, 0, security);
            }
            catch (Exception ex) when (ex is NotImplementedException || ex is PlatformNotSupportedException)
            {
                return new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
            }
        }
    }

    public class SecurePipeServer : TServerTransport
    {
        private readonly string pipeName;
        private readonly SecurePipeFactory factory;
        private NamedPipeServerStream waiting;
        private volatile bool closed;

        public SecurePipeServer(string pipeName, SecurePipeFactory factory)
        {
            this.pipeName = pipeName;
            this.factory = factory;
        }

        public override void Listen()
        {
            closed = false;
        }

        public override TTransport Accept()
        {
            if (closed) throw new TTransportException(TTransportException.ExceptionType.Interrupted, "Pipe server is closed");
            waiting = factory.Create(pipeName);
            try
            {
                // Waits in steps so that Close can end the wait.
                var connection = waiting.WaitForConnectionAsync();
                while (!connection.Wait(200))
                {
                    if (closed) throw new TTransportException(TTransportException.ExceptionType.Interrupted, "Pipe server is closed");
                }
            }
            catch (AggregateException ex)
            {
                throw new TTransportException(TTransportException.ExceptionType.Interrupted, ex.InnerException.Message);
            }
            var connected = waiting;
            waiting = null;
            return new TStreamTransport(connected);
        }

        public override void Close()
        {
            closed = true;
            waiting?.Dispose();
        }
    }
}
