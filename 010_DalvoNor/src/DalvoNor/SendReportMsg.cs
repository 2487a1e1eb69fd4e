/*
 * Stores the text given to ParseXML verbatim as the report; ToXML returns an empty string.
 */
using System;

namespace DalvoNor
{
	public class SendReportMsg : MsgBody
	{
		private String msgXML;
		
		public String MsgXML
		{
			get {return msgXML;}
		}
		public override string ToXML() 
		{
			return "";
		}
		public override void ParseXML(String xmlStr)
		{
			msgXML = xmlStr;
		}
		public override String ToString()
		{
			return msgXML;
		}
	}

}
