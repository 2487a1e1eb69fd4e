/*
 * Wraps an element list to expose the graphic data points and graphic type of a spatial
 * coordinates macro; reading GraphicData first adds an empty FL element when the tag is absent.
 */
namespace Meltavex.Common.DicomData.Iod {
	//------------- Based on CP467 ----------------------
	public sealed class SpatialCoordinatesMacroIOD : IODLegacy {
		public SpatialCoordinatesMacroIOD() {}
		public SpatialCoordinatesMacroIOD( ElementList elist ) : base ( elist ) {}
		
		//-- Graphic_Data
		public FloatList GraphicData{
			get{
				if(!elist.Exists(VrDictionary.Tags.GraphicData)){
					elist.Add(new Element(VrDictionary.Tags.GraphicData,VR.FL));
				}
				return new FloatList(elist.Get(VrDictionary.Tags.GraphicData));
			}
		}
		//- Graphic_Type
		public string GraphicType{
			get{
				return GetString(VrDictionary.Tags.GraphicType);
			}
			set{
				SetString(VrDictionary.Tags.GraphicType,VR.CS,value);
			}
		}
	}
}
