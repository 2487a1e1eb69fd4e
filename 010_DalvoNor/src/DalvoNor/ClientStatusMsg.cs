/*
 * Holds a client's kind and connection flag and converts them to and from a one-element
 * ClientStatus XML string; ParseXML reads the attributes that ToXML writes, so the two round-trip.
 */
using System;
using System.Xml;
using System.IO;

namespace DalvoNor
{
    public class ClientStatusMsg : MsgBody
    {
		private enum ClientTypes
		{
			REPORTER, 
			VIEWER
		}
		private bool connected;
		private ClientTypes clientType;
		
		public ClientStatusMsg()
		{
		}
		
		public Boolean Connected
		{
			get
			{
				return this.connected;
			}
		}
		
		/// <summary>
		/// Writes the enum name and the bool's text (True or False), which Enum.Parse and
		/// Convert.ToBoolean read back.
		/// </summary>
		public override String ToXML()
		{
			String msgStr = "<ClientStatus id=\"" + this.clientType + "\" connected=\"" + this.connected + "\"/>";
			return msgStr;
		}
		
		public override void ParseXML(String xmlStr)
		{
			try
			{
				TextReader sr = new StringReader(xmlStr);
				XmlTextReader xmlr = new XmlTextReader(sr);
				xmlr.DtdProcessing = DtdProcessing.Prohibit;
				xmlr.XmlResolver = null;
				while (xmlr.Read())
				{
					if (xmlr.NodeType == XmlNodeType.Element)
					{
						if (xmlr.Name == "ClientStatus")
						{
							while (xmlr.MoveToNextAttribute())
							{
								if (xmlr.Name == "id")
								{
									this.clientType = (ClientTypes)Enum.Parse(typeof(ClientTypes), xmlr.Value);
								}
								else if (xmlr.Name == "connected")
								{
									this.connected = Convert.ToBoolean(xmlr.Value);
								}
							}
							// Only the first ClientStatus element is read; malformed XML is
							// swallowed below, keeping earlier field values.
							break;
						}
					}
				}
			}
			catch (XmlException)
			{
			}
		}

		public override string ToString()
		{
			return "Client Status id = " + this.clientType + " connected = " + this.connected;
		}
    }
}
