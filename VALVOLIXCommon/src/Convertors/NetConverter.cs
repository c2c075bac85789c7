/*
 * Turns a bracketed network log line into src, spt, dst, dpt and proto fields. It falls back to a
 * single escaped msg field when there are fewer than five bracketed parts or when parsing throws.
 * Either result becomes empty if its UTF-8 size is over lastSize. LocalhostIpToNormalIp maps
 * exactly "::1" and any casing of localhost to 127.0.0.1.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace VALVOLIX.Common.Convertors
{
    public class NetConverter
    {
        public static string Create(string data, int lastSize)
        {
            try
            {
                var items = data.Split(new[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                items = items.Select(x => x.Trim()).Where(x => x != string.Empty).ToArray();

                if (items.Length < 5)
                {
                    return GetMsgParameter(data, lastSize);
                }

            items[4] = items[4].Replace(" ", string.Empty);
            var index = items[4].IndexOf('}');
            var protocol = string.Empty;
            if (index >= 0)
            {
                protocol = items[4].Substring(1, index - 1);
                items[4] = items[4].Substring(index + 1);
            }

            var result = new StringBuilder();
            var addresses = items[4].Split(new[] { "->" }, StringSplitOptions.RemoveEmptyEntries);
            // A part without "->" has only one address, so addresses[1] throws and the catch uses
            // the msg form.
            var source = addresses[0];
            var destination = addresses[1];

            index = source.IndexOf(':');
            if (index > 0)
            {
                result.Append(" src=" + source.Substring(0, index));
                result.Append(" spt=" + source.Substring(index + 1));
            }
            else
            {
                result.Append(" src=" + source);
                result.Append(" spt=");
            }

            index = destination.IndexOf(':');
            if (index > 0)
            {
                result.Append(" dst=" + destination.Substring(0, index));
                result.Append(" dpt=" + destination.Substring(index + 1));
            }
            else
            {
                result.Append(" dst=" + destination);
                result.Append(" dpt=");
            }

            result.Append(" proto=" + protocol);

            var resultStr = result.ToString();
            return Encoding.UTF8.GetByteCount(resultStr) > lastSize ? string.Empty : resultStr;
            }
            catch
            {
                return GetMsgParameter(data, lastSize);
            }
        }

        public static string LocalhostIpToNormalIp(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return value.Equals("::1") || value.ToLower() == "localhost" ? "127.0.0.1" : value;
        }

        private static string EscapeSymbols(string log)
        {
            // A backslash is added before each "=" that is not already preceded by one, including
            // one at the very start, so a=b\=c becomes a\=b\=c.
            return Regex.Replace(log, @"((?<=[^\\])|(?<=^))=", @"\=");
        }

        private static string GetMsgParameter(string logMessage, int lastSize)
        {
            var log = " msg=" + EscapeSymbols(logMessage);
            return Encoding.UTF8.GetByteCount(log) <= lastSize ? log : string.Empty;
        }
    }
}
