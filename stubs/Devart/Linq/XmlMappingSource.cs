// Stand-in for Devart's XmlMappingSource (Devart.Data.Linq.Mapping): a mapping read from the
// XML mapping text. It keeps the parsed document; the text must be well-formed XML.
using System.Xml.Linq;

namespace Devart.Data.Linq.Mapping
{
	public sealed class XmlMappingSource : MappingSource
	{
		private XmlMappingSource(XDocument document)
		{
			Document = document;
		}

		public XDocument Document { get; private set; }

		public static XmlMappingSource FromXml(string xml)
		{
			return new XmlMappingSource(XDocument.Parse(xml));
		}
	}
}
