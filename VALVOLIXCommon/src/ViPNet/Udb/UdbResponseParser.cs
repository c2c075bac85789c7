/*
 * Turns a raw UdbResponse into node or system-info objects. It walks the column ids alongside each
 * row's values, matched by position. Column ids that the switches do not list are ignored. Strings
 * are decoded with Encoding.Default, then whitespace and NUL padding are trimmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using VALVOLIX.Common.ViPNet.Enums;

namespace VALVOLIX.Common.ViPNet.Udb
{
  public class UdbResponseParser
  {
    public List<ViPNetNodeInfo> ParseIdNamesResponse(UdbResponse response)
    {
      return response.Data.Select(x => ParseIdNamesRow(response.ColumnIds, x)).ToList();
    }

    public ViPNetSysInfo ParseSysInfoResponse(UdbResponse response)
    {
      // Only the first row is read; an empty Data list makes First throw.
      return ParseSysInfoRow(response.ColumnIds, response.Data.First());
    }

    private ViPNetNodeInfo ParseIdNamesRow(List<int> columnIds, List<byte[]> data)
    {
      var info = new ViPNetNodeInfo();
      for (var i = 0; i < columnIds.Count; i++)
      {
        var id = columnIds.ElementAt(i);
        var value = data.ElementAt(i);
        switch (id)
        {
          case (int)IdNamesResponseColumns.GIDNAMES_ID:
            // The id bytes are reversed before hex formatting, so the bytes 01 02 03 04 become
            // "04030201".
            info.ViPNetAddress = BitConverter.ToString(value.Reverse().ToArray()).Replace("-", "");
            break;
          case (int)IdNamesResponseColumns.GIDNAMES_NAME:
            info.Name = ParseString(value);
            break;
          case (int)IdNamesResponseColumns.GIDNAMES_IPLIST:
            info.IpAddresses = ParseIpAddresses(value);
            break;
        }
      }

      return info;
    }

    private List<string> ParseIpAddresses(byte[] data)
    {
      var list = new List<string>();
      if (data == null || data.Length < 4)
      {
        return list;
      }

      var count = data.Length / 4;
      for (var i = 0; i < count; i++)
      {
        var ip = string.Format("{0}.{1}.{2}.{3}", data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        if (ip == "0.0.0.0")
        {
          break;
        }

        list.Add(ip);
      }

      return list;
    }

    private string ParseString(byte[] data)
    {
      return Encoding.Default.GetString(data).Trim().Trim('\0');
    }

    /// <summary>
    /// Copies host name, name and network name straight into the result. The two user-name strings
    /// are kept apart until the end. The three ids in the first case group are skipped.
    /// </summary>
    private ViPNetSysInfo ParseSysInfoRow(List<int> columnIds, List<byte[]> data)
    {
      const int loginUser = (int)GetSysInfoResponseColumns.GINFO_ABN_NAME;
      const int takenChainUser = (int)GetSysInfoResponseColumns.GINFO_NET_NUM;
      const int takenTokenUser = (int)GetSysInfoResponseColumns.GINFO_LIC_OWNER;
      const int lastTime = (int)GetSysInfoResponseColumns.GIINFO_USERACT;
      const int loginName = (int)GetSysInfoResponseColumns.GINFO_USERNAME;
      const int hostName = (int)GetSysInfoResponseColumns.GINFO_HOSTNAME;
      const int name = (int)GetSysInfoResponseColumns.GINFO_NAME;
      const int netName = (int)GetSysInfoResponseColumns.GINFO_NETNAME;
      const int lastColumn = (int)GetSysInfoResponseColumns.GINFO_IPONLY;

      var info = new ViPNetSysInfo();

      string username = string.Empty;
      string systemname = string.Empty;

      for (var i = 0; i < columnIds.Count; i++)
      {
        // ElementAt(i) needs each row to have at least as many values as there are column ids.
        var value = data.ElementAt(i);

        switch (columnIds.ElementAt(i))
        {
          case takenChainUser:
          case takenTokenUser:
          case lastColumn:
            break;

          case loginUser:
            systemname = ParseString(value);
            break;

          case loginName:
            username = ParseString(value);
            break;

          case hostName:
            info.HostName = ParseString(value);
            break;

          case name:
            info.Name = ParseString(value);
            break;

          case netName:
            info.NetName = ParseString(value);
            break;

          case lastTime:
            info.LastActivity = ParseTime(value);
            break;
        }
      }

      // The login name is used when it has any non-space text. Otherwise the GINFO_ABN_NAME value
      // is used, and the result is empty if neither column was present.
      info.CurrentUserName = string.IsNullOrWhiteSpace(username) ? systemname : username;
      return info;
    }

    private DateTime? ParseTime(byte[] data)
    {
      // Only a 4-byte value, seconds since 1970 (UTC), is converted; any other length yields null.
      if (data == null || data.Length != 4)
      {
        return null;
      }

      return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(BitConverter.ToUInt32(data, 0));
    }
  }
}
