namespace Meltavex.Common.DicomData.Iod
{
	using System;
        using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// <para>(from Part 3: Annex A.38.10 NM Reconstruction Module)</para>
	/// <para>
	/// NM Reconstruction Module:
	/// </para>
	/// 	<para>
	/// This module defines IOD Attributes for NM Planar or Tomographic
	/// Reconstruction
	/// Information/Image.
	/// </para>
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	public sealed class NMReconstructionModuleIOD : IODLegacy
	{

		/// <summary>
		/// Initializes a new instance of the NMReconstructionModuleIOD
		/// class.  You never need to explicitly use this constructor. 
		/// It is only provided for error checking.
		/// </summary>
		public NMReconstructionModuleIOD() :base()
		{
		}

		/// <summary>
		/// Constructor for DICOM.
		/// Once we Read an IOD, it is converted into an element list 
		/// tree structure.  The user usually does not need to use this 
		/// constructor.
		/// </summary>
		/// <param name="el">element list</param>
		public NMReconstructionModuleIOD(ElementList el) : base(el)
		{
		}


		/// <summary>
		/// Overrides the general image module, it is used in Tomo.
		/// </summary>
		/// <returns>value</returns>
		public decimal SpacingBetweenSlices
		{
			// This uses the same tag as any general-image spacing attribute, so the last writer
			// wins.
			get 
			{
								return GetDecimal(VrDictionary.Tags.SpacingBetweenSlices);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.SpacingBetweenSlices, (decimal)value);
			}
		}
		
		
		/// <summary>
		/// The diameter if the field of view of reconstruction expressed in
		/// mm, i.e. the FOV stated will be reconstructed into the pixel matrix.
		/// ///         Note - this may be reconstructed to a larger or SMALLER
		/// ///         acquisition matrix.
		/// </summary>
		/// <returns>value</returns>
		public decimal ReconstructionDiameter
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.ReconstructionDiameter);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.ReconstructionDiameter, (decimal)value);
			}
		}
		
		
		/// <summary>
		/// End - inherited attributes from the General Image Module
		/// </summary>
		/// <returns>value</returns>
		public StringList ConvolutionKernel
		{
			// On first read, an empty SH element is added so the StringList wraps a live element.
			get 
			{
            if (elist.Exists(VrDictionary.Tags.ConvolutionKernel) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.ConvolutionKernel, VR.SH));
            }
            return new StringList(elist.Get(VrDictionary.Tags.ConvolutionKernel));	
			}
		}
		
		
		/// <summary>
		/// In mm / equivalent of the incremental pitch of the table.
		/// </summary>
		/// <returns>value</returns>
		public decimal SliceThickness
		{
			// SliceThickness and SliceLocation are stored as plain decimals with no unit check.
			get 
			{
								return GetDecimal(VrDictionary.Tags.SliceThickness);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.SliceThickness, (decimal)value);
			}
		}
		
		
		/// <summary>
		/// The Z offset in mm from the first slice center to the the nth 
		/// ///         slice center
		/// </summary>
		/// <returns>value</returns>
		public decimal SliceLocation
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.SliceLocation);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.SliceLocation, (decimal)value);
			}
		}
		
		
		/// <summary>
		/// HEAD_TO_FEET or FEET_TO_HEAD
		/// </summary>
		/// <returns>value</returns>
		public string SliceProgressionDirection
		{
			get 
			{
								return GetString(VrDictionary.Tags.SliceProgressionDirection);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				SetString(VrDictionary.Tags.SliceProgressionDirection, VR.CS, (string)value);
			}
		}
		
	}
}
