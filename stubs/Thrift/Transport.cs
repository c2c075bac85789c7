// Stand-in for the synchronous Thrift C# library (namespace Thrift.Transport): stream, framed and named-pipe transports.
using System;
using System.IO;
using System.IO.Pipes;

namespace Thrift.Transport
{
    public class TTransportException : TException
    {
        public enum ExceptionType
        {
            Unknown,
            NotOpen,
            AlreadyOpen,
            TimedOut,
            EndOfFile,
            Interrupted
        }

        public TTransportException(ExceptionType type, string message) : base(message)
        {
            Type = type;
        }

        public ExceptionType Type { get; private set; }
    }

    public abstract class TTransport : IDisposable
    {
        public abstract bool IsOpen { get; }

        public abstract void Open();

        public abstract void Close();

        public abstract int Read(byte[] buf, int off, int len);

        public abstract void Write(byte[] buf, int off, int len);

        public virtual void Flush()
        {
        }

        /// <summary>
        /// Reads exactly len bytes; the end of the stream before that is an EndOfFile error.
        /// </summary>
        public int ReadAll(byte[] buf, int off, int len)
        {
            var got = 0;
            while (got < len)
            {
                var read = Read(buf, off + got, len - got);
                if (read <= 0) throw new TTransportException(TTransportException.ExceptionType.EndOfFile, "Cannot read, remote side has closed");
                got += read;
            }
            return got;
        }

        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>
    /// A transport over an already connected stream.
    /// </summary>
    public class TStreamTransport : TTransport
    {
        protected Stream stream;

        public TStreamTransport(Stream stream)
        {
            this.stream = stream;
        }

        public override bool IsOpen
        {
            get { return stream != null; }
        }

        public override void Open()
        {
        }

        public override void Close()
        {
            if (stream == null) return;
            stream.Dispose();
            stream = null;
        }

        public override int Read(byte[] buf, int off, int len)
        {
            if (stream == null) throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Transport is not open");
            return stream.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            if (stream == null) throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Transport is not open");
            stream.Write(buf, off, len);
        }

        public override void Flush()
        {
            stream?.Flush();
        }
    }

    public class TNamedPipeClientTransport : TStreamTransport
    {
        private const int ConnectTimeout = 5000;

        private readonly string pipeName;

        public TNamedPipeClientTransport(string pipeName) : base(null)
        {
            this.pipeName = pipeName;
        }

        public override void Open()
        {
            if (IsOpen) throw new TTransportException(TTransportException.ExceptionType.AlreadyOpen, "Pipe is already open");
            var client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
            try
            {
                client.Connect(ConnectTimeout);
            }
            catch (TimeoutException ex)
            {
                client.Dispose();
                throw new TTransportException(TTransportException.ExceptionType.TimedOut, ex.Message);
            }
            stream = client;
        }
    }

    /// <summary>
    /// Each message goes as one frame: a 4-byte big-endian length, then the bytes.
    /// </summary>
    public class TFramedTransport : TTransport
    {
        private readonly TTransport transport;
        private readonly MemoryStream writeBuffer = new MemoryStream();
        private MemoryStream readBuffer = new MemoryStream();

        public TFramedTransport(TTransport transport)
        {
            this.transport = transport;
        }

        public class Factory : TTransportFactory
        {
            public override TTransport GetTransport(TTransport trans)
            {
                return new TFramedTransport(trans);
            }
        }

        public override bool IsOpen
        {
            get { return transport.IsOpen; }
        }

        public override void Open()
        {
            transport.Open();
        }

        public override void Close()
        {
            transport.Close();
        }

        public override int Read(byte[] buf, int off, int len)
        {
            var read = readBuffer.Read(buf, off, len);
            if (read > 0) return read;
            var header = new byte[4];
            transport.ReadAll(header, 0, 4);
            var size = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
            var frame = new byte[size];
            transport.ReadAll(frame, 0, size);
            readBuffer = new MemoryStream(frame);
            return readBuffer.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            writeBuffer.Write(buf, off, len);
        }

        public override void Flush()
        {
            var size = (int)writeBuffer.Length;
            transport.Write(new[] { (byte)(size >> 24), (byte)(size >> 16), (byte)(size >> 8), (byte)size }, 0, 4);
            transport.Write(writeBuffer.GetBuffer(), 0, size);
            writeBuffer.SetLength(0);
            transport.Flush();
        }
    }

    public class TTransportFactory
    {
        public virtual TTransport GetTransport(TTransport trans)
        {
            return trans;
        }
    }

    public abstract class TServerTransport
    {
        public abstract void Listen();

        /// <summary>
        /// Waits for the next client.
        /// </summary>
        public abstract TTransport Accept();

        public abstract void Close();
    }
}
