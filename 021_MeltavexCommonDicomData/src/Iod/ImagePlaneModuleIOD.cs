/*
 * Exposes the image-plane attributes of an element list: pixel spacing, orientation, position,
 * slice thickness and slice location. Each one is found through the inherited
 * GetPossibleMultiFrameElement, given both the attribute's own tag and the functional group
 * sequence that can hold it per frame. Has* properties call it with false and VR.UN and only test
 * the result for null. The wrapper getters call it with true and VR.DS and pass the element to a
 * typed wrapper. ImagePositionPatientIOD is one such wrapper: it reads and writes the three
 * coordinates of an Image Position (Patient) element by value index.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{

	/// <summary>
	/// 
	/// </summary>
	public sealed class ImagePlaneModuleIOD : IODLegacy
	{
		public ImagePlaneModuleIOD():base()
		{}


		/// <summary>
		/// CR, CT, MR, US, and XA, RF, and NM will require this IOD
		/// </summary>
		/// <param name="el"></param>
		public ImagePlaneModuleIOD(ElementList el):base(el)
		{}

		#region pixel spacing 

		/// <summary>
		/// For ImagePlaneModuleIOD presence is type 1 Required if 
		/// Image Orientation Patient (0020,0037) is present and 
		/// Type 1C Required if Frame of Reference UID (0020,0052) 
		/// is present otherwise Type 3 Optional
		/// </summary>
		public bool HasPixelSpacing
		{
			get { return GetPossibleMultiFrameElement(
				VrDictionary.Tags.PixelSpacing, 
				VrDictionary.Tags.PixelMeasuresSequence, false, VR.UN) != null; }
		}

		/// <summary>
		/// 
		/// </summary>
		/// <value></value>
		public PixelSpacingIOD PixelSpacing
		{
			get 
			{
				// Passes true and VR.DS where HasPixelSpacing passes false and VR.UN, so this
				// getter and the Has check do not ask the helper the same thing.
				return new PixelSpacingIOD(GetPossibleMultiFrameElement(
					VrDictionary.Tags.PixelSpacing, 
					VrDictionary.Tags.PixelMeasuresSequence, true, VR.DS));
			}
		}
		#endregion 
		#region image orientation patient
		/// <summary>
		/// 
		/// </summary>
		public bool HasImageOrientationPatient
		{
			get { return GetPossibleMultiFrameElement(
				VrDictionary.Tags.ImageOrientationPatient,
				VrDictionary.Tags.PlaneOrientationSequence, false, VR.UN) != null; }
		}
		/// <summary>
		/// 
		/// </summary>
		/// <value></value>
		public ImageOrientationPatientIOD ImageOrientationPatient
		{
			get 
			{
				return new ImageOrientationPatientIOD(GetPossibleMultiFrameElement(
					VrDictionary.Tags.ImageOrientationPatient,
					VrDictionary.Tags.PlaneOrientationSequence, true, VR.DS));
			}
		}
		#endregion
		#region image position patient
		/// <summary>
		/// 
		/// </summary>
		public bool HasImagePositionPatient
		{
			get { return GetPossibleMultiFrameElement(
				VrDictionary.Tags.ImagePositionPatient,
				VrDictionary.Tags.PlanePositionSequence, false, VR.UN) != null; }
		}
		/// <summary>
		/// 
		/// </summary>
		/// <value></value>
		public ImagePositionPatientIOD ImagePositionPatient
		{
			get 
			{
				return new ImagePositionPatientIOD(GetPossibleMultiFrameElement(
					VrDictionary.Tags.ImagePositionPatient,
					VrDictionary.Tags.PlanePositionSequence, true, VR.DS));
			}
		}
		#endregion
 		#region Slice Thickness 
		/// <summary>
		/// 
		/// </summary>
		public bool HasSliceThickness
		{
			get { return GetPossibleMultiFrameElement(
				VrDictionary.Tags.SliceThickness,
				VrDictionary.Tags.PixelMeasuresSequence, false, VR.UN) != null; }
		}
		/// <summary>
		/// Extent of planar section(slice) 
		/// </summary>
		public decimal SliceThickness
		{
			get 
			{
				// GetDecimal receives whatever the lookup returns, including null when the tag is
				// in neither place.
				return GetDecimal(GetPossibleMultiFrameElement(
					VrDictionary.Tags.SliceThickness,
					VrDictionary.Tags.PixelMeasuresSequence, false, VR.UN)); 
			}
			// The setter writes by tag through SetDecimal and does not go through the sequence
			// lookup the getter uses.
			set { SetDecimal(VrDictionary.Tags.SliceThickness, value); }
		}
		#endregion 
 		#region Slice Location 
		/// <summary>
		/// 
		/// </summary>
		public bool HasSliceLocation
		{
			get { return GetPossibleMultiFrameElement(
				VrDictionary.Tags.SliceLocation,
				VrDictionary.Tags.PlanePositionSequence, false, VR.UN) != null; }
		}
		/// <summary>
		/// Location of the Slice 
		/// </summary>
		public decimal SliceLocation
		{
			get 
			{
				// Looks inside PlanePositionSequence, the same sequence used for Image Position
				// (Patient), not PixelMeasuresSequence.
				return GetDecimal(GetPossibleMultiFrameElement(
					VrDictionary.Tags.SliceLocation,
					VrDictionary.Tags.PlanePositionSequence, false, VR.UN)); 
			}
			set { SetDecimal(VrDictionary.Tags.SliceLocation, value); }
		}
		#endregion 

	}//end ImagePlaneModuleIOD

	#region ImagePositionPatientIOD		 
	/// <summary>
	/// 
	/// </summary>
	public sealed class ImagePositionPatientIOD
	{
		//(0020,0032)
		private Element e;

		/// <summary>
		/// 
		/// </summary>
		public ImagePositionPatientIOD()
		{

		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="e"></param>
		public ImagePositionPatientIOD(Element e)
		{
			if (e==null) throw new ArgumentNullException("e");
			// Rejects any element whose tag is not Image Position (Patient), so X, Y and Z can
			// rely on value indexes 0, 1 and 2 meaning x, y and z.
			if (e.Tag != VrDictionary.Tags.ImagePositionPatient)
				throw new System.ApplicationException("Invalid element for Image Position (Patient)");
			this.e = e;
		}

		/// <summary>
		/// x
		/// </summary>
		public decimal X
		{
			get 
			{
				// Returns zero for an empty element instead of failing, so a missing coordinate
				// and a real 0 look the same.
				if (e.VM == 0)
					return 0;
				Object IPP = e.ValuesLocal[0];
				// Values are parsed with NumberStyles.Any and invariant formatting, so a stored
				// "-12.5" yields -12.5m whatever the current culture.
				return Decimal.Parse(IPP.ToString(), 
					System.Globalization.NumberStyles.Any, 
					System.Globalization.NumberFormatInfo.InvariantInfo); 
			}
			set 
			{
				// Only the parameterless constructor leaves e null; the element made here is kept
				// only in this wrapper's field.
				if (e == null) e = new Element(VrDictionary.Tags.ImagePositionPatient, VR.DS);
				// Add appends, so X lands at index 0 only when the element is empty.
				if (e.VM > 0) 
					e.SetValue(0, value.ToString());
				else
					e.Add(value.ToString());
			}
		}
		/// <summary>
		/// y
		/// </summary>
		public decimal Y
		{
			get 
			{
				if (e.VM < 2)
					return 0;
				Object IPP = e.ValuesLocal[1];
				return Decimal.Parse(IPP.ToString(), 
					System.Globalization.NumberStyles.Any, 
					System.Globalization.NumberFormatInfo.InvariantInfo); 
			}
			set 
			{
				if (e == null) e = new Element(VrDictionary.Tags.ImagePositionPatient, VR.DS);
				// Add appends at the end, so Y reaches index 1 only when exactly one value is
				// already there; set X before Y.
				if (e.VM > 1) 
					e.SetValue(1, value.ToString());
				else
					e.Add(value.ToString());
			}
		}
		/// <summary>
		/// z
		/// </summary>
		public decimal Z
		{
			get 
			{
				// Needs at least three values; with only x and y stored this returns 0.
				if (e.VM < 3)
					return 0;
				Object IPP = e.ValuesLocal[2];
				return Decimal.Parse(IPP.ToString(), 
					System.Globalization.NumberStyles.Any, 
					System.Globalization.NumberFormatInfo.InvariantInfo); 
			}
			set 
			{
				if (e == null) e = new Element(VrDictionary.Tags.ImagePositionPatient, VR.DS);
				// As with Y, Z is appended only in the right place when x and y already exist, so
				// set the coordinates in X, Y, Z order.
				if (e.VM > 2) 
					e.SetValue(2, value.ToString());
				else
					e.Add(value.ToString());
			}
		}

	}	
	#endregion 

}
