using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Planned Verification Image Sequence.
	/// </summary>
	public sealed class PlannedVerificationImageSequenceIOD : SQIOD
	{
		#region Constructors
		/// <summary>
		/// Construct Planned Verification Image Sequence Macro
		/// </summary>
		public PlannedVerificationImageSequenceIOD() 
			: base(VrDictionary.Tags.PlannedVerificationImageSequence)
		{
		}
		/// <summary>
		/// Construct a Planned Verification Image Sequence macro for an existing Element
		/// </summary>
		/// <param name="e">Element which holds Planned Verification Image Sequence</param>
		public PlannedVerificationImageSequenceIOD(Element e)
			: base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");
			// Any element other than the Planned Verification Image Sequence throws
			// ApplicationException.
			if (e.Tag != VrDictionary.Tags.PlannedVerificationImageSequence)
				throw new ApplicationException("Invalid Element for Planned_Verification_Image_Sequence");
		}

		#endregion // Constructors
		#region Properties
		/// <summary>
		/// Represents the RTImage plane, i.e. NORMAL or NON-NORMAL for applicable Cartesian coordinate system
		/// </summary>
		public string RTImagePlane
		{
			get
			{
				return this.GetString(VrDictionary.Tags.RTImagePlane);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				// CS code such as NORMAL or NON-NORMAL. Null is rejected.
				this.SetString(VrDictionary.Tags.RTImagePlane, VR.CS, value);
			}
		}
		/// <summary>
		/// Angle of the gantry in degrees of the receptor for the RT Image.
		/// </summary>
		public decimal XRayImageReceptorAngle
		{
			get
			{
				// Degrees, read as a decimal.
				return this.GetDecimal(VrDictionary.Tags.XRayImageReceptorAngle);
			}
			set
			{
				this.SetDecimal(VrDictionary.Tags.XRayImageReceptorAngle, value);
			}
		}
		/// <summary>
		/// Specifies direction cosines of the first row and first column of the RT Image with respect to the patient.
		/// </summary>
		public DecimalList RTImageOrientation
		{
			get
			{
				// Direction cosines are held as six DS values: three for the first row, then three
				// for the first column. Reading adds the element when absent.
				if (!e.Exists(VrDictionary.Tags.RTImageOrientation))
					e.Add(new Element(VrDictionary.Tags.RTImageOrientation, VR.DS));
				return new DecimalList(e.GetSequenceElement(VrDictionary.Tags.RTImageOrientation));
			}
		}
		/// <summary>
		/// X and Z coordinates describing the upper left hand coordinate of the image, in mm.
		/// </summary>
		public DecimalList RTImagePosition
		{
			get
			{
				// Two DS values in mm: X first, then Z. Reading adds the element when absent.
				if (!e.Exists(VrDictionary.Tags.RTImagePosition))
					e.Add(new Element(VrDictionary.Tags.RTImagePosition, VR.DS));
				return new DecimalList(e.GetSequenceElement(VrDictionary.Tags.RTImagePosition));
			}
		}
		/// <summary>
		/// Distance from the tube focal spot to the detection plane of the imaging device along its beam axis.
		/// </summary>
		public decimal RTImageSID
		{
			get
			{
				// Reads and writes the element named by RadiationMachineSsd.
				return this.GetDecimal(VrDictionary.Tags.RadiationMachineSsd);
			}
			set
			{
				this.SetDecimal(VrDictionary.Tags.RadiationMachineSsd, value);
			}
		}
		/// <summary>
		/// Acquisition parameters that are specific to the imaging device used.
		/// </summary>
		public StringList ImagingDeviceSpecificAcquisitionParameters
		{
			get
			{
				// Created as LO, so each device parameter is a separate free-text value. Reading
				// adds the element when absent.
				if (!e.Exists(VrDictionary.Tags.ImagingDeviceSpecificAcquisitionParameters))
					e.Add(new Element(VrDictionary.Tags.ImagingDeviceSpecificAcquisitionParameters, VR.LO));
				return new StringList(e.GetSequenceElement(VrDictionary.Tags.ImagingDeviceSpecificAcquisitionParameters));
			}
		}
        /// <summary>
        /// Describes the referenced reference image number frame number.
        /// </summary>
        public int ReferencedReferenceImageNumber
        {
            get
            {
                // Single integer held in the item.
                return GetInteger(VrDictionary.Tags.ReferencedReferenceImageNumber);
            }
            set
            {
                SetInteger(VrDictionary.Tags.ReferencedReferenceImageNumber, value);
            }
        }
        #endregion // Properties
	} // End PlannedVerificationImageSequenceIOD class
}
