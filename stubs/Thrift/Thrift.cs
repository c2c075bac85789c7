// Stand-in for the synchronous Thrift C# library (namespaces Thrift, Thrift.Protocol, Thrift.Collections): exceptions, processors and the multiplexed processor.
using System;
using System.Collections.Generic;
using Thrift.Protocol;
using Thrift.Transport;

namespace Thrift
{
    public class TException : Exception
    {
        public TException()
        {
        }

        public TException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// An error sent in place of a reply: struct { 1: string message, 2: i32 type }.
    /// </summary>
    public class TApplicationException : TException
    {
        /// <summary>
        /// Thrift also defines InvalidTransform, InvalidProtocol and UnsupportedClientType. This
        /// stub stops at ProtocolError.
        /// </summary>
        public enum ExceptionType
        {
            Unknown = 0,
            UnknownMethod = 1,
            InvalidMessageType = 2,
            WrongMethodName = 3,
            BadSequenceID = 4,
            MissingResult = 5,
            InternalError = 6,
            ProtocolError = 7
        }

        public TApplicationException(ExceptionType type, string message) : base(message)
        {
            Type = type;
        }

        public ExceptionType Type { get; private set; }

        public static TApplicationException Read(TProtocol iprot)
        {
            string message = null;
            var type = ExceptionType.Unknown;
            iprot.ReadStructBegin();
            while (true)
            {
                var field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop) break;
                if (field.ID == 1 && field.Type == TType.String) message = iprot.ReadString();
                else if (field.ID == 2 && field.Type == TType.I32) type = (ExceptionType)iprot.ReadI32();
                else TProtocolUtil.Skip(iprot, field.Type);
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            return new TApplicationException(type, message);
        }

        public void Write(TProtocol oprot)
        {
            oprot.WriteStructBegin(new TStruct("TApplicationException"));
            if (!string.IsNullOrEmpty(Message))
            {
                oprot.WriteFieldBegin(new TField("message", TType.String, 1));
                oprot.WriteString(Message);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldBegin(new TField("type", TType.I32, 2));
            oprot.WriteI32((int)Type);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }
    }

    public interface TProcessor
    {
        /// <summary>
        /// Handles one message; false when the peer has gone.
        /// </summary>
        bool Process(TProtocol iprot, TProtocol oprot);
    }

}

namespace Thrift.Protocol
{
    /// <summary>
    /// Serves several services on one transport: a call named "Service:method" goes to the
    /// processor registered for Service, which sees the plain method name.
    /// </summary>
    public class TMultiplexedProcessor : TProcessor
    {
        private readonly Dictionary<string, TProcessor> processors = new Dictionary<string, TProcessor>();

        public void RegisterProcessor(string serviceName, TProcessor processor)
        {
            processors[serviceName] = processor;
        }

        public bool Process(TProtocol iprot, TProtocol oprot)
        {
            TMessage message;
            try
            {
                message = iprot.ReadMessageBegin();
            }
            catch (TTransportException)
            {
                return false;
            }

            var separator = message.Name.IndexOf(TMultiplexedProtocol.Separator, StringComparison.Ordinal);
            TProcessor processor = null;
            // For an unknown service or a name without a separator, Thrift answers InvalidProtocol
            // and returns false. This stub answers WrongMethodName, returns true, and also accepts
            // messages that are not calls.
            if (separator < 0 || !processors.TryGetValue(message.Name.Substring(0, separator), out processor))
            {
                TProtocolUtil.Skip(iprot, TType.Struct);
                iprot.ReadMessageEnd();
                oprot.WriteMessageBegin(new TMessage(message.Name, TMessageType.Exception, message.SeqID));
                new TApplicationException(TApplicationException.ExceptionType.WrongMethodName, "Unknown service in " + message.Name).Write(oprot);
                oprot.WriteMessageEnd();
                oprot.Transport.Flush();
                return true;
            }

            var plain = new TMessage(message.Name.Substring(separator + 1), message.Type, message.SeqID);
            return processor.Process(new StoredMessageProtocol(iprot, plain), oprot);
        }

        /// <summary>
        /// Hands out the already read message header once, then reads on from the wrapped protocol.
        /// </summary>
        private class StoredMessageProtocol : TProtocolDecorator
        {
            private TMessage? stored;

            public StoredMessageProtocol(TProtocol protocol, TMessage message) : base(protocol)
            {
                stored = message;
            }

            public override TMessage ReadMessageBegin()
            {
                if (stored == null) return base.ReadMessageBegin();
                var message = stored.Value;
                stored = null;
                return message;
            }
        }
    }
}

namespace Thrift.Collections
{
    public class THashSet<T> : HashSet<T>
    {
    }
}
