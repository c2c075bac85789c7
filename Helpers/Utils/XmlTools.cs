using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Helpers.Utils.Xml
{
    /// <summary>
    /// Сериализация объектов в XML и обратно через XmlSerializer.
    /// </summary>
    public static class XmlTools
    {
        /// <summary>
        /// value must not be null: its runtime type picks the serializer.
        /// </summary>
        public static string Serialize(object value, bool withNamespaces = true, XmlWriterSettings settings = null)
        {
            var sb = new StringBuilder();
            // Without explicit settings, dropping namespaces also drops the XML declaration;
            // settings passed in are used as given, whatever withNamespaces says.
            using (var writer = XmlWriter.Create(sb, settings ?? new XmlWriterSettings { OmitXmlDeclaration = !withNamespaces }))
            {
                var namespaces = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding
                // its default xsi and xsd declarations.
                if (!withNamespaces) namespaces.Add(string.Empty, string.Empty);
                new XmlSerializer(value.GetType()).Serialize(writer, value, withNamespaces ? null : namespaces);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Any failure, null or malformed input included, returns default(T) instead of throwing.
        /// </summary>
        public static T SafeDeserialize<T>(string xml)
        {
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Unlike SafeDeserialize, file and XML errors propagate to the caller.
        /// </summary>
        public static T DeserializeFromFile<T>(string filepath)
        {
            using (var stream = File.OpenRead(filepath))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Returns false on any failure. The file may already exist by then, truncated or partly
        /// written.
        /// </summary>
        public static bool SafeSerializeToFile(object value, string filepath)
        {
            try
            {
                using (var stream = File.Create(filepath))
                {
                    new XmlSerializer(value.GetType()).Serialize(stream, value);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
