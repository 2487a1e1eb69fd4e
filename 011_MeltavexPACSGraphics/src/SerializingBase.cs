/*
 * Base class whose XmlAnyElement and XmlAnyAttribute arrays collect any XML the derived type does
 * not map, so XmlSerializer writes it back and a load-save round trip keeps it. The two static
 * helpers turn an instance into an XML string and back, using the serializer for the static type
 * T.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// Supports serializing/deserializing instances of the derived type, preserving unknown XML elements and attributes it finds.
    /// </summary>
    [Serializable]
    public class SerializingBase
    {
        [XmlAnyElement]
        public XmlElement[] UnknownXmlElements { get; set; }
        
        [XmlAnyAttribute]
        public XmlAttribute[] UnknownXmlAttributes { get; set; }

        /// <summary>
        /// A null instance yields null rather than an empty string.
        /// </summary>
        public static string SerializeToString<T>(T instance) where T : class
        {
            string xml = null;
            if (instance != null)
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                XmlSerializer xs = new XmlSerializer(typeof(T));
                StringBuilder builder = new StringBuilder();
                XmlWriterSettings settings = new XmlWriterSettings();
                // No XML declaration is written, so the result can be embedded inside other XML
                // text.
                settings.OmitXmlDeclaration = true;
                settings.Indent = true; // Format xml
                // Newlines inside values are written as they are, not normalized.
                settings.NewLineHandling = NewLineHandling.None;
                settings.NewLineOnAttributes = false;
                settings.NamespaceHandling = NamespaceHandling.OmitDuplicates;
                using (XmlWriter writer = XmlWriter.Create(builder, settings))
                {
                    xs.Serialize(writer, instance, ns);
                }
                xml = builder.ToString();
            }
            return xml;
        }

        public static T DeserializeFromString<T>(string str) where T : class
        {
            T instance = default(T);
            // Null, empty or whitespace-only input returns null instead of throwing.
            if (!string.IsNullOrWhiteSpace(str))
            {
                using (StringReader reader = new StringReader(str))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(T));
                    instance = (T)xs.Deserialize(reader);
                }
            }
            return instance;
        }
    }
}
