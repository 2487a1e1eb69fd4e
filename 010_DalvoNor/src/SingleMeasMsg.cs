/*
 * Carries one labeled measurement value with a unit of IN, CM or MM. It is written as a
 * SingleMeasurement element and read back from the first such element. The label passes through
 * FIHtmlUtil in both directions, while the value and unit travel as plain text.
 */
using System;
using System.Xml;
using System.IO;

public class SingleMeasMsg : DalvoNor.MsgBody
{
    public enum UnitTypes {IN, CM, MM};
    private string label;
    private double measValue;
    private UnitTypes unit;

    

    public SingleMeasMsg()
    {}
    public SingleMeasMsg (string inLabel, double inValue, UnitTypes inUnit) {
        label = inLabel;
        measValue = inValue;
        unit = inUnit;
    }
    public string MeasLabel
    {
        set { label = value; }
        get { return label; }
    }
    
    public double MeasValue
    {
        set { measValue = value; }
        get { return measValue; }
    }
    public UnitTypes MeasUnit
    {
        set {unit = value;}
        get {return unit;}
    }

    public override string ToXML()
    {
        // Value 1.2 with unit CM produces value="1.2" unit="CM" when the current culture uses a
        // point as decimal separator.
        return "<SingleMeasurement label=\"" + DalvoNor.FIHtmlUtil.HtmlEncode(MeasLabel)
            + "\" value=\"" + MeasValue + "\" unit=\"" + Enum.GetName(typeof(UnitTypes), MeasUnit) + "\"/>";
    }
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
					if (tr.Name == "SingleMeasurement") 
					{
					
						while (tr.MoveToNextAttribute())
						{
							if (tr.Name == "label") 
							{
								MeasLabel = DalvoNor.FIHtmlUtil.HtmlDecode(tr.Value);
							} 
							else if (tr.Name == "value") 
							{
                                // double.Parse uses the current culture, as the write in ToXML
                                // does; text it cannot read throws a FormatException, which is not
                                // caught.
                                MeasValue = double.Parse(tr.Value);
							} 
                            else if (tr.Name == "unit")
                            {
                                // Unit names must match IN, CM or MM exactly, including case.
                                MeasUnit = (UnitTypes)Enum.Parse(typeof(UnitTypes), tr.Value);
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
            return "Label = "+MeasLabel 
                + Environment.NewLine + "Value = "+MeasValue 
                + Environment.NewLine + "Unit = "+Enum.GetName(typeof(UnitTypes), MeasUnit);
        }
}
