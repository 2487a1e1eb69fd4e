/*
 * Turns a list of MeasurementValue objects into an FI_REMEASURE XML document, encoded as UTF-8
 * bytes at construction and exposed through MeasXML. ToXML writes only a SendMeasurements element
 * with that byte count, not the measurements themselves.
 */
using System;
using System.Collections;
using System.Text;


public class SendMeasurementsMsg : DalvoNor.MsgBody
{
    private byte[] measXML;
    private ArrayList measurements;
	private long size = 0;

    public SendMeasurementsMsg(ArrayList measurements)
    {
        this.measurements = measurements;
        CreateMeasurementXML();
    }
    public byte[] MeasXML
    {
        get {return measXML;}
    }

    public override string ToXML()
    {
		// Size is the UTF-8 byte count, not the character count. It is stored only here, so
		// ToString shows 0 until ToXML has run.
		size = measXML.Length;      
		return "<SendMeasurements size=\""+size+"\"/>";
	}
    public override void ParseXML(string xmlStr)
    {
    }

    public override string ToString()
    {
        return "SendMeasurements size = "+size;
    }

    private void CreateMeasurementXML()
    {
		string xmlStr = "";

        // An empty list yields an empty string and zero bytes, so ToXML reports size 0.
        if (measurements.Count > 0)
        {
            xmlStr = "<FI_REMEASURE>" + Environment.NewLine;
            xmlStr += "<DI K=\"NumberOfValues\" T=\"2\" V=\"" + measurements.Count + "\"/>" + Environment.NewLine;

            int i = 0;
            // Each element must be a MeasurementValue; any other object throws
            // InvalidCastException during the loop.
            foreach(DalvoNor.MeasurementValue m in measurements)
            {
                // Entries follow a NumberOfValues entry holding the count and are keyed by
                // position as Value000, Value001 and so on.
                xmlStr += "<DI K=\"Value" + PadString(i) + "\" T=\"0\">" + Environment.NewLine;

                // For Id "IVSd" and type two_d_distance, Description is "IVSd two_d_distance" and
                // FindingId is "IVSd.two_d_distance"; the text is inserted unescaped.
                xmlStr += "<DI K=\"Description\" T=\"1\" V=\"" + m.Id + " " 
                    + m.MeasType + "\"/>" + Environment.NewLine;
                xmlStr += "<DI K=\"FindingId\" T=\"1\" V=\"" + m.Id + "." 
                    + m.MeasType + "\"/>" + Environment.NewLine;
                xmlStr += "<DI K=\"Label\" T=\"1\" V=\"" + m.Id + "\"/>" + Environment.NewLine;
                xmlStr += "<DI K=\"ResultToUse\" T=\"1\" V=\"\"/>" + Environment.NewLine;
                xmlStr += "<DI K=\"Unit\" T=\"1\" V=\"" + m.DisplayUnit + "\"/>" + Environment.NewLine;
                xmlStr += "<DI K=\"Value\" T=\"1\" V=\"\"/>" + Environment.NewLine;
                xmlStr += "<DI K=\"ValueToUse\" T=\"1\" V=\"" + m.DisplayValue + 
                    "\"/>" + Environment.NewLine;

                xmlStr += "</DI>";
                i++;
            }
            xmlStr += "</FI_REMEASURE>";
        }

		//Create the byte result 
        UTF8Encoding utf8 = new UTF8Encoding();
        measXML = utf8.GetBytes(xmlStr);

	}
        /// <summary>
        /// Pads the number with leading zeroes to three digits
        /// </summary>
        /// <param name="count">Int</param>
        /// <returns>String</returns>
    private string PadString(int count)
    {
        // 7 gives "007" and 42 gives "042"; from 100 up no zeroes are added, so 1234 stays "1234".
        string tmp = "";
        int numZeroes = 0;
        if (count < 10)
            numZeroes = 2;
        else if (count < 100)
            numZeroes = 1;
        while (numZeroes > 0)
        {
            tmp += "0";
            numZeroes--;

        }
        return tmp + count;

    }
}
