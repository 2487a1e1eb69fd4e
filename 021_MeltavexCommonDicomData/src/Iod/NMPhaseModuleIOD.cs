namespace Meltavex.Common.DicomData.Iod
{
	using System;
    using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// <para>(from Part 3: Annex A.38.3 NM Phase)</para>
	/// <para>
	/// NM Phase Module:
	/// </para>
	/// 	<para>
	/// This module defines IOD attributes specific to NM Cardiac Phase
	/// acquisition.
	/// </para>
	/// </summary>
	public sealed class NMPhaseModuleIOD : IODLegacy
	{

		/// <summary>
		/// Initializes a new instance of the NMPhaseModuleIOD class. 
		/// You never need to explicitly use this constructor. 
		/// It is only provided for error checking.
		/// </summary>
		public NMPhaseModuleIOD() :base()
		{
		}

		/// <summary>
		/// Constructor for DICOM.
		/// Once we Read an IOD, it is converted into an element list 
		/// tree structure.  The user usually does not need to use this 
		/// constructor.
		/// </summary>
		/// <param name="el">element list</param>
		public NMPhaseModuleIOD(ElementList el) : base(el)
		{
		}


		/// <summary>
		/// This data structure is intended to contain at least one
		/// ///         thing for single phase image data and a minimum of four modes for
		/// ///         multi-phase or heart synced imaging.
		/// </summary>
		/// <returns>value</returns>
		public ReferencedInstanceIOD PhaseInformationSequence
		{
			get 
			{
				return GetReferencedInstanceIOD(VrDictionary.Tags.PhaseInformationSequence);
							}
		}
		
		
		/// <summary>
		/// Delay in msec into the cardiac cycle from detected R-Wave.
		/// </summary>
		/// <returns>value</returns>
		public int PhaseDelay
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.PhaseDelay);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.PhaseDelay, (int)value);
			}
		}
		
		
		/// <summary>
		/// This uses the same tag as the ActualFrameDuration properties in the image and
		/// tomographic modules. If they share one element list, they read and write the same value.
		/// </summary>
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
		/// Time in msec between completion of collection of one frame and 
		/// beginning of collection of next.
		/// </summary>
		/// <returns>value</returns>
		public int PauseBetweenFrames
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.PauseBetweenFrames);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.PauseBetweenFrames, (int)value);
			}
		}
		
		
		/// <summary>
		/// Number of frames which contribute to the creation of this image
		/// data.
		/// </summary>
		/// <returns>value</returns>
		public int NumberOfFramesInPhase
		{
			get 
			{
								return GetUShort(VrDictionary.Tags.NumberOfFramesInPhase);
			}
			set 
			{
				// This setter casts to ushort, while the other count setters cast to short. Values
				// above 32767 differ between the two.
				SetUShort(VrDictionary.Tags.NumberOfFramesInPhase, (ushort)value);
			}
		}
		
		
		/// <summary>
		/// Unlike the multi-frame vectors, this one is created with VR IS, not US.
		/// </summary>
		public IntegerList TriggerVector
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.TriggerVector) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.TriggerVector, VR.IS));
            }
            return new IntegerList(elist.Get(VrDictionary.Tags.TriggerVector));	
			}
		}
		
		
		/// <summary>
		/// Number of Triggers the R wave detect module received that 
		/// ///         contributed to this data (or were detected during this image).
		/// </summary>
		/// <returns>value</returns>
		public int NumberOfTriggersInPhase
		{
			get 
			{
								return GetUShort(VrDictionary.Tags.NumberOfTriggersInPhase);
			}
			set 
			{
				// The short cast makes counts above 32767 negative.
				SetUShort(VrDictionary.Tags.NumberOfTriggersInPhase, (short)value);
			}
		}
		
		
		/// <summary>
		/// Describes the Cardiac Phase like END_DIASTOLE, RVED, LVED,
		/// ///         END_SYSTOLE
		/// </summary>
		/// <returns>value</returns>
		public string PhaseDescription
		{
			get 
			{
								return GetString(VrDictionary.Tags.PhaseDescription);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				SetString(VrDictionary.Tags.PhaseDescription, VR.CS, (string)value);
			}
		}
		
	}
}
