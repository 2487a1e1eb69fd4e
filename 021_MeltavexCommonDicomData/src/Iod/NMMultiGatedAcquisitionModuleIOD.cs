namespace Meltavex.Common.DicomData.Iod
{
	using System;
    using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// <para>(from Part 3: Annex A.38.2</para>
	/// <para>
	/// NM Multi Gated Acquisition Module)</para>
	/// <para>
	/// This module defines IOD attributes specific to gated NM acquisition, 
	/// including
	/// image sequences.</para>
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	public sealed class NMMultiGatedAcquisitionModuleIOD : IODLegacy
	{

		/// <summary>
		/// Initializes a new instance of the
		/// NMMultiGatedAcquisitionModuleIOD class.  You never need to
		/// explicitly use this constructor. 
		/// It is only provided for error checking.
		/// </summary>
		public NMMultiGatedAcquisitionModuleIOD() :base()
		{
		}

		/// <summary>
		/// Constructor for DICOM.
		/// Once we Read an IOD, it is converted into an element list 
		/// tree structure.  The user usually does not need to use this 
		/// constructor.
		/// </summary>
		/// <param name="el">element list</param>
		public NMMultiGatedAcquisitionModuleIOD(ElementList el) : base(el)
		{
		}


		/// <summary>
		/// Only an exact "YES" reads as true after trimming and upper-casing. "Y", "1" or an empty
		/// value all read as false.
		/// </summary>
		public bool BeatRejectionFlag
		{
			get 
			{
				string val = GetString(VrDictionary.Tags.BeatRejectionFlag).Trim().ToUpper();
				if (val == "YES")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			set 
			{
				string val;
				if (value)
				{
					val = "YES";
				}
				else
				{
					val = "NO";
				}
                // Unlike the other setters, this calls elist.Add directly instead of SetString.
                // What happens when the tag already exists depends on ElementList.Add.
                elist.Add(new Element(VrDictionary.Tags.BeatRejectionFlag, VR.CS, (object)val));
            }
		}
		
		
		public string PVCRejection
		{
			get 
			{
								return GetString(VrDictionary.Tags.PvcRejection);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				SetString(VrDictionary.Tags.PvcRejection, VR.LO, (string)value);
			}
		}
		
		
		/// <summary>
		/// SkipBeats, HeartRate and the interval counts are plain integer attributes. None is
		/// checked against the others.
		/// </summary>
		public int SkipBeats
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.SkipBeats);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.SkipBeats, (int)value);
			}
		}
		
		
		public int HeartRate
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.HeartRate);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.HeartRate, (int)value);
			}
		}
		
		
		/// <summary>
		/// The sequence getters are read-only and return wrappers from GetReferencedInstanceIOD.
		/// </summary>
		public ReferencedInstanceIOD GatedInformationSequence
		{
			get 
			{
				return GetReferencedInstanceIOD(VrDictionary.Tags.GatedInformationSequence);
							}
		}
		
		
		/// <summary>
		/// Supports a sequence so that images in multi-image
		/// acquisition will be able to record the triggered time.
		/// </summary>
		/// <returns>value</returns>
		public decimal TriggerTime
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.TriggerTime);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.TriggerTime, (decimal)value);
			}
		}
		
		
		public string FramingType
		{
			get 
			{
								return GetString(VrDictionary.Tags.FramingType);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				SetString(VrDictionary.Tags.FramingType, VR.LO, (string)value);
			}
		}
		
		
		public ReferencedInstanceIOD DataInformationSequence
		{
			get 
			{
				return GetReferencedInstanceIOD(VrDictionary.Tags.DataInformationSequence);
							}
		}
		
		
		public decimal FrameTime
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.FrameTime);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.FrameTime, (decimal)value);
			}
		}
		
		
		/// <summary>
		/// Contains the R-R interval expressed in ms used to derive
		/// ///         multiple slices.
		/// This attribute is retained for historical reasons.
		/// ///         It may be contained if the device is capable of Helical
		/// Data Acquisition, where subsequent slices are gated from the
		/// ///         previous slice based on an RR
		/// interval, for example every fifth R-R interval.
		/// </summary>
		/// <returns>value</returns>
		public int NominalInterval
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.NominalInterval);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.NominalInterval, (int)value);
			}
		}
		
		
		/// <summary>
		/// R-R interval range below which beats/intervals
		/// ///         are rejected.  Expressed as number of (msec) less than nominal
		/// interval.
		/// </summary>
		/// <returns>value</returns>
		public int LowRRValue
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.LowRRValue);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.LowRRValue, (int)value);
			}
		}
		
		
		/// <summary>
		/// R-R interval range above which beats/intervals
		/// ///         are rejected.  Expressed as number of (msec) more than nominal
		/// interval.
		/// </summary>
		/// <returns>value</returns>
		public int HighRRValue
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.HighRRValue);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.HighRRValue, (int)value);
			}
		}
		
		
		/// <summary>
		/// Nothing enforces that IntervalsRejected is at most IntervalsAcquired.
		/// </summary>
		public int IntervalsAcquired
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.IntervalsAcquired);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.IntervalsAcquired, (int)value);
			}
		}
		
		
		public int IntervalsRejected
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.IntervalsRejected);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.IntervalsRejected, (int)value);
			}
		}
		
		
		public ReferencedInstanceIOD TimeSlotInformationSequence
		{
			get 
			{
				return GetReferencedInstanceIOD(VrDictionary.Tags.TimeSlotInformationSequence);
							}
		}
		
		
		public decimal TimeSlotTime
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.TimeSlotTime);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.TimeSlotTime, (decimal)value);
			}
		}
		
	}
}
