namespace Meltavex.Common.DicomData.Iod
{
	using System;
    using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// <para>(from Part 3: Annex A.38.6 NM Tomographic)</para>
	/// <para>
	/// Acquisition Module:
	/// </para>
	/// 	<para>
	/// This module defines IOD Attributes for NM Tomographic Acquisition
	/// Information/Image.
	/// </para>
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	public sealed class NMTOMOAcquisitionModuleIOD : IODLegacy
	{

		/// <summary>
		/// Initializes a new instance of the
		/// NMTOMOAcquisitionModuleIOD class.  You never need to
		/// explicitly use this constructor. 
		/// It is only provided for error checking.
		/// </summary>
		public NMTOMOAcquisitionModuleIOD() :base()
		{
		}

		/// <summary>
		/// Constructor for DICOM.
		/// Once we Read an IOD, it is converted into an element list 
		/// tree structure.  The user usually does not need to use this 
		/// constructor.
		/// </summary>
		/// <param name="el">element list</param>
		public NMTOMOAcquisitionModuleIOD(ElementList el) : base(el)
		{
		}


		public ReferencedInstanceIOD RotationInformationSequence
		{
			get 
			{
				return GetReferencedInstanceIOD(VrDictionary.Tags.RotationInformationSequence);
							}
		}
		
		
		/// <summary>
		/// The first angle of the scan.  In this context angle zero means
		/// ///         the headrest end of the unit heading away from the patient's head
		/// (cranial).  The
		/// ///         angles are qualified by the scan direction.
		/// </summary>
		/// <returns>value</returns>
		public decimal StartAngle
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.StartAngle);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.StartAngle, (decimal)value);
			}
		}
		
		
		public decimal AngularStep
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.AngularStep);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.AngularStep, (decimal)value);
			}
		}
		
		
		public string RotationDirection
		{
			get 
			{
								return GetString(VrDictionary.Tags.RotationDirection);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				SetString(VrDictionary.Tags.RotationDirection, VR.CS, (string)value);
			}
		}
		
		
		/// <summary>
		/// Scan arc in angular degrees.
		/// </summary>
		/// <returns>value</returns>
		public decimal ScanArc
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.ScanArc);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.ScanArc, (decimal)value);
			}
		}
		
		
		public int ActualFrameDuration
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.ActualFrameDuration);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.ActualFrameDuration, (int)value);
			}
		}
		
		
		/// <summary>
		/// Distance from collimator surface if mounted or estimated from
		/// ///         center of rotation.
		/// </summary>
		/// <returns>value</returns>
		public DecimalList RadialPosition
		{
			// On first read, an empty DS element is added. The returned DecimalList holds one
			// value per position.
			get 
			{
            if (elist.Exists(VrDictionary.Tags.RadialPosition) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.RadialPosition, VR.DS));
            }
            return new DecimalList(elist.Get(VrDictionary.Tags.RadialPosition));	
			}
		}
		
		
		/// <summary>
		/// Distance in mm from the source (top Scintillation) to detector
		/// ///         measured in the central ray.
		/// </summary>
		/// <returns>value</returns>
		public decimal DistanceSourceToDetector
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.DistanceSourceToDetector);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.DistanceSourceToDetector, (decimal)value);
			}
		}
		
		
		/// <summary>
		/// Number of Frames in scan rotation.
		/// This data should only be used if the gantry can
		/// ///         only rotated in stepwise fashion around a patient.
		/// </summary>
		/// <returns>value</returns>
		public int NumberOfFramesInRotation
		{
			get 
			{
								return GetUShort(VrDictionary.Tags.NumberOfFramesInRotation);
			}
			set 
			{
				// The short cast makes frame counts above 32767 negative.
				SetUShort(VrDictionary.Tags.NumberOfFramesInRotation, (short)value);
			}
		}
		
		
		/// <summary>
		/// In mm / equivalent of the incremental pitch of the table.
		/// </summary>
		/// <returns>value</returns>
		public decimal TableTraverse
		{
			// This uses the same tags as TableTraverse and TableHeight in NMImageModuleIOD. Over
			// one element list, they share a single stored value.
			get 
			{
								return GetDecimal(VrDictionary.Tags.TableTraverse);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.TableTraverse, (decimal)value);
			}
		}
		
		
		/// <summary>
		/// In mm of the distance above the base of the movement.  This value
		/// ///         is required if a column based system is being used.  It is assumed
		/// that the reference
		/// ///         point is the upper surface of the bed.  This value
		/// ///         should be set at the center of revolution.
		/// </summary>
		/// <returns>value</returns>
		public decimal TableHeight
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.TableHeight);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.TableHeight, (decimal)value);
			}
		}
		
		
		/// <summary>
		/// Describes the nature of the motion like CONTINUOUS, STEP_AND_SHOOT.
		/// ///         DATA_SEQID allows you to link this module with 
		/// ///         the Multi-image Module  if one single ID can be assumed to
		/// reference a multi-image sequence, used for alignment.
		/// </summary>
		/// <returns>value</returns>
		public string TypeOfDetectorMotion
		{
			get 
			{
								return GetString(VrDictionary.Tags.TypeOfDetectorMotion);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				SetString(VrDictionary.Tags.TypeOfDetectorMotion, VR.CS, (string)value);
			}
		}
		
	}
}
