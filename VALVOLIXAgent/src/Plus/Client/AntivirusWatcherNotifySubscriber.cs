using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace VALVOLIX.Agent.Plus.Client
{
  /// <summary>
  /// Интерфейс сервиса, который получает от хоста сообщения о состоянии антивируса.
  /// </summary>
  public partial class AntivirusWatcherNotifySubscriber {
    /// <summary>
    /// The host calls this to push antivirus state. This file holds both the calling client and the
    /// serving processor.
    /// </summary>
    public interface ISync {
      void AntivirusStateChanged(AntivirusState state);
    }

    public interface Iface : ISync {
    }

    /// <summary>
    /// Blocking client: each call writes the request, then waits for the reply on the input
    /// protocol before returning.
    /// </summary>
    public class Client : IDisposable, Iface, ISync {
      /// <summary>
      /// One protocol serves both directions.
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
      protected int seqid_;

      public TProtocol InputProtocol
      {
        get { return iprot_; }
      }
      public TProtocol OutputProtocol
      {
        get { return oprot_; }
      }

      public void AntivirusStateChanged(AntivirusState state)
      {
        send_AntivirusStateChanged(state);
        recv_AntivirusStateChanged();
      }

      public void send_AntivirusStateChanged(AntivirusState state)
      {
        oprot_.WriteMessageBegin(new TMessage("AntivirusStateChanged", TMessageType.Call, seqid_));
        AntivirusStateChanged_args args = new AntivirusStateChanged_args();
        args.State = state;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flush pushes the buffered request out. Without it, the read that follows could wait for
        // a reply to a request never sent.
        oprot_.Transport.Flush();
      }

      public void recv_AntivirusStateChanged()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        // A server-side failure arrives as an Exception message. It is consumed and then rethrown
        // here as TApplicationException.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        AntivirusStateChanged_result result = new AntivirusStateChanged_result();
        // The result has no fields. Reading it only consumes the acknowledgement.
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }

      bool _IsDisposed;

      public void Dispose()
      {
        Dispose(true);
      }

      protected virtual void Dispose(bool disposing)
      {
        // Both protocols are disposed once; later calls do nothing.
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

    public class Processor : TProcessor {
      /// <summary>
      /// Handlers are keyed by method name; Process dispatches on the name in the message header.
      /// </summary>
      public Processor(ISync iface)
      {
        iface_ = iface;
        processMap_["AntivirusStateChanged"] = AntivirusStateChanged_Process;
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
          // For an unknown method the argument struct is skipped, which keeps the stream aligned.
          // An UnknownMethod exception goes back with the caller's sequence id, and true keeps the
          // connection serving.
          if (fn == null) {
            TProtocolUtil.Skip(iprot, TType.Struct);
            iprot.ReadMessageEnd();
            TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.UnknownMethod, "Invalid method name: '" + msg.Name + "'");
            oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Exception, msg.SeqID));
            x.Write(oprot);
            oprot.WriteMessageEnd();
            oprot.Transport.Flush();
            return true;
          }
          fn(msg.SeqID, iprot, oprot);
        }
        catch (IOException)
        {
          // I/O failure ends serving: false reports that this connection cannot go on.
          return false;
        }
        return true;
      }

      public void AntivirusStateChanged_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        AntivirusStateChanged_args args = new AntivirusStateChanged_args();
        args.Read(iprot);
        // Arguments are read to the end before the handler runs, so no unread input is left in
        // front of the next message.
        iprot.ReadMessageEnd();
        AntivirusStateChanged_result result = new AntivirusStateChanged_result();
        try {
          iface_.AntivirusStateChanged(args.State);
          // The reply header is written only after the handler returns. A throwing handler
          // therefore leaves nothing half-written, and an Exception message goes out instead.
          oprot.WriteMessageBegin(new TMessage("AntivirusStateChanged", TMessageType.Reply, seqid)); 
          result.Write(oprot);
        } catch (TTransportException) {
          throw;
        } catch (Exception ex) {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("AntivirusStateChanged", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

    }

    [Serializable]
    public class AntivirusStateChanged_args : TBase
    {
      private AntivirusState _state;

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool state;
      }

      public AntivirusState State
      {
        get
        {
          return _state;
        }
        set
        {
          __isset.state = true;
          this._state = value;
        }
      }

      public void Read (TProtocol iprot)
      {
        // Paired with the decrement in finally, so the protocol's depth count stays balanced when
        // reading throws.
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
              case 1:
                // A field with the expected id but another type is skipped, and State stays unset.
                if (field.Type == TType.I32) {
                  // Any int is accepted. Values outside the enum's declared members are kept as
                  // they are.
                  State = (AntivirusState)iprot.ReadI32();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              // Unknown field ids are skipped, so a sender with extra fields still parses.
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
          TStruct struc = new TStruct("AntivirusStateChanged_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Only an assigned State is written. Left unset, the struct goes out empty.
          if (__isset.state) {
            field.Name = "state";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)State);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }


    [Serializable]
    public class AntivirusStateChanged_result : TBase
    {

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
              // No fields are defined; everything received is skipped.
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
          TStruct struc = new TStruct("AntivirusStateChanged_result");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }
  }
}
