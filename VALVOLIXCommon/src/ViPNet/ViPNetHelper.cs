/*
 * Queries the local UDB service over TCP for the node list and for system information. Each public
 * method opens its own connection and sends the greeting, and the server must echo it byte for
 * byte. Then one request is sent and the reply is parsed with UdbResponseParser. The socket is
 * closed in finally. Errors are logged and returned as an empty list or null instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using VALVOLIX.Common.ViPNet.Udb;
using NLog;

namespace VALVOLIX.Common.ViPNet
{
  public class ViPNetHelper
  {
    private static readonly Logger log = LogManager.GetLogger(typeof (ViPNetHelper).ToString());

    private const int ViPNetUdbPort = 2047;

    /// <summary>
    /// After the request, two responses are read. The first is read and discarded; only the second,
    /// read after the pause, is parsed.
    /// </summary>
    public IList<ViPNetNodeInfo> GetAll()
    {
      Socket socket = null;
      try
      {
        var endPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), ViPNetUdbPort);
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.Connect(endPoint);
        var udbRequestCreator = new UdbRequestCreator();
        var greetingRequest = udbRequestCreator.GetGreeting();
        socket.Send(greetingRequest);
        log.Debug("Send greeting: {0}.", BitConverter.ToString(greetingRequest).Replace("-", string.Empty));
        var greetingResponse = DoRead(socket, greetingRequest.Length);
        // A greeting that is not echoed exactly ends the exchange with an empty list and writes
        // nothing to the error log.
        if (!Compare(greetingRequest, greetingResponse))
        {
          return new List<ViPNetNodeInfo>();
        }

        var idsNamesRequest = udbRequestCreator.GetIdsNamesRequest();
        log.Debug("Send IdsNamesRequest: {0}.", BitConverter.ToString(idsNamesRequest).Replace("-", string.Empty));
        socket.Send(idsNamesRequest);
        ReadResponse(socket);

        // Без паузы второй запрос не отрабатывает.
        Thread.Sleep(500);

        var idNamesResponse = ReadResponse(socket);
        var udbResponseParser = new UdbResponseParser();
        return udbResponseParser.ParseIdNamesResponse(idNamesResponse).ToList();
      }
      catch (Exception ex)
      {
        log.Error(ex, "Error communicating with ViPNet.");
        return new List<ViPNetNodeInfo>();
      }
      finally
      {
        if (socket != null)
        {
          socket.Close();
        }
      }
    }

    /// <summary>
    /// Uses the same handshake as GetAll, but reads a single response. A null return means either
    /// an error or a greeting that was not echoed.
    /// </summary>
    public ViPNetSysInfo GetSysInfo()
    {
      Socket socket = null;
      try
      {
        var endPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), ViPNetUdbPort);
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.Connect(endPoint);
        var udbRequestCreator = new UdbRequestCreator();
        var greetingRequest = udbRequestCreator.GetGreeting();
        log.Debug("Send greeting: {0}.", BitConverter.ToString(greetingRequest).Replace("-", string.Empty));
        socket.Send(greetingRequest);
        var acceptGreetingResponse = DoRead(socket, greetingRequest.Length);
        if (!Compare(greetingRequest, acceptGreetingResponse))
        {
          return null;
        }

        var sysInfoRequest = udbRequestCreator.GetSysInfoRequest();
        log.Debug("Send SysInfoRequest: {0}.", BitConverter.ToString(sysInfoRequest).Replace("-", string.Empty));
        socket.Send(sysInfoRequest);
        var sysInfoResponse = ReadResponse(socket);
        var udbResponseParser = new UdbResponseParser();
        return udbResponseParser.ParseSysInfoResponse(sysInfoResponse);
      }
      catch (Exception ex)
      {
        log.Error(ex, "Error communicating with ViPNet.");
        return null;
      }
      finally
      {
        if (socket != null)
        {
          socket.Close();
        }
      }
    }

    /// <summary>
    /// Compares the arrays byte by byte; two null arrays count as unequal.
    /// </summary>
    private static bool Compare(byte[] a, byte[] b)
    {
      if (a == null || b == null)
      {
        return false;
      }

      if (a.Length != b.Length)
      {
        return false;
      }

      for (var i = 0; i < a.Length; i++)
      {
        if (a[i] != b[i])
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Reads exactly length bytes, at most 16384 per Receive call, because Receive may return fewer
    /// bytes than asked. Each receive of 0 bytes uses one of five retries and waits 100 ms. The
    /// retry count is not reset, so the sixth zero-byte receive returns null. For example, 24 bytes
    /// arriving as 10 and then 14 fill the buffer in two passes.
    /// </summary>
    private static byte[] DoRead(Socket socket, int length)
    {
      log.Debug("Read {0} bytes from socket.", length);
      const int piece = 16384;
      byte[] data = new byte[length];
      int totalReceived = 0, retriesLeft = 5;
      while (totalReceived < length)
      {
        var nowRemained = length - totalReceived;
        var receive = nowRemained > piece ? piece : nowRemained;
        var received = socket.Receive(data, totalReceived, receive, SocketFlags.None);
        log.Debug("Requested length {0}. Start {1}. ReadLen {2}. Current length {3}.", length, totalReceived, receive, received);
        if (received == 0)
        {
          if (retriesLeft == 0)
            return null;
          retriesLeft--;
          Thread.Sleep(100);
        }

        totalReceived += received;
      }
      log.Debug("Received from socket: {0}.", BitConverter.ToString(data).Replace("-", string.Empty));
      return data;
    }

    /// <summary>
    /// Reads one reply in three steps. First an 8-byte header, whose bytes 4-7 give the body
    /// length. Then the body, which starts with column and row counts followed by an id and a
    /// length for each column. Last, rows × the sum of the column lengths bytes of row data.
    /// </summary>
    private static UdbResponse ReadResponse(Socket socket)
    {
      log.Debug("Start read response");
      var responseHeadData = DoRead(socket, 8);
      var bodyLength = (int)BitConverter.ToUInt32(responseHeadData, 4);
      log.Debug("Header: {0}.", BitConverter.ToString(responseHeadData).Replace("-", string.Empty));
      var body = DoRead(socket, bodyLength);
      log.Debug("Body: {0}.", BitConverter.ToString(body).Replace("-", string.Empty));
      var cols = BitConverter.ToInt32(body, 0);
      var rows = BitConverter.ToInt32(body, 4);

      var response = new UdbResponse
      {
        ColumnIds = new List<int>(),
        Data = new List<List<byte[]>>()
      };

      var index = 8;
      var columnLengths = new List<int>();
      var rowLength = 0;

      // For example, 2 columns with lengths 4 and 32 give a rowLength of 36, so 3 rows read 108
      // bytes.
      for (var i = 0; i < cols; i++)
      {
        var colId = BitConverter.ToInt32(body, index);
        response.ColumnIds.Add(colId);
        index += 4;
        var colLen = BitConverter.ToInt32(body, index);
        columnLengths.Add(colLen);
        rowLength += colLen;
        index += 4;
      }

      log.Debug("Columns: {0}. Rows:{1}. RowLength: {2}", cols, rows, rowLength);

      var data = DoRead(socket, rowLength * rows);
      log.Debug("Data: {0}.", BitConverter.ToString(data).Replace("-", string.Empty));

      index = 0;
      for (var i = 0; i < rows; i++)
      {
        var row = new List<byte[]>();
        foreach (var colLen in columnLengths)
        {
          // Values are cut from the flat data in column order, one row after another, and each
          // value is copied into its own array.
          byte[] value = data.Skip(index).Take(colLen).ToArray();
          index += colLen;
          row.Add(value);
        }

        response.Data.Add(row);
      }

      log.Debug("End read response");
      return response;
    }
  }
}
