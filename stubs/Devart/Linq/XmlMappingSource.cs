// Stand-in for Devart's XmlMappingSource (Devart.Data.Linq.Mapping): a mapping read from the
// XML mapping text. It keeps the parsed document; the text must be well-formed XML.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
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

		// Reads the mapping from the calling assembly's resource of that name (or ending in
		// "." and that name); null when it has none.
		public static XmlMappingSource FromResource(string resourceName)
		{
			var assembly = Assembly.GetCallingAssembly();
			var name = assembly.GetManifestResourceNames()
				.FirstOrDefault(n => n == resourceName || n.EndsWith("." + resourceName, StringComparison.Ordinal));
			if (name == null)
				return null;
			using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
				return FromXml(reader.ReadToEnd());
		}
	}
}
