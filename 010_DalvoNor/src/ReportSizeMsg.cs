/*
 * Reads a report size announced in a ReportSize element; ToXML returns an empty string.
 */
using System;
using System.Xml;
using System.IO;

public class ReportSizeMsg : DalvoNor.MsgBody
{
    private int size = 0;

    public int RepSize {
        get { return size; }
    }
    public ReportSizeMsg()
    {

    }
    public override string ToXML() 
    {
        return "";
    }
    /// <summary>
    /// Takes size from the first ReportSize element and then stops. Without that element RepSize
    /// stays 0, and non-numeric text throws a FormatException that is not caught.
    /// </summary>
    public override void ParseXML(string xmlStr)
    {
		try 
		{
			XmlTextReader tr = new XmlTextReader(new StringReader(xmlStr)); 
			tr.XmlResolver = null;
		
			while (tr.Read())
			{
				if (tr.NodeType == XmlNodeType.Element)
				{
					if (tr.Name == "ReportSize") 
					{
					
						while (tr.MoveToNextAttribute())
						{
							if (tr.Name == "size") 
							{
								size = int.Parse(tr.Value);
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
			return "ReportSize Size = "+size; 
		}

}
