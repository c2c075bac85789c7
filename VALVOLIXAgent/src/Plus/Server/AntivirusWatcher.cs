using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace ValvoLix.Agent.AntivirusWatcher
{
  /// <summary>
  /// Сервис, через который VPN-клиент включает и выключает слежение за антивирусом.
  /// </summary>
  public partial class AntivirusWatcher {
    /// <summary>
    /// Every call blocks for a reply. Enable returns nothing but still waits for an empty result or
    /// an exception.
    /// </summary>
    public interface ISync {
      void Enable(bool enable);
      bool IsEnabled();
    }

    public interface Iface : ISync {
    }

    /// <summary>
    /// Each call sends, flushes and then blocks on the input protocol for the answer.
    /// </summary>
    public class Client : IDisposable, Iface, ISync {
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

      /// <summary>
      /// Returns only after the server answered. A failure in the server's handler surfaces here as
      /// TApplicationException.
      /// </summary>
      public void Enable(bool enable)
      {
        send_Enable(enable);
        recv_Enable();
      }

      public void send_Enable(bool enable)
      {
        oprot_.WriteMessageBegin(new TMessage("Enable", TMessageType.Call, seqid_));
        Enable_args args = new Enable_args();
        args.Enable = enable;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Without the flush, the buffered request may never leave, and the read in recv_Enable
        // would wait on it.
        oprot_.Transport.Flush();
      }

      public void recv_Enable()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        // An Exception reply is read in full before it is thrown, so the input stream is
        // positioned after the message.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        Enable_result result = new Enable_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }

      public bool IsEnabled()
      {
        send_IsEnabled();
        return recv_IsEnabled();
      }

      public void send_IsEnabled()
      {
        // IsEnabled takes no arguments, but an empty struct is still written so the server has
        // args to read.
        oprot_.WriteMessageBegin(new TMessage("IsEnabled", TMessageType.Call, seqid_));
        IsEnabled_args args = new IsEnabled_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_IsEnabled()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        IsEnabled_result result = new IsEnabled_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // The return value travels as field 0. A reply without it ends in MissingResult rather
        // than being read as false.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "IsEnabled failed: unknown result");
      }

      bool _IsDisposed;

      public void Dispose()
      {
        Dispose(true);
      }

      /// <summary>
      /// Disposing twice is harmless: the flag stops a second release of the protocols.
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

    public class Processor : TProcessor {
      /// <summary>
      /// Dispatch table: only the names registered here are served, and any other name gets
      /// UnknownMethod.
      /// </summary>
      public Processor(ISync iface)
      {
        iface_ = iface;
        processMap_["Enable"] = Enable_Process;
        processMap_["IsEnabled"] = IsEnabled_Process;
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
          // An unknown method's arguments are skipped as one struct so the next message is read
          // from the right place. The error reply echoes the caller's sequence id.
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
          // An I/O error is not answered. false tells the caller to stop on this connection.
          return false;
        }
        return true;
      }

      public void Enable_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        Enable_args args = new Enable_args();
        args.Read(iprot);
        // The whole request is consumed before the handler runs.
        iprot.ReadMessageEnd();
        Enable_result result = new Enable_result();
        try {
          iface_.Enable(args.Enable);
          // The Reply header goes out only after Enable returns. A failing handler thus gets a
          // clean Exception message instead of a half-written reply.
          oprot.WriteMessageBegin(new TMessage("Enable", TMessageType.Reply, seqid)); 
          result.Write(oprot);
        } catch (TTransportException) {
          throw;
        } catch (Exception ex) {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("Enable", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void IsEnabled_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        IsEnabled_args args = new IsEnabled_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        IsEnabled_result result = new IsEnabled_result();
        try {
          // Assigning Success marks field 0 as set. This is what lets the client tell a real false
          // from a missing result.
          result.Success = iface_.IsEnabled();
          oprot.WriteMessageBegin(new TMessage("IsEnabled", TMessageType.Reply, seqid)); 
          result.Write(oprot);
        } catch (TTransportException) {
          throw;
        } catch (Exception ex) {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("IsEnabled", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

    }

    [Serializable]
    public class Enable_args : TBase
    {
      private bool _enable;

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool enable;
      }

      public bool Enable
      {
        get
        {
          return _enable;
        }
        set
        {
          __isset.enable = true;
          this._enable = value;
        }
      }

      public void Read (TProtocol iprot)
      {
        // Balanced by the decrement in finally, even when a read in between throws.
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
                // A field 1 of any type other than bool is skipped, and Enable stays unset and
                // false.
                if (field.Type == TType.Bool) {
                  Enable = iprot.ReadBool();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              // Fields this side does not know are skipped, so newer senders still parse.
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
          TStruct struc = new TStruct("Enable_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // An Enable that was never assigned is not written, and the receiver then reads false.
          if (__isset.enable) {
            field.Name = "enable";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Enable);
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
    public class Enable_result : TBase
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
              // This result has no fields; whatever arrives is skipped.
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
          TStruct struc = new TStruct("Enable_result");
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


    [Serializable]
    public class IsEnabled_args : TBase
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
              // No arguments are defined, so every field received is skipped.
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
          TStruct struc = new TStruct("IsEnabled_args");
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


    [Serializable]
    public class IsEnabled_result : TBase
    {
      private bool _success;

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public bool Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }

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
              // Field 0 carries the return value of IsEnabled.
              case 0:
                if (field.Type == TType.Bool) {
                  Success = iprot.ReadBool();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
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
          TStruct struc = new TStruct("IsEnabled_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // An unset Success leaves the struct empty, which the client reports as MissingResult.
          if (this.__isset.success) {
            field.Name = "success";
            field.Type = TType.Bool;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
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
  }
}
