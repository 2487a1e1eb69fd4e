/*
 * Describes an image by format and byte size. It is written as one Image element and read back
 * from the first such element; unknown attributes and other elements are ignored.
 */
using System;
using System.Xml;
using System.IO;

public class ImageMsg : DalvoNor.MsgBody 
{
	public enum ImageType {JPG, GIF, PNG}; 

	private ImageType imgType;
	private long imgSize;

	public ImageMsg()
	{
	}
	public ImageMsg(ImageType type, long size)
	{
		imgType = type;
		imgSize = size;
	}

	public ImageType ImgType
	{
		get {return imgType;}
		set {imgType = value;}
	}

	public long ImgSize
	{
		get {return imgSize;}
		set {imgSize = value;}
	}

	public override String ToXML()
	{
		// For a 2048-byte PNG this yields <Image type="PNG" size="2048"/>.
		return "<Image type=\""+Enum.GetName(typeof(ImageType), imgType)+"\" size=\""+imgSize+"\"/>";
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
					if (tr.Name == "Image") 
					{
					
						while (tr.MoveToNextAttribute())
						{
							if (tr.Name == "type") 
							{
								// The type must be exactly JPG, GIF or PNG; any other name makes
								// Enum.Parse throw, and that exception is not caught here.
								imgType = (ImageType)Enum.Parse(typeof(ImageType), tr.Value);
							} 
							else if (tr.Name == "size") 
							{
								// Parsed as int, so a size past int.MaxValue throws.
								imgSize = int.Parse(tr.Value);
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
		return  "Image Type = "+Enum.GetName(typeof(ImageType), imgType)
			+ Environment.NewLine + "Image Size = "+imgSize;
	}

}
