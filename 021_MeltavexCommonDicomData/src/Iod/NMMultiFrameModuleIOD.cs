namespace Meltavex.Common.DicomData.Iod
{
    using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// <para>(from Part 3: Annex C.7.6.6 Multi-frame Module)</para>
	/// <para>
	/// <para>
	/// Module contains the attributes specific to Multi-frame modality.</para>
	/// 	<para>
	/// Note: For MR, US, Multi-Modality see:
	/// </para>
	/// 	<para>
	/// Modifications to NEMA PS-3 2000 tables Macro Graphics "Image
	/// Overlay Common Overlay
	/// and Common Curve Definition" March 26, 2001 in the DRAFT
	/// Standard Document Set
	/// for DICOM Curve and Overlay Additions DSPC 02-08 March 9, 2002</para>
	/// </para>
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	public sealed class NMMultiFrameModuleIOD : IODLegacy
	{

		/// <summary>
		/// Initializes a new instance of the NMMultiFrameModuleIOD
		/// class.  You never need to explicitly use this constructor. 
		/// It is only provided for error checking.
		/// </summary>
		public NMMultiFrameModuleIOD() :base()
		{
		}

		/// <summary>
		/// Constructor for DICOM.
		/// Once we Read an IOD, it is converted into an element list 
		/// tree structure.  The user usually does not need to use this 
		/// constructor.
		/// </summary>
		/// <param name="el">element list</param>
		public NMMultiFrameModuleIOD(ElementList el) : base(el)
		{
		}


		/// <summary>
		/// On first read, an empty AT element is added. The returned TagList then edits the
		/// frame-increment tags in place.
		/// </summary>
		public TagList FrameIncrementPointer
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.FrameIncrementPointer) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.FrameIncrementPointer, VR.AT));
            }
            return new TagList(elist.Get(VrDictionary.Tags.FrameIncrementPointer));	
			}
		}
		
		
		/// <summary>
		/// Each vector getter adds an empty US element on first read. The returned IntegerList
		/// writes through to the list.
		/// </summary>
		public IntegerList EnergyWindowVector
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.EnergyWindowVector) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.EnergyWindowVector, VR.US));
            }
            return new IntegerList(elist.Get(VrDictionary.Tags.EnergyWindowVector));	
			}
		}
		
		
		/// <summary>
		/// Each count setter casts to short. Counts above 32767 go negative before SetUShort.
		/// Nothing keeps a count equal to its vector's length.
		/// </summary>
		public int NumberOfEnergyWindows
		{
			get 
			{
								return GetUShort(VrDictionary.Tags.NumberOfEnergyWindows);
			}
			set 
			{
				SetUShort(VrDictionary.Tags.NumberOfEnergyWindows, (short)value);
			}
		}
		
		
		public IntegerList DetectorVector
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.DetectorVector) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.DetectorVector, VR.US));
            }
            return new IntegerList(elist.Get(VrDictionary.Tags.DetectorVector));	
			}
		}
		
		
		public int NumberOfDetectors
		{
			get 
			{
								return GetUShort(VrDictionary.Tags.NumberOfDetectors);
			}
			set 
			{
				SetUShort(VrDictionary.Tags.NumberOfDetectors, (short)value);
			}
		}
		
		
		/// <summary>
		/// This vector is created empty on first read, like the others in this module.
		/// </summary>
		public IntegerList PhaseVector
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.PhaseVector) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.PhaseVector, VR.US));
            }
            return new IntegerList(elist.Get(VrDictionary.Tags.PhaseVector));	
			}
		}
		
		
		public int NumberOfPhases
		{
			get 
			{
								return GetUShort(VrDictionary.Tags.NumberOfPhases);
			}
			set 
			{
				SetUShort(VrDictionary.Tags.NumberOfPhases, (short)value);
			}
		}
		
		
		public IntegerList RotationVector
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.RotationVector) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.RotationVector, VR.US));
            }
            return new IntegerList(elist.Get(VrDictionary.Tags.RotationVector));	
			}
		}
		
		
		public int NumberOfRotations
		{
			get 
			{
								return GetUShort(VrDictionary.Tags.NumberOfRotations);
			}
			set 
			{
				SetUShort(VrDictionary.Tags.NumberOfRotations, (short)value);
			}
		}
		
		
		public IntegerList RRIntervalVector
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.RRIntervalVector) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.RRIntervalVector, VR.US));
            }
            return new IntegerList(elist.Get(VrDictionary.Tags.RRIntervalVector));	
			}
		}
		
		
		public int NumberOfRRIntervals
		{
			get 
			{
								return GetUShort(VrDictionary.Tags.NumberOfRRIntervals);
			}
			set 
			{
				SetUShort(VrDictionary.Tags.NumberOfRRIntervals, (short)value);
			}
		}
		
		
		public IntegerList TimeSlotVector
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.TimeSlotVector) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.TimeSlotVector, VR.US));
            }
            return new IntegerList(elist.Get(VrDictionary.Tags.TimeSlotVector));	
			}
		}
		
		
		public int NumberOfTimeSlots
		{
			get 
			{
								return GetUShort(VrDictionary.Tags.NumberOfTimeSlots);
			}
			set 
			{
				SetUShort(VrDictionary.Tags.NumberOfTimeSlots, (short)value);
			}
		}
		
		
		/// <summary>
		/// Nothing here ties this vector's entries to NumberOfSlices. The caller must keep them
		/// consistent.
		/// </summary>
		public IntegerList SliceVector
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.SliceVector) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.SliceVector, VR.US));
            }
            return new IntegerList(elist.Get(VrDictionary.Tags.SliceVector));	
			}
		}
		
		
		public int NumberOfSlices
		{
			get 
			{
								return GetUShort(VrDictionary.Tags.NumberOfSlices);
			}
			set 
			{
				SetUShort(VrDictionary.Tags.NumberOfSlices, (short)value);
			}
		}
		
		
		public IntegerList AngularViewVector
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.AngularViewVector) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.AngularViewVector, VR.US));
            }
            return new IntegerList(elist.Get(VrDictionary.Tags.AngularViewVector));	
			}
		}
		
		
		/// <summary>
		/// This vector is created empty on first read, the same as AngularViewVector.
		/// </summary>
		public IntegerList TimeSliceVector
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.TimeSliceVector) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.TimeSliceVector, VR.US));
            }
            return new IntegerList(elist.Get(VrDictionary.Tags.TimeSliceVector));	
			}
		}
		
	}
}
