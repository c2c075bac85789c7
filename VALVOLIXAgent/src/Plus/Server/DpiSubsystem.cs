using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace ValvoLix.Agent.DpiSubsystem
{
  /// <summary>
  /// Сервис, через который VPN-клиент задаёт агенту политику.
  /// </summary>
  public partial class DpiSubsystem {
    /// <summary>
    /// GetActivePolicy may end in NoActivePolicyError. That error is carried inside a normal reply,
    /// unlike handler failures, which come back as InternalError.
    /// </summary>
    public interface ISync {
      long GetActivePolicy();
      void SetPolicy(string policy, long id);
    }

    public interface Iface : ISync {
    }

    /// <summary>
    /// Blocking client: a call returns only after its reply or an exception has been read.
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

      public long GetActivePolicy()
      {
        send_GetActivePolicy();
        return recv_GetActivePolicy();
      }

      public void send_GetActivePolicy()
      {
        oprot_.WriteMessageBegin(new TMessage("GetActivePolicy", TMessageType.Call, seqid_));
        GetActivePolicy_args args = new GetActivePolicy_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // The flush sends the request before recv_GetActivePolicy starts waiting for the answer.
        oprot_.Transport.Flush();
      }

      public long recv_GetActivePolicy()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        // Transport-level failures of the server arrive as an Exception message and are rethrown
        // after the message end is read.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetActivePolicy_result result = new GetActivePolicy_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Success is checked before Err. A reply carrying neither ends in MissingResult.
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.err) {
          // The declared exception is rethrown on the client as the same type the handler threw.
          throw result.Err;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetActivePolicy failed: unknown result");
      }

      public void SetPolicy(string policy, long id)
      {
        send_SetPolicy(policy, id);
        recv_SetPolicy();
      }

      public void send_SetPolicy(string policy, long id)
      {
        oprot_.WriteMessageBegin(new TMessage("SetPolicy", TMessageType.Call, seqid_));
        SetPolicy_args args = new SetPolicy_args();
        // Setting both properties marks them for writing; a field left unset would be omitted from
        // the message.
        args.Policy = policy;
        args.Id = id;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// SetPolicy has no result fields. This only waits for the acknowledgement or an exception.
      /// </summary>
      public void recv_SetPolicy()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        SetPolicy_result result = new SetPolicy_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }

      bool _IsDisposed;

      public void Dispose()
      {
        Dispose(true);
      }

      /// <summary>
      /// The flag makes a second Dispose a no-op.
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
      /// Only GetActivePolicy and SetPolicy are served; any other name gets UnknownMethod.
      /// </summary>
      public Processor(ISync iface)
      {
        iface_ = iface;
        processMap_["GetActivePolicy"] = GetActivePolicy_Process;
        processMap_["SetPolicy"] = SetPolicy_Process;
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
          // The unknown call's argument struct is skipped so the stream stays aligned, and the
          // connection stays open.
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
          // false reports an I/O failure to the caller, and no reply is attempted.
          return false;
        }
        return true;
      }

      public void GetActivePolicy_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        GetActivePolicy_args args = new GetActivePolicy_args();
        args.Read(iprot);
        // Arguments are read to the end before the handler runs.
        iprot.ReadMessageEnd();
        GetActivePolicy_result result = new GetActivePolicy_result();
        try {
          // NoActivePolicyError is the one failure answered as a normal Reply: it is stored in the
          // result, and the client rethrows it.
          try {
            // If the handler throws, this assignment never happens. Success then stays unset, and
            // Write sends Err instead.
            result.Success = iface_.GetActivePolicy();
          } catch (NoActivePolicyError err) {
            result.Err = err;
          }
          // The header is written only after the handler has finished, so an unexpected failure
          // still leaves room for a clean Exception message.
          oprot.WriteMessageBegin(new TMessage("GetActivePolicy", TMessageType.Reply, seqid)); 
          result.Write(oprot);
        } catch (TTransportException) {
          throw;
        } catch (Exception ex) {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("GetActivePolicy", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void SetPolicy_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        SetPolicy_args args = new SetPolicy_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        SetPolicy_result result = new SetPolicy_result();
        try {
          // Values are passed as read. If the caller left one out, the handler receives null for
          // Policy or 0 for Id.
          iface_.SetPolicy(args.Policy, args.Id);
          oprot.WriteMessageBegin(new TMessage("SetPolicy", TMessageType.Reply, seqid)); 
          // The result is empty, so the reply only confirms that SetPolicy returned.
          result.Write(oprot);
        } catch (TTransportException) {
          throw;
        } catch (Exception ex) {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("SetPolicy", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

    }

    [Serializable]
    public class GetActivePolicy_args : TBase
    {

      /// <summary>
      /// No arguments are defined; all received fields are skipped.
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
          TStruct struc = new TStruct("GetActivePolicy_args");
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
    public class GetActivePolicy_result : TBase
    {
      private long _success;
      private NoActivePolicyError _err;

      /// <summary>
      /// Each flag is set by its property's setter, and Write relies on the flags, not on the
      /// values.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
        public bool err;
      }

      public long Success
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

      public NoActivePolicyError Err
      {
        get
        {
          return _err;
        }
        set
        {
          __isset.err = true;
          this._err = value;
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
              case 0:
                // Field 0 is the return value as a 64-bit integer. Any other type is skipped and
                // Success stays unset.
                if (field.Type == TType.I64) {
                  Success = iprot.ReadI64();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 1:
                // A fresh error object is created and filled from the nested struct.
                if (field.Type == TType.Struct) {
                  Err = new NoActivePolicyError();
                  Err.Read(iprot);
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
          TStruct struc = new TStruct("GetActivePolicy_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // At most one of success and Err is written, and success wins when both are set.
          if (this.__isset.success) {
            field.Name = "success";
            field.Type = TType.I64;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(Success);
            oprot.WriteFieldEnd();
          }
          else if (this.__isset.err) {
            // With Err marked set but null, neither field is written, and the client reads the
            // reply as MissingResult.
            if (Err != null) {
              field.Name = "Err";
              field.Type = TType.Struct;
              field.ID = 1;
              oprot.WriteFieldBegin(field);
              Err.Write(oprot);
              oprot.WriteFieldEnd();
            }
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
    public class SetPolicy_args : TBase
    {
      private string _policy;
      private long _id;

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool policy;
        public bool id;
      }

      public string Policy
      {
        get
        {
          return _policy;
        }
        set
        {
          __isset.policy = true;
          this._policy = value;
        }
      }

      public long Id
      {
        get
        {
          return _id;
        }
        set
        {
          __isset.id = true;
          this._id = value;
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
              case 1:
                // Field 1 is the policy text, field 2 its id. A wrong type for either is skipped,
                // and the property keeps null or 0.
                if (field.Type == TType.String) {
                  Policy = iprot.ReadString();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.I64) {
                  Id = iprot.ReadI64();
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
          TStruct struc = new TStruct("SetPolicy_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Only assigned fields are written. An omitted Policy or Id simply does not appear in
          // the message.
          if (__isset.policy) {
            field.Name = "policy";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Policy);
            oprot.WriteFieldEnd();
          }
          if (__isset.id) {
            field.Name = "id";
            field.Type = TType.I64;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(Id);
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
    public class SetPolicy_result : TBase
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
              // SetPolicy returns nothing, so any received field is skipped.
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
          TStruct struc = new TStruct("SetPolicy_result");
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

  /// <summary>
  /// Нет активной политики: GetActivePolicy до первой SetPolicy.
  /// </summary>
  [Serializable]
  public partial class NoActivePolicyError : TException, TBase
  {
    /// <summary>
    /// Needed without arguments so Read can fill a fresh instance while a result is parsed.
    /// </summary>
    public NoActivePolicyError() {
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
          // The error carries no fields; anything received inside it is skipped.
          TProtocolUtil.Skip(iprot, field.Type);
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
        // Written as an empty struct, nested as field 1 of the GetActivePolicy result.
        TStruct struc = new TStruct("NoActivePolicyError");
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
