/*
 * A typed view of one graphic layer item, exposing the layer ID, order, recommended grayscale and
 * CIELab display values, and description. Each is read and written through IODLegacy helpers keyed
 * by tag.
 */
using Meltavex.Common.DicomData;
using System;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class GraphicLayerIOD : IODLegacy
	{
		public GraphicLayerIOD(){}
		public GraphicLayerIOD(ElementList el) : base (el) {}
		public string GraphicLayerID
		{
			get
			{
				return GetString(VrDictionary.Tags.GraphicLayer);
			}
			set
			{
				// Null IDs are rejected before SetString; accepted IDs are stored as CS.
				if (value == null)
					throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.GraphicLayer,VR.CS,value);
			}
		}
		public int GraphicLayerOrder
		{
			get
			{
				return GetInteger(VrDictionary.Tags.GraphicLayerOrder);
			}
			set
			{
				SetInteger(VrDictionary.Tags.GraphicLayerOrder,value);
			}
		}
		public ushort GraphicLayerRecommendedDisplayGrayscaleValue
		{
			get
			{
				return GetUShort(VrDictionary.Tags.GraphicLayerRecommendedDisplayGrayscaleValue);
			}
			set
			{
				SetUShort(VrDictionary.Tags.GraphicLayerRecommendedDisplayGrayscaleValue,value);
			}
		}
		public IntegerList GraphicLayerRecommendedDisplayCIELabValue
		{
			get
			{
				// When the tag is absent, an empty element with VR US is added before being
				// wrapped in an IntegerList. Reading this property therefore creates the tag.
				if (!BaseElementList.Exists(VrDictionary.Tags.GraphicLayerRecommendedDisplayCIELabValue))
					BaseElementList.Add(new Element(VrDictionary.Tags.GraphicLayerRecommendedDisplayCIELabValue,VR.US));
				return new IntegerList(BaseElementList.Get(VrDictionary.Tags.GraphicLayerRecommendedDisplayCIELabValue));
			}
		}
		public string GraphicLayerDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.GraphicLayerDescription);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.GraphicLayerDescription,VR.LO,value);
			}
		}
	}
}
