/*
 * Wraps one multi-valued ST element holding the image display format: value 0 is the display type
 * and value 1 is the format. Owned is set true only by the constructor that builds the element
 * from strings; wrapping an existing element leaves it false.
 */
using System;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomCommunications;

namespace Meltavex.Common.DicomCommunications.Print
{
public sealed class ImageDisplayFormatIOD{
	Element     element;
	public Element BaseElement
	{
		get{ return  element;}
		set{ 
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			if (value.Tag !=  VrDictionary.Tags.ImageDisplayFormat) {
				throw new ApplicationException("Invalid Element for Image Display Format");
			}
			element = value;
		 }
	}
    
    bool owned;
    
    public bool Owned
    {
        get { return owned; }
        set { owned = value; }
    }

	public ImageDisplayFormatIOD(string type, string format)
	{
		element    =   new Element(VrDictionary.Tags.ImageDisplayFormat,VR.ST,type);
		element.Add(format);
		owned = true;
	}

	public ImageDisplayFormatIOD(Element e)
	{
		if (e == null) {
			throw new ArgumentNullException("e");
		}
		if (e.Tag !=  VrDictionary.Tags.ImageDisplayFormat) {
			throw new ApplicationException("Invalid Element for IMAGE_DISPLAY_FORMAT");
		}
		element	=   e;
	}

	public string	DisplayType
	{
		get
		{
			// An element with no values reads as an empty string, and a non-string value reads as
			// null.
			if (element.VM == 0) return "";
			return element.GetValue(0) as string;
		}
		set
		{
			if (element.VM == 0)
			{
				element.Add(value);
			}else{
				element.SetValue(0,value);
			}
		}
	}

	public string Format
	{
		get
		{
			if (element.VM < 2) return "";
			return element.GetValue(1) as string;
		}
		set
		{
			// Setting a format on an empty element first adds STANDARD as the display type so the
			// format lands at index 1: VM 0 becomes 1, then 2.
			if (element.VM == 0)
			{
				element.Add("STANDARD");
			}
			if (element.VM == 1)
			{
				element.Add(value);
			}
			else{
				element.SetValue(1,value);
			}
		}
	}
}
}
