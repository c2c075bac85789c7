using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace VALVOLIX.Agent.Plus.Client
{
  /// <summary>
  /// Интерфейс сервиса, который получает сообщения от хоста о событиях.
  /// </summary>
  public partial class DpiSubsystemNotifySubscriber {
    /// <summary>
    /// Server-side contract: Processor calls this once for each incoming PolicyMatchedOnPacket
    /// message.
    /// </summary>
    public interface ISync {
      /// <summary>
      /// Процедура уведомления о событии
      /// </summary>
      void PolicyMatchedOnPacket(long policyId, TransportProtocol proto, int srcIpAddr, int destIpAddr, int srcPort, int destPort);
    }

    /// <summary>
    /// Synchronous caller: each call writes a request, then blocks until it reads a reply or an
    /// exception message.
    /// </summary>
    public class Client : IDisposable, Iface, ISync {
      /// <summary>
      /// Uses one protocol object for both reading and writing.
      /// </summary>
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      public Client(TProtocol iprot, TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      protected TProtocol iprot_;
      protected TProtocol oprot_;
      /// <summary>
      /// This goes into every outgoing message header, and nothing in this class changes it.
      /// </summary>
      protected int seqid_;

      public TProtocol InputProtocol
      {
        get { return iprot_; }
      }
      public TProtocol OutputProtocol
      {
        get { return oprot_; }
      }


      /// <summary>
      /// Процедура уведомления о событии
      /// </summary>
      public void PolicyMatchedOnPacket(long policyId, TransportProtocol proto, int srcIpAddr, int destIpAddr, int srcPort, int destPort)
      {
        send_PolicyMatchedOnPacket(policyId, proto, srcIpAddr, destIpAddr, srcPort, destPort);
        // The reply must be read before the next call, or its bytes would be taken as the answer
        // to that call.
        recv_PolicyMatchedOnPacket();
      }

      public void send_PolicyMatchedOnPacket(long policyId, TransportProtocol proto, int srcIpAddr, int destIpAddr, int srcPort, int destPort)
      {
        // This name must match the key the receiving Processor registers, or the peer answers with
        // UnknownMethod.
        oprot_.WriteMessageBegin(new TMessage("PolicyMatchedOnPacket", TMessageType.Call, seqid_));
        PolicyMatchedOnPacket_args args = new PolicyMatchedOnPacket_args();
        args.PolicyId = policyId;
        args.Proto = proto;
        args.SrcIpAddr = srcIpAddr;
        args.DestIpAddr = destIpAddr;
        args.SrcPort = srcPort;
        args.DestPort = destPort;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // The flush sends the request. With a buffered transport, leaving it out can make the
        // following read wait forever.
        oprot_.Transport.Flush();
      }

      public void recv_PolicyMatchedOnPacket()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        // An Exception message carries a TApplicationException instead of a result. It is read,
        // the message is closed, and the exception is rethrown to the caller.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        PolicyMatchedOnPacket_result result = new PolicyMatchedOnPacket_result();
        // The result has no fields, but it must still be read so the stream is left at the next
        // message.
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }

      bool _IsDisposed;

      /// <summary>
      /// IDisposable
      /// </summary>
      public void Dispose()
      {
        Dispose(true);
      }

      /// <summary>
      /// Only a call from Dispose releases the protocols; once the flag is set, further calls do
      /// nothing.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!_IsDisposed)
        {
          if (disposing)
          {
            if (iprot_ != null)
            {
              ((IDisposable)iprot_).Dispose();
            }
            if (oprot_ != null)
            {
              ((IDisposable)oprot_).Dispose();
            }
          }
        }
        _IsDisposed = true;
      }
    }

    /// <summary>
    /// Reads one message per Process call and hands it to the handler registered under its name.
    /// </summary>
    public class Processor : TProcessor {
      public Processor(ISync iface)
      {
        iface_ = iface;
        // This key must equal the name that clients put in the message header.
        processMap_["PolicyMatchedOnPacket"] = PolicyMatchedOnPacket_Process;
      }

      protected delegate void ProcessFunction(int seqid, TProtocol iprot, TProtocol oprot);
      private ISync iface_;
      protected Dictionary<string, ProcessFunction> processMap_ = new Dictionary<string, ProcessFunction>();

      public bool Process(TProtocol iprot, TProtocol oprot)
      {
        try
        {
          TMessage msg = iprot.ReadMessageBegin();
          ProcessFunction fn;
          processMap_.TryGetValue(msg.Name, out fn);
          if (fn == null) {
            // The unknown call's arguments are skipped so the stream stays aligned. Then an
            // UnknownMethod exception is sent with the caller's sequence id.
            TProtocolUtil.Skip(iprot, TType.Struct);
            iprot.ReadMessageEnd();
            TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.UnknownMethod, "Invalid method name: '" + msg.Name + "'");
            oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Exception, msg.SeqID));
            x.Write(oprot);
            oprot.WriteMessageEnd();
            oprot.Transport.Flush();
            // Returning true keeps the connection in service after an unknown method.
            return true;
          }
          fn(msg.SeqID, iprot, oprot);
        }
        catch (IOException)
        {
          // False tells the serving loop that this connection is finished.
          return false;
        }
        return true;
      }

      public void PolicyMatchedOnPacket_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        PolicyMatchedOnPacket_args args = new PolicyMatchedOnPacket_args();
        args.Read(iprot);
        // The request is fully read before the handler runs, so a handler failure still leaves the
        // input aligned.
        iprot.ReadMessageEnd();
        PolicyMatchedOnPacket_result result = new PolicyMatchedOnPacket_result();
        try {
          iface_.PolicyMatchedOnPacket(args.PolicyId, args.Proto, args.SrcIpAddr, args.DestIpAddr, args.SrcPort, args.DestPort);
          oprot.WriteMessageBegin(new TMessage("PolicyMatchedOnPacket", TMessageType.Reply, seqid)); 
          result.Write(oprot);
        } catch (TTransportException) {
          throw;
        } catch (Exception ex) {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("PolicyMatchedOnPacket", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        // Ends whichever message the try or the catch began, the reply or the exception.
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

    }


    [Serializable]
    public class PolicyMatchedOnPacket_args : TBase
    {
      private long _policyId;
      private TransportProtocol _proto;
      private int _srcIpAddr;
      private int _destIpAddr;
      private int _srcPort;
      private int _destPort;

      /// <summary>
      /// Write and ToString include only fields whose flag is set. The setters set the flag, and
      /// Read goes through the setters, so fields missing on the wire stay unset.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool policyId;
        public bool proto;
        public bool srcIpAddr;
        public bool destIpAddr;
        public bool srcPort;
        public bool destPort;
      }

      public long PolicyId
      {
        get
        {
          return _policyId;
        }
        set
        {
          __isset.policyId = true;
          this._policyId = value;
        }
      }

      public TransportProtocol Proto
      {
        get
        {
          return _proto;
        }
        set
        {
          __isset.proto = true;
          this._proto = value;
        }
      }

      public int SrcIpAddr
      {
        get
        {
          return _srcIpAddr;
        }
        set
        {
          __isset.srcIpAddr = true;
          this._srcIpAddr = value;
        }
      }

      public int DestIpAddr
      {
        get
        {
          return _destIpAddr;
        }
        set
        {
          __isset.destIpAddr = true;
          this._destIpAddr = value;
        }
      }

      public int SrcPort
      {
        get
        {
          return _srcPort;
        }
        set
        {
          __isset.srcPort = true;
          this._srcPort = value;
        }
      }

      public int DestPort
      {
        get
        {
          return _destPort;
        }
        set
        {
          __isset.destPort = true;
          this._destPort = value;
        }
      }


      public void Read (TProtocol iprot)
      {
        // The depth count is paired with the decrement in finally, so an exception in the middle
        // of a read leaves it balanced.
        iprot.IncrementRecursionDepth();
        try
        {
          TField field;
          iprot.ReadStructBegin();
          while (true)
          {
            field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) { 
              break;
            }
            switch (field.ID)
            {
              // Field ids 1 to 6 and their types must match the peer's definition. A field that
              // does not match is dropped.
              case 1:
                if (field.Type == TType.I64) {
                  PolicyId = iprot.ReadI64();
                } else { 
                  // A field with the expected id but a different type is skipped, and the property
                  // stays unset.
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.I32) {
                  // The cast does not check the value, so numbers other than 0 and 1 are kept as
                  // undefined TransportProtocol values.
                  Proto = (TransportProtocol)iprot.ReadI32();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 3:
                if (field.Type == TType.I32) {
                  SrcIpAddr = iprot.ReadI32();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 4:
                if (field.Type == TType.I32) {
                  DestIpAddr = iprot.ReadI32();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 5:
                if (field.Type == TType.I32) {
                  SrcPort = iprot.ReadI32();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 6:
                if (field.Type == TType.I32) {
                  DestPort = iprot.ReadI32();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              // Unknown ids are skipped, so a message with extra fields is still read.
              default: 
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("PolicyMatchedOnPacket_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // An unset field is left out of the message entirely, not written as zero.
          if (__isset.policyId) {
            field.Name = "policyId";
            field.Type = TType.I64;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(PolicyId);
            oprot.WriteFieldEnd();
          }
          if (__isset.proto) {
            field.Name = "proto";
            field.Type = TType.I32;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Proto);
            oprot.WriteFieldEnd();
          }
          if (__isset.srcIpAddr) {
            field.Name = "srcIpAddr";
            field.Type = TType.I32;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(SrcIpAddr);
            oprot.WriteFieldEnd();
          }
          if (__isset.destIpAddr) {
            field.Name = "destIpAddr";
            field.Type = TType.I32;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(DestIpAddr);
            oprot.WriteFieldEnd();
          }
          if (__isset.srcPort) {
            field.Name = "srcPort";
            field.Type = TType.I32;
            field.ID = 5;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(SrcPort);
            oprot.WriteFieldEnd();
          }
          if (__isset.destPort) {
            field.Name = "destPort";
            field.Type = TType.I32;
            field.ID = 6;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(DestPort);
            oprot.WriteFieldEnd();
          }
          // The stop marker ends the struct, and the reader loops until it sees it.
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }

      /// <summary>
      /// For example, with only PolicyId 7 and SrcPort 80 set, the result is
      /// "PolicyMatchedOnPacket_args(PolicyId: 7, SrcPort: 80)".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("PolicyMatchedOnPacket_args(");
        bool __first = true;
        if (__isset.policyId) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("PolicyId: ");
          __sb.Append(PolicyId);
        }
        if (__isset.proto) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Proto: ");
          __sb.Append(Proto);
        }
        if (__isset.srcIpAddr) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("SrcIpAddr: ");
          __sb.Append(SrcIpAddr);
        }
        if (__isset.destIpAddr) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("DestIpAddr: ");
          __sb.Append(DestIpAddr);
        }
        if (__isset.srcPort) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("SrcPort: ");
          __sb.Append(SrcPort);
        }
        if (__isset.destPort) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("DestPort: ");
          __sb.Append(DestPort);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    /// <summary>
    /// The call returns nothing, but the reply still carries this empty struct.
    /// </summary>
    [Serializable]
    public class PolicyMatchedOnPacket_result : TBase
    {

      /// <summary>
      /// Every field is skipped, so reading only moves the stream past the struct.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          TField field;
          iprot.ReadStructBegin();
          while (true)
          {
            field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) { 
              break;
            }
            switch (field.ID)
            {
              default: 
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("PolicyMatchedOnPacket_result");
          oprot.WriteStructBegin(struc);

          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("PolicyMatchedOnPacket_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }
  }
}
