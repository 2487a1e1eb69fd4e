/*
 * Carries an open-study announcement, a file size and optional metadata text, serialized as one
 * OpenStudy element.
 */
using System;
using System.Xml;
using System.IO;

namespace DalvoNor
{

    public class OpenStudyMsg : MsgBody
    {
		private long fileSize = 0;
		private string metaData = null;

        public OpenStudyMsg()
        {
        }
		public OpenStudyMsg(long fileSize, string mdata)
		{
			this.fileSize = fileSize;
			this.metaData = mdata;
		}

		public long FileSize
		{
			set {fileSize = value;}
			get {return fileSize;}
		}

		public string MetaDataStr
		{
			set {metaData = value;}
			get {return metaData;}
		}

		public override string ToXML()
		{
			string xmlStr;
			xmlStr = "<OpenStudy size=\""+fileSize+"\"";
			// With metadata the element gets a CDATA child; the text is HTML-encoded first, so "&"
			// is sent as "&amp;".
			if (metaData != null)
				xmlStr += "><metaData><![CDATA["+FIHtmlUtil.HtmlEncode(metaData)+"]]></metaData></OpenStudy>";
            else
				xmlStr += "/>";
			return xmlStr;
		}

		/// <summary>
		/// Reads only the size attribute of the first OpenStudy element and then stops. The
		/// metaData child is not read, so MetaDataStr keeps its prior value. A malformed document
		/// is absorbed by the XmlException catch.
		/// </summary>
		public override void ParseXML(String xmlStr)
		{
			try 
			{
				XmlTextReader tr = new XmlTextReader(new StringReader(xmlStr)); 
				tr.XmlResolver = null;
		
				while (tr.Read())
				{
					if (tr.NodeType == XmlNodeType.Element)
					{
						if (tr.Name == "OpenStudy") 
						{
					
							while (tr.MoveToNextAttribute())
							{
								if (tr.Name == "size") 
								{
									// The text is parsed as an int before being widened to long,
									// so it must fit in an int; a FormatException or
									// OverflowException is not caught here.
									fileSize = int.Parse(tr.Value);
								}
							}
							break;
						}
					}
				}
			} 
			catch (XmlException) 
			{
			}
		}


		public override String ToString()
        {
            return "Open Study SR Size = "+fileSize
				+ " MetaData = "+metaData; 
        }

    }
}
