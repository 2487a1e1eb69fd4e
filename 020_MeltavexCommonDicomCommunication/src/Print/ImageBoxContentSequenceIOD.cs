/*
 * Wraps the image box content sequence element and exposes its attributes item by item, with every
 * accessor taking miIndex to pick the sequence item it reads or writes. Getters and setters are
 * paired as method overloads rather than properties because each needs the item index. String
 * setters reject null. The three nested sequence accessors create an empty SQ element in the
 * chosen item when one is missing, so calling them also changes the sequence.
 */
using System;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomCommunications;

namespace Meltavex.Common.DicomCommunications.Print
{
	public sealed class ImageBoxContentSequenceIOD : SQIOD
	{
		/// <summary>
		/// The parameterless constructor starts a sequence under the image box content tag; the
		/// element constructor accepts only an element carrying that tag.
		/// </summary>
		public ImageBoxContentSequenceIOD() : base(VrDictionary.Tags.ImageBoxContentSequenceRetired){}
		public ImageBoxContentSequenceIOD(Element e) : base(e){
		    if (e == null) {
		        throw new ArgumentNullException("e");
		    }
		    if (e.Tag != VrDictionary.Tags.ImageBoxContentSequenceRetired) {
		       throw new ApplicationException("Invalid Element for IMAGE_BOX_CONTENT_SEQUENCE");
		    }
		}

		public Uid SOPInstanceUID(int miIndex)
		{
			return GetUid(VrDictionary.Tags.SopInstanceUid,miIndex);
		}
		public void SOPInstanceUID(Uid uid, int miIndex)
		{
			SetUid(VrDictionary.Tags.SopInstanceUid, uid, miIndex);
		}

		public int ImagePosition(int miIndex){
			return GetUShort(VrDictionary.Tags.ImagePosition,miIndex);
		}
		public void	ImagePosition(int val, int miIndex){
			// SetUShort takes the index before the value, while SetUid above takes the value
			// first.
			SetUShort(VrDictionary.Tags.ImagePosition,miIndex,val);
		}

		public string Polarity(int miIndex){
			return GetString(VrDictionary.Tags.Polarity,miIndex);
		}
		public void	Polarity(string val,int miIndex){
			if (val==null) {
				throw new ArgumentNullException("value");
			}
			SetString(VrDictionary.Tags.Polarity,miIndex,VR.CS,val);
		}
	
		public string MagnificationType(int miIndex){
			return GetString(VrDictionary.Tags.MagnificationType,miIndex);
		}
		public void MagnificationType(string val, int miIndex){
			if (val==null) {
				throw new ArgumentNullException("value");
			}
			SetString(VrDictionary.Tags.MagnificationType,miIndex,VR.CS,val);
		}
	
		public string ConfigurationInformation(int miIndex){	    
			return GetString(VrDictionary.Tags.ConfigurationInformation,miIndex);
		}
		public void ConfigurationInformation(string val, int miIndex){
			if (val==null) {
				throw new ArgumentNullException("value");
			}
			SetString(VrDictionary.Tags.ConfigurationInformation,miIndex,VR.ST,val);
		}

		public string SmoothingType(int miIndex){
			return GetString(VrDictionary.Tags.SmoothingType,miIndex);
		}
		public void SmoothingType(string val, int miIndex){
			if (val==null) {
				throw new ArgumentNullException("value");
			}
			SetString(VrDictionary.Tags.SmoothingType,miIndex,VR.CS,val);
		}

		/// <summary>
		/// Requested image size is handled as a decimal through GetDecimal and SetDecimal, unlike
		/// ImagePosition, which goes through the unsigned short helpers.
		/// </summary>
		public decimal RequestedImageSize(int miIndex){
			return GetDecimal(VrDictionary.Tags.RequestedImageSize,miIndex);
		}
		public void RequestedImageSize(decimal val, int miIndex){
			SetDecimal(VrDictionary.Tags.RequestedImageSize,miIndex,val);
		}

		public string RequestedDecimateCropBehavior(int miIndex){
			return GetString(VrDictionary.Tags.RequestedDecimateCropBehavior,miIndex);
		}
		public void RequestedDecimateCropBehavior(string val, int miIndex){
			if (val==null) {
				throw new ArgumentNullException("value");
			}
			SetString(VrDictionary.Tags.RequestedDecimateCropBehavior,miIndex,VR.CS,val);
		}

		public ReferencedImageSequenceIOD ReferencedImageSequence(int miIndex){
			// Checks item miIndex for the nested sequence and adds an empty SQ element for that
			// item when it is absent, so the lookup below finds an element to wrap.
			if (!Exists(VrDictionary.Tags.ReferencedImageSequence,miIndex))
			{
				e.Add(new Element(VrDictionary.Tags.ReferencedImageSequence,miIndex,VR.SQ));
			}
			return new ReferencedImageSequenceIOD(e.GetSequenceItemElement(VrDictionary.Tags.ReferencedImageSequence,miIndex));
		}

		public ReferencedImageOverlayBoxSequenceIOD ReferencedImageOverlayBoxSequence(int miIndex){
			// Same add-if-missing step as ReferencedImageSequence, here for the overlay box
			// sequence in item miIndex.
			if (!Exists(VrDictionary.Tags.ReferencedImageOverlayBoxSequenceRetired,miIndex))
			{
				e.Add(new Element(VrDictionary.Tags.ReferencedImageOverlayBoxSequenceRetired,miIndex,VR.SQ));
			}
			return new ReferencedImageOverlayBoxSequenceIOD(e.GetSequenceItemElement(VrDictionary.Tags.ReferencedImageOverlayBoxSequenceRetired,miIndex));
		}

		public ReferencedPresentationLUTSequenceIOD ReferencedPresentationLUTSequence(int miIndex){
			// Same add-if-missing step for the presentation LUT sequence; a read on a new index
			// creates that nested sequence.
			if (!Exists(VrDictionary.Tags.ReferencedPresentationLutSequence,miIndex))
			{
				e.Add(new Element(VrDictionary.Tags.ReferencedPresentationLutSequence,miIndex,VR.SQ));
			}
			return new ReferencedPresentationLUTSequenceIOD(e.GetSequenceItemElement(VrDictionary.Tags.ReferencedPresentationLutSequence,miIndex));
		}
	}
}
