/*
 * Builds the binary messages sent to the UDB service: a fixed greeting, and single-column SELECT
 * requests for node names and for system information. Each message is a list of fields converted
 * by BitConverter in machine byte order and joined by Glue. The two requests use the same layout
 * and differ only in the column id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALVOLIX.Common.ViPNet.Enums;

namespace VALVOLIX.Common.ViPNet.Udb
{
  public class UdbRequestCreator
  {
    public byte[] GetGreeting()
    {
      var zeroGreeting = new byte[12];
      for (var i = 0; i < zeroGreeting.Length; i++)
      {
        zeroGreeting[i] = 0;
      }

      // The greeting has 4 + 4 + 4 + 12 = 24 bytes. ViPNetHelper requires the server to echo these
      // exact bytes.
      var greetingData = new List<byte[]>
      {
        BitConverter.GetBytes((uint)0x14),
        BitConverter.GetBytes((uint)0xdeadc0de),
        BitConverter.GetBytes((uint)0xcafef00d),
        zeroGreeting
      };

      return Glue(greetingData);
    }

    public byte[] GetIdsNamesRequest()
    {
      uint columnsCount = 1;
      uint rows = 1;
      uint timeOut = 0;
      uint sqlRequestFlag = 4; // SELECT
      var sessionId = GenerateId();
      ushort escapeCharsCount = 0;
      ushort reserved = 0;
      // With columnsCount 1 this is 8 + 8 + 12 + 2 + 2 = 32. The 12 and the two 2s equal the sizes
      // of the session id and the two ushort fields sent after it.
      uint sqlRequestLen = 8 + (columnsCount * 8) + 12 + 2 + 2;
      var columnId = BitConverter.GetBytes((int)UdbCommandIds.GET_IDNAMES);

      var requestData = new List<byte[]>
      {
        BitConverter.GetBytes((uint)0xdeadbeef),
        BitConverter.GetBytes(sqlRequestLen),
        BitConverter.GetBytes(columnsCount),
        BitConverter.GetBytes(rows),
        BitConverter.GetBytes(timeOut),
        BitConverter.GetBytes(sqlRequestFlag),
        sessionId,
        BitConverter.GetBytes(escapeCharsCount),
        BitConverter.GetBytes(reserved),
        columnId.ToArray()
      };

      return Glue(requestData);
    }

    public byte[] GetSysInfoRequest()
    {
      uint columnsCount = 1;
      uint rows = 1;
      uint timeOut = 0;
      uint sqlRequestFlag = 4; // SELECT
      var sessionId = GenerateId();
      ushort escapeCharsCount = 0;
      ushort reserved = 0;
      uint sqlRequestLen = 8 + (columnsCount * 8) + 12 + 2 + 2;
      var columnId = BitConverter.GetBytes((int)UdbCommandIds.GET_SYSINFO);

      var requestData = new List<byte[]>
      {
        BitConverter.GetBytes((uint)0xdeadbeef),
        BitConverter.GetBytes(sqlRequestLen),
        BitConverter.GetBytes(columnsCount),
        BitConverter.GetBytes(rows),
        BitConverter.GetBytes(timeOut),
        BitConverter.GetBytes(sqlRequestFlag),
        sessionId,
        BitConverter.GetBytes(escapeCharsCount),
        BitConverter.GetBytes(reserved),
        columnId.ToArray()
      };

      return Glue(requestData);
    }

    /// <summary>
    /// Builds a 12-byte id from the local tick count. Bytes 0-7 hold the ticks and bytes 8-11
    /// repeat bytes 0-3. Two calls within the same tick give the same id.
    /// </summary>
    private static byte[] GenerateId()
    {
      var ticks = DateTime.Now.Ticks;
      var id = new byte[12];
      BitConverter.GetBytes(ticks).CopyTo(id, 0);
      for (var i = 0; i < 4; i++)
        id[i + 8] = id[i];
      return id;
    }

    /// <summary>
    /// Joins the parts in list order into one new array; a null or empty list gives null.
    /// </summary>
    private static byte[] Glue(IList<byte[]> data)
    {
      if (data == null || data.Count == 0)
      {
        return null;
      }

      var totalLength = data.Select(x => x.Length).Sum();
      var result = new byte[totalLength];
      var offset = 0;
      foreach (var part in data)
      {
        part.CopyTo(result, offset);
        offset += part.Length;
      }

      return result;
    }
  }
}
