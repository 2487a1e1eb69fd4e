/*
 * Describes a video adapter for XML serialization and builds one for each WMI
 * Win32_VideoController instance. FromRuntime copies each WMI property only when its value is
 * non-null and of exactly the expected CLR type. Properties that are missing or of another type
 * keep their defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Xml.Serialization;
using Meltavex.PACS.Graphics.Win32;

namespace Meltavex.PACS.Graphics.Hardware {
	[Serializable]
	public class GraphicsCard {
		/// <summary> Default constructor </summary>
		public GraphicsCard() {}

		[XmlAttribute]
		public string Id { get; set; }
		[XmlAttribute]
		public string PnpId { get; set; }
		[XmlAttribute]
		public string Name { get; set; }
		[XmlAttribute]
		public uint Memory { get; set; }
		[XmlAttribute]
		public uint ErrorCode { get; set; }
		[XmlAttribute]
		public string DriverVersion { get; set; }
		[XmlAttribute]
		public DateTime DriverDate { get; set; }

		/// <summary>
		/// This list starts empty, and FromRuntime adds nothing to it.
		/// </summary>
		List<Display> _displays = new List<Display>();
		[XmlElement("Display")]
		public List<Display> Displays { get { return _displays; } }

		public static List<GraphicsCard> FromRuntime()
		{
			List<GraphicsCard> result = new List<GraphicsCard>();
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_VideoController"))
			{
				foreach (ManagementObject obj in searcher.Get())
				{
					GraphicsCard card = new GraphicsCard();
					object o = obj.Properties["DeviceID"].Value;
					if (o != null && o.GetType() == typeof(string)) card.Id = (string)o;

					o = obj.Properties["PNPDeviceID"].Value;
					if (o != null && o.GetType() == typeof(string)) card.PnpId = (string)o;

					o = obj.Properties["Name"].Value;
					if (o != null && o.GetType() == typeof(string)) card.Name = (string)o;

					o = obj.Properties["AdapterRAM"].Value;
					// AdapterRAM is reported by WMI as a 32-bit byte count.
					if (o != null && o.GetType() == typeof(uint)) card.Memory = (uint)o;

					o = obj.Properties["ConfigManagerErrorCode"].Value;
					if (o != null && o.GetType() == typeof(uint)) card.ErrorCode = (uint)o;

					o = obj.Properties["DriverVersion"].Value;
					if (o != null && o.GetType() == typeof(string)) card.DriverVersion = (string)o;

					o = obj.Properties["DriverDate"].Value;
					if (o != null && o.GetType() == typeof(string))
					{
						// WMI datetimes are CIM strings that begin with yyyyMMdd, so the first
						// eight characters carry the date. If parsing fails, DriverDate keeps its
						// default.
						string dateString = ((string)o).Substring(0, 8);
						DateTime callocDate;
						if (DateTime.TryParseExact(dateString, new [] { "yyyyMMdd" }, null, DateTimeStyles.None, out callocDate))
							card.DriverDate = callocDate;
					}

					// Each WMI object yields a card, even when none of its properties could be
					// read.
					result.Add(card);
				}
			}
			return result;
		}
	}
}
