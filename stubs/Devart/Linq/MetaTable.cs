// Part of the stand-in for Devart's LinqConnect (Devart.Data.Linq): one entity type's table and
// columns, as the XML mapping (the System.Data.Linq mapping format) names them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Devart.Data.Linq.Mapping;

namespace Devart.Data.Linq
{
	internal sealed class MetaTable
	{
		internal sealed class MetaColumn
		{
			public string Name;
			public PropertyInfo Member;
			public bool IsPrimaryKey;
			public bool IsDbGenerated;
		}

		private MetaTable(string name, List<MetaColumn> columns)
		{
			Name = name;
			Columns = columns;
		}

		public string Name { get; private set; }

		public List<MetaColumn> Columns { get; private set; }

		public IEnumerable<MetaColumn> Keys
		{
			get { return Columns.Where(c => c.IsPrimaryKey); }
		}

		/// <summary>
		/// Only an XmlMappingSource is read here, so any other source throws
		/// InvalidOperationException, as does a type the XML does not name; LinqConnect also maps
		/// attributed classes.
		/// </summary>
		public static MetaTable For(Type entityType, MappingSource mapping)
		{
			var xml = mapping as XmlMappingSource;
			var type = xml == null ? null : xml.Document.Descendants()
				.FirstOrDefault(e => e.Name.LocalName == "Type" && (string)e.Attribute("Name") == entityType.FullName);
			if (type == null)
				throw new InvalidOperationException(string.Format("The mapping has no table for {0}.", entityType.FullName));
			var columns = type.Elements().Where(e => e.Name.LocalName == "Column").Select(e => new MetaColumn
			{
				Member = entityType.GetProperty((string)e.Attribute("Member")),
				Name = (string)e.Attribute("Name") ?? (string)e.Attribute("Member"),
				IsPrimaryKey = (bool?)e.Attribute("IsPrimaryKey") ?? false,
				IsDbGenerated = (bool?)e.Attribute("IsDbGenerated") ?? false
			}).ToList();
			return new MetaTable((string)type.Parent.Attribute("Name"), columns);
		}

		public object[] Values(object entity)
		{
			return Columns.Select(c => c.Member.GetValue(entity, null)).ToArray();
		}

		public string Key(object entity)
		{
			return string.Join("\u0001", Keys.Select(c => Convert.ToString(c.Member.GetValue(entity, null))));
		}

		public void Set(object entity, MetaColumn column, object value)
		{
			var type = Nullable.GetUnderlyingType(column.Member.PropertyType) ?? column.Member.PropertyType;
			column.Member.SetValue(entity, value == null || value is DBNull ? null : Convert.ChangeType(value, type), null);
		}
	}
}
