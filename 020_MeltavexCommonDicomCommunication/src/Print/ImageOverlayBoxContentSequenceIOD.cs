/*
 * Wraps the image overlay box content sequence element, with per-item accessors that take miIndex
 * to choose the sequence item. String setters reject null and pass CS as the VR, while the
 * magnify-to-columns value goes through the unsigned short helpers. The overlay pixel data
 * sequence is the one accessor without an index.
 */
using System;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomCommunications;

namespace Meltavex.Common.DicomCommunications.Print
{
	public sealed class ImageOverlayBoxContentSequenceIOD : SQIOD
	{
		/// <summary>
		/// The parameterless constructor starts a sequence under the overlay box content tag; the
		/// element constructor accepts only an element with that tag.
		/// </summary>
		public ImageOverlayBoxContentSequenceIOD() : base(VrDictionary.Tags.ImageOverlayBoxContentSequenceRetired){}
		public ImageOverlayBoxContentSequenceIOD(Element e) : base(e){
		    if (e == null) {
		        throw new ArgumentNullException("e");
		    }
		    if (e.Tag != VrDictionary.Tags.ImageOverlayBoxContentSequenceRetired) {
		       throw new ApplicationException("Invalid element for IMAGE_OVERLAY_BOX_CONTENT_SEQUENCE");
		    }
		}

		public Uid SOPInstanceUID(int miIndex)
		{
			return GetUid(VrDictionary.Tags.SopInstanceUid,miIndex);
		}
		/// <summary>
		/// SetUid takes the value before the index, the reverse of the other setters here.
		/// </summary>
		public void SOPInstanceUID(Uid val, int miIndex)
		{
			SetUid(VrDictionary.Tags.SopInstanceUid, val, miIndex);
		}

		public OverlayPixelDataSequenceIOD OverlayPixelDataSequence{
		    get {
				// Unlike the indexed accessors, this checks for and adds the overlay pixel data
				// sequence on the wrapped element as a whole and fetches it with
				// GetSequenceElement rather than per item, adding an empty SQ element on first
				// read.
				if (!e.Exists(VrDictionary.Tags.OverlayPixelDataSequenceRetired))
				{
					e.Add(new Element(VrDictionary.Tags.OverlayPixelDataSequenceRetired,VR.SQ));
				}
				return new OverlayPixelDataSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.OverlayPixelDataSequenceRetired));
		    }
		}

		public string OverlayOrImageMagnification(int miIndex){
			return GetString(VrDictionary.Tags.OverlayOrImageMagnificationRetired,miIndex);
		}
		public void	OverlayOrImageMagnification(string val, int miIndex){
			if (val==null) {
				throw new ArgumentNullException("value");
			}
			SetString(VrDictionary.Tags.OverlayOrImageMagnificationRetired,miIndex, VR.CS,val);
		}
	    
		public int MagnifyToNumberOfColumns(int miIndex){
			return GetUShort(VrDictionary.Tags.MagnifyToNumberOfColumnsRetired,miIndex);
		}
		public void	MagnifyToNumberOfColumns(int val, int miIndex){
			SetUShort(VrDictionary.Tags.MagnifyToNumberOfColumnsRetired,miIndex, val);
		}
	    
		public string OverlayMagnificationType(int miIndex){
			return GetString(VrDictionary.Tags.OverlayMagnificationTypeRetired,miIndex);
		}
		public void	OverlayMagnificationType(string val, int miIndex){
			if (val==null) {
				throw new ArgumentNullException("value");
			}
			SetString(VrDictionary.Tags.OverlayMagnificationTypeRetired,miIndex, VR.CS,val);
		}
	    
		public string OverlaySmoothingType(int miIndex){
			return GetString(VrDictionary.Tags.OverlaySmoothingTypeRetired,miIndex);
		}
		public void	OverlaySmoothingType(string val, int miIndex){
			if (val==null) {
				throw new ArgumentNullException("value");
			}
			SetString(VrDictionary.Tags.OverlaySmoothingTypeRetired,miIndex, VR.CS,val);
		}

		/// <summary>
		/// Foreground and background densities are kept as CS strings, not numbers, so callers pass
		/// and get back text.
		/// </summary>
		public string OverlayForegroundDensity(int miIndex){
			return GetString(VrDictionary.Tags.OverlayForegroundDensityRetired, miIndex);
		}
		public void OverlayForegroundDensity(string val,  int miIndex){
			if (val==null) {
				throw new ArgumentNullException("value");
			}
			SetString(VrDictionary.Tags.OverlayForegroundDensityRetired,miIndex, VR.CS,val);
		}

		public string OverlayBackgroundDensity(int miIndex){
			return GetString(VrDictionary.Tags.OverlayBackgroundDensityRetired, miIndex);
		}
		public void OverlayBackgroundDensity(string val,  int miIndex){
			if (val==null) {
				throw new ArgumentNullException("value");
			}
			SetString(VrDictionary.Tags.OverlayBackgroundDensityRetired,miIndex, VR.CS,val);
		}
	}
}
