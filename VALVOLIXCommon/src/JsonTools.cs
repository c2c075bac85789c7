/*
 * Converts objects to and from JSON text with DataContractJsonSerializer, and converts that text
 * to and from bytes in a chosen encoding. The encoding defaults to UTF-8. The byte overloads only
 * add the encoding step around the string methods.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace VALVOLIX.Common
{
  public class JsonTools
  {
    private static readonly Encoding defaultEncoding = Encoding.UTF8;

    public static T Decode<T>(byte[] bytes, Encoding encoding = null) where T : class
    {
      if (encoding == null) encoding = defaultEncoding;
      return Decode<T>(encoding.GetString(bytes));
    }

    public static T Decode<T>(string json) where T : class
    {
      using (var ms = new MemoryStream())
      using (var sw = new StreamWriter(ms))
      {
        sw.Write(json);
        sw.Flush();
        // The writer left the position at the end of the stream, and the serializer reads from the
        // current position, so the stream is rewound first.
        ms.Position = 0;
        var ser = new DataContractJsonSerializer(typeof (T));
        return ser.ReadObject(ms) as T;
      }
    }

    public static byte[] Encode<T>(T data, Encoding encoding = null) where T : class
    {
      return GetBytes(GetJson(data), encoding);
    }

    public static string GetJson<T>(T data) where T : class
    {
      using (var ms = new MemoryStream())
      using (var sr = new StreamReader(ms))
      {
        // The serializer is built from the runtime type of data, not from T, so a derived instance
        // is written with its own members.
        var ser = new DataContractJsonSerializer(data.GetType());
        ser.WriteObject(ms, data);
        ms.Position = 0;
        return sr.ReadToEnd();
      }
    }

    private static byte[] GetBytes(string data, Encoding encoding = null)
    {
      if (encoding == null) encoding = defaultEncoding;
      return encoding.GetBytes(data);
    }
  }
}
