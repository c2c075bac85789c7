// Stand-in for the VPN client's local UDB service on 127.0.0.1:2047 (the port ViPNetHelper names):
// echoes the greeting, then answers GET_SYSINFO (column 1) with the user and host names given on its
// command line, and GET_IDNAMES (column 300) with one node, in the reply layout UdbResponseParser reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace VALVOLIX.Stubs.Udb
{
    public static class Program
    {
        private const int GreetingLength = 24;
        private const int SysInfoColumn = 1;
        private const int IdNamesColumn = 300;

        public static void Main(string[] args)
        {
            var user = args.Length > 0 ? args[0] : "user";
            var host = args.Length > 1 ? args[1] : Environment.MachineName;
            var listener = new TcpListener(IPAddress.Loopback, 2047);
            listener.Start();
            Console.WriteLine("UDB stand-in on 127.0.0.1:2047, user " + user + ", host " + host + ".");
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                {
                    try
                    {
                        Serve(client.GetStream(), user, host);
                    }
                    catch (Exception ex) when (ex is IOException || ex is EndOfStreamException)
                    {
                        Console.WriteLine("Client gone: " + ex.Message);
                    }
                }
            }
        }

        private static void Serve(Stream stream, string user, string host)
        {
            var reader = new BinaryReader(stream);
            var greeting = reader.ReadBytes(GreetingLength);
            stream.Write(greeting, 0, greeting.Length);

            // magic, length, columns, rows, timeout, flags, 12-byte session, escapes, reserved, then one id per column.
            var head = reader.ReadBytes(40);
            if (head.Length < 40) return;
            var columns = Enumerable.Range(0, BitConverter.ToInt32(head, 8)).Select(x => reader.ReadInt32()).ToList();
            if (columns.Contains(SysInfoColumn))
            {
                Console.WriteLine("GET_SYSINFO: user " + user + ".");
                Reply(stream, new[] { Text(28, user, 32), Text(31, host, 64), Text(7, host, 64), Text(29, "Network 1", 64) });
            }
            else if (columns.Contains(IdNamesColumn))
            {
                Console.WriteLine("GET_IDNAMES.");
                Reply(stream, new Tuple<int, byte[]>[0]);
                Reply(stream, new[]
                {
                    Tuple.Create(1, BitConverter.GetBytes(0x1A0E000A)),
                    Text(2, host, 32),
                    Tuple.Create(3, new byte[] { 127, 0, 0, 1, 0, 0, 0, 0 })
                });
            }
        }

        private static Tuple<int, byte[]> Text(int column, string value, int width)
        {
            var bytes = new byte[width];
            var text = Encoding.Default.GetBytes(value);
            Array.Copy(text, bytes, Math.Min(text.Length, width - 1));
            return Tuple.Create(column, bytes);
        }

        /// <summary>
        /// Header (status, body length), body (columns, rows, then id and width per column), then one row.
        /// </summary>
        private static void Reply(Stream stream, IList<Tuple<int, byte[]>> cells)
        {
            var body = new List<byte>();
            body.AddRange(BitConverter.GetBytes(cells.Count));
            body.AddRange(BitConverter.GetBytes(cells.Count == 0 ? 0 : 1));
            foreach (var cell in cells)
            {
                body.AddRange(BitConverter.GetBytes(cell.Item1));
                body.AddRange(BitConverter.GetBytes(cell.Item2.Length));
            }
            var reply = BitConverter.GetBytes(0).Concat(BitConverter.GetBytes(body.Count)).Concat(body).Concat(cells.SelectMany(x => x.Item2)).ToArray();
            stream.Write(reply, 0, reply.Length);
            stream.Flush();
        }
    }
}
