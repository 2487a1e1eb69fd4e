/*
 * Asks the other side for measurements of one label and MeasurementType, serialized as a
 * RequestMeasurements element with id and type attributes. ParseXML reads those attributes back
 * from the first such element.
 */
using System;
using System.Xml;
using System.IO;

namespace DalvoNor
{
	public class RequestMeasurementsMsg : MsgBody
	{
        private string id;
        private MeasurementType type;

        public string ID
        {
            set {id = value;}
            get {return id;}
        }
        public MeasurementType MeasType
        {
			set {type = value;}
			get {return type;}
        }

        public RequestMeasurementsMsg()
		{

		}
		public RequestMeasurementsMsg(string inID, MeasurementType inType)
		{
			id = inID;
			type = inType;
		}

		public override string ToXML()
		{
			// The id is written without encoding, and type is written as its enum member name, for
			// example type="two_d_area".
			return "<RequestMeasurements id=\""+id+"\" type=\""+type+"\"/>";
		}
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
						if (tr.Name == "RequestMeasurements") 
						{
					
							while (tr.MoveToNextAttribute())
							{
								if (tr.Name == "id") 
								{
									id = tr.Value;
								} 
								else if (tr.Name == "type") 
								{
									// Enum.Parse is case-sensitive here and throws
									// ArgumentException for an unknown name, which the
									// XmlException catch does not handle.
									type = (MeasurementType)Enum.Parse(typeof(MeasurementType), tr.Value);
								} 							}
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
			return "Request Measurements id: "+id+" type: "+ type;
		}
	}
}
