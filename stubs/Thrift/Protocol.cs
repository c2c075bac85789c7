// Stand-in for the synchronous Thrift C# library (namespace Thrift.Protocol): the binary protocol, strict or not, and the multiplexed protocol.
using System;
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
    public enum TType : byte
    {
        Stop = 0,
        Void = 1,
        Bool = 2,
        Byte = 3,
        Double = 4,
        I16 = 6,
        I32 = 8,
        I64 = 10,
        String = 11,
        Struct = 12,
        Map = 13,
        Set = 14,
        List = 15
    }

    public enum TMessageType
    {
        Call = 1,
        Reply = 2,
        Exception = 3,
        Oneway = 4
    }

    public struct TMessage
    {
        public TMessage(string name, TMessageType type, int seqid)
        {
            Name = name;
            Type = type;
            SeqID = seqid;
        }

        public string Name { get; set; }
        public TMessageType Type { get; set; }
        public int SeqID { get; set; }
    }

    public struct TField
    {
        public TField(string name, TType type, short id)
        {
            Name = name;
            Type = type;
            ID = id;
        }

        public string Name { get; set; }
        public TType Type { get; set; }
        public short ID { get; set; }
    }

    public struct TStruct
    {
        public TStruct(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public interface TBase
    {
        void Read(TProtocol iprot);
        void Write(TProtocol oprot);
    }

    /// <summary>
    /// Thrift's TProtocol also has list, map, set, double and binary reads and writes. This stub
    /// has none of them.
    /// </summary>
    public abstract class TProtocol : IDisposable
    {
        private const int MaxRecursionDepth = 64;
        private int recursionDepth;

        protected TProtocol(TTransport transport)
        {
            Transport = transport;
        }

        public TTransport Transport { get; private set; }

        public void IncrementRecursionDepth()
        {
            // Thrift throws TProtocolException with type DepthLimit here. This stub throws a plain
            // TException.
            if (++recursionDepth > MaxRecursionDepth) throw new TException("Depth limit exceeded");
        }

        public void DecrementRecursionDepth()
        {
            --recursionDepth;
        }

        public void Dispose()
        {
            Transport.Dispose();
        }

        public abstract void WriteMessageBegin(TMessage message);
        public abstract void WriteMessageEnd();
        public abstract void WriteStructBegin(TStruct struc);
        public abstract void WriteStructEnd();
        public abstract void WriteFieldBegin(TField field);
        public abstract void WriteFieldEnd();
        public abstract void WriteFieldStop();
        public abstract void WriteBool(bool b);
        public abstract void WriteByte(sbyte b);
        public abstract void WriteI16(short i16);
        public abstract void WriteI32(int i32);
        public abstract void WriteI64(long i64);
        public abstract void WriteString(string s);
        public abstract TMessage ReadMessageBegin();
        public abstract void ReadMessageEnd();
        public abstract TStruct ReadStructBegin();
        public abstract void ReadStructEnd();
        public abstract TField ReadFieldBegin();
        public abstract void ReadFieldEnd();
        public abstract bool ReadBool();
        public abstract sbyte ReadByte();
        public abstract short ReadI16();
        public abstract int ReadI32();
        public abstract long ReadI64();
        public abstract string ReadString();
    }

    public interface TProtocolFactory
    {
        TProtocol GetProtocol(TTransport trans);
    }

    public class TBinaryProtocol : TProtocol
    {
        private const uint VersionMask = 0xffff0000;
        private const uint Version1 = 0x80010000;

        private readonly bool strictRead;
        private readonly bool strictWrite;

        public TBinaryProtocol(TTransport trans) : this(trans, false, true)
        {
        }

        public TBinaryProtocol(TTransport trans, bool strictRead, bool strictWrite) : base(trans)
        {
            this.strictRead = strictRead;
            this.strictWrite = strictWrite;
        }

        public class Factory : TProtocolFactory
        {
            private readonly bool strictRead;
            private readonly bool strictWrite;

            public Factory(bool strictRead, bool strictWrite)
            {
                this.strictRead = strictRead;
                this.strictWrite = strictWrite;
            }

            public TProtocol GetProtocol(TTransport trans)
            {
                return new TBinaryProtocol(trans, strictRead, strictWrite);
            }
        }

        public override void WriteMessageBegin(TMessage message)
        {
            if (strictWrite)
            {
                WriteI32((int)(Version1 | (uint)message.Type));
                WriteString(message.Name);
            }
            else
            {
                WriteString(message.Name);
                WriteByte((sbyte)message.Type);
            }
            WriteI32(message.SeqID);
        }

        public override void WriteMessageEnd() { }
        public override void WriteStructBegin(TStruct struc) { }
        public override void WriteStructEnd() { }

        public override void WriteFieldBegin(TField field)
        {
            WriteByte((sbyte)field.Type);
            WriteI16(field.ID);
        }

        public override void WriteFieldEnd() { }

        public override void WriteFieldStop()
        {
            WriteByte((sbyte)TType.Stop);
        }

        public override void WriteBool(bool b)
        {
            WriteByte(b ? (sbyte)1 : (sbyte)0);
        }

        public override void WriteByte(sbyte b)
        {
            Transport.Write(new[] { (byte)b }, 0, 1);
        }

        public override void WriteI16(short i16)
        {
            WriteBigEndian(i16, 2);
        }

        public override void WriteI32(int i32)
        {
            WriteBigEndian(i32, 4);
        }

        public override void WriteI64(long i64)
        {
            WriteBigEndian(i64, 8);
        }

        public override void WriteString(string s)
        {
            // A null string goes out as an empty one here. Thrift's WriteString throws on null.
            var bytes = Encoding.UTF8.GetBytes(s ?? string.Empty);
            WriteI32(bytes.Length);
            Transport.Write(bytes, 0, bytes.Length);
        }

        public override TMessage ReadMessageBegin()
        {
            var size = ReadI32();
            if (size < 0)
            {
                // On a bad or missing version Thrift throws TProtocolException with type
                // BadVersion. This stub throws a plain TException.
                if (((uint)size & VersionMask) != Version1) throw new TException("Bad version in ReadMessageBegin: " + size);
                var name = ReadString();
                return new TMessage(name, (TMessageType)(size & 0xff), ReadI32());
            }
            if (strictRead) throw new TException("Missing version in ReadMessageBegin, old client?");
            var oldName = Encoding.UTF8.GetString(ReadBytes(size));
            var type = (TMessageType)ReadByte();
            return new TMessage(oldName, type, ReadI32());
        }

        public override void ReadMessageEnd() { }
        public override TStruct ReadStructBegin() { return new TStruct(); }
        public override void ReadStructEnd() { }

        public override TField ReadFieldBegin()
        {
            var type = (TType)ReadByte();
            return new TField(null, type, type == TType.Stop ? (short)0 : ReadI16());
        }

        public override void ReadFieldEnd() { }

        public override bool ReadBool()
        {
            return ReadByte() == 1;
        }

        public override sbyte ReadByte()
        {
            return (sbyte)ReadBytes(1)[0];
        }

        public override short ReadI16()
        {
            return (short)ReadBigEndian(2);
        }

        public override int ReadI32()
        {
            return (int)ReadBigEndian(4);
        }

        public override long ReadI64()
        {
            return ReadBigEndian(8);
        }

        public override string ReadString()
        {
            return Encoding.UTF8.GetString(ReadBytes(ReadI32()));
        }

        private void WriteBigEndian(long value, int size)
        {
            var bytes = new byte[size];
            for (var i = size - 1; i >= 0; i--, value >>= 8) bytes[i] = (byte)value;
            Transport.Write(bytes, 0, size);
        }

        private long ReadBigEndian(int size)
        {
            long value = 0;
            foreach (var b in ReadBytes(size)) value = (value << 8) | b;
            // Sign-extend values shorter than 8 bytes.
            var shift = 64 - 8 * size;
            return (value << shift) >> shift;
        }

        private byte[] ReadBytes(int size)
        {
            var buffer = new byte[size];
            Transport.ReadAll(buffer, 0, size);
            return buffer;
        }
    }

    /// <summary>
    /// Passes every call to the wrapped protocol.
    /// </summary>
    public abstract class TProtocolDecorator : TProtocol
    {
        private readonly TProtocol protocol;

        protected TProtocolDecorator(TProtocol protocol) : base(protocol.Transport)
        {
            this.protocol = protocol;
        }

        public override void WriteMessageBegin(TMessage message) { protocol.WriteMessageBegin(message); }
        public override void WriteMessageEnd() { protocol.WriteMessageEnd(); }
        public override void WriteStructBegin(TStruct struc) { protocol.WriteStructBegin(struc); }
        public override void WriteStructEnd() { protocol.WriteStructEnd(); }
        public override void WriteFieldBegin(TField field) { protocol.WriteFieldBegin(field); }
        public override void WriteFieldEnd() { protocol.WriteFieldEnd(); }
        public override void WriteFieldStop() { protocol.WriteFieldStop(); }
        public override void WriteBool(bool b) { protocol.WriteBool(b); }
        public override void WriteByte(sbyte b) { protocol.WriteByte(b); }
        public override void WriteI16(short i16) { protocol.WriteI16(i16); }
        public override void WriteI32(int i32) { protocol.WriteI32(i32); }
        public override void WriteI64(long i64) { protocol.WriteI64(i64); }
        public override void WriteString(string s) { protocol.WriteString(s); }
        public override TMessage ReadMessageBegin() { return protocol.ReadMessageBegin(); }
        public override void ReadMessageEnd() { protocol.ReadMessageEnd(); }
        public override TStruct ReadStructBegin() { return protocol.ReadStructBegin(); }
        public override void ReadStructEnd() { protocol.ReadStructEnd(); }
        public override TField ReadFieldBegin() { return protocol.ReadFieldBegin(); }
        public override void ReadFieldEnd() { protocol.ReadFieldEnd(); }
        public override bool ReadBool() { return protocol.ReadBool(); }
        public override sbyte ReadByte() { return protocol.ReadByte(); }
        public override short ReadI16() { return protocol.ReadI16(); }
        public override int ReadI32() { return protocol.ReadI32(); }
        public override long ReadI64() { return protocol.ReadI64(); }
        public override string ReadString() { return protocol.ReadString(); }
    }

    /// <summary>
    /// Prefixes the method name of calls with "Service:" so a TMultiplexedProcessor can route them.
    /// </summary>
    public class TMultiplexedProtocol : TProtocolDecorator
    {
        public const string Separator = ":";

        private readonly string serviceName;

        public TMultiplexedProtocol(TProtocol protocol, string serviceName) : base(protocol)
        {
            this.serviceName = serviceName;
        }

        public override void WriteMessageBegin(TMessage message)
        {
            if (message.Type == TMessageType.Call || message.Type == TMessageType.Oneway)
            {
                message = new TMessage(serviceName + Separator + message.Name, message.Type, message.SeqID);
            }
            base.WriteMessageBegin(message);
        }
    }

    public static class TProtocolUtil
    {
        /// <summary>
        /// Reads past one value of the given type (scalars and structs).
        /// </summary>
        public static void Skip(TProtocol prot, TType type)
        {
            prot.IncrementRecursionDepth();
            try
            {
                switch (type)
                {
                    case TType.Bool: prot.ReadBool(); break;
                    case TType.Byte: prot.ReadByte(); break;
                    case TType.I16: prot.ReadI16(); break;
                    case TType.I32: prot.ReadI32(); break;
                    case TType.I64:
                    case TType.Double: prot.ReadI64(); break;
                    case TType.String: prot.ReadString(); break;
                    case TType.Struct:
                        prot.ReadStructBegin();
                        while (true)
                        {
                            var field = prot.ReadFieldBegin();
                            if (field.Type == TType.Stop) break;
                            Skip(prot, field.Type);
                            prot.ReadFieldEnd();
                        }
                        prot.ReadStructEnd();
                        break;
                    // Map, set and list values throw here, while Thrift's Skip reads past them.
                    default:
                        throw new TException("Cannot skip a value of type " + type);
                }
            }
            finally
            {
                prot.DecrementRecursionDepth();
            }
        }
    }
}
