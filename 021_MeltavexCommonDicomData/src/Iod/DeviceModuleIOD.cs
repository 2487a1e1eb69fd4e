using System;

using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Encapsulates the functionality of a Device_Module defined by
	/// the DICOM standard
	/// </summary>
	public sealed class DeviceModuleIOD : IODLegacy
	{
		#region Constructors

		/// <summary>
		/// Creates new DeviceModuleIOD wrapping a new ElementList
		/// </summary>
		public DeviceModuleIOD() : base() { }

		/// <summary>
		/// Creates new DeviceModuleIOD wrapping an existing ElementList
		/// </summary>
		/// <param name="el"></param>
		public DeviceModuleIOD(ElementList el) : base(el) { }

		#endregion

		#region Properites

		/// <summary>
		/// Reading this property adds an empty SQ element when none exists, so a plain read changes
		/// the wrapped list.
		/// </summary>
		public CodeSequenceMacroIOD DeviceSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.DeviceSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.DeviceSequence, VR.SQ));
				}
				return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.DeviceSequence));
			}
		}


		/// <summary>
		/// This property gets or sets the DeviceLength
		/// </summary>
		public decimal DeviceLength
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.DeviceLength);
			}
			set
			{
				SetDecimal(VrDictionary.Tags.DeviceLength, value);
			}
		}

		/// <summary>
		/// This property gets or sets the DeviceDiameter
		/// </summary>
		public decimal DeviceDiameter
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.DeviceDiameter);
			}
			set
			{
				SetDecimal(VrDictionary.Tags.DeviceDiameter, value);
			}
		}

		/// <summary>
		/// This property gets or sets the DeviceDiameterUnits
		/// </summary>
		public string DeviceDiameterUnits
		{
			get
			{
				return GetString(VrDictionary.Tags.DeviceDiameterUnits);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Null is rejected here, before the call, so a null value never reaches SetString.
				SetString(VrDictionary.Tags.DeviceDiameterUnits, VR.CS, value);
			}
		}

		/// <summary>
		/// This property gets or sets the DeviceVolume
		/// </summary>
		public decimal DeviceVolume
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.DeviceVolume);
			}
			set
			{
				SetDecimal(VrDictionary.Tags.DeviceVolume, value);
			}
		}

		/// <summary>
		/// This property gets or sets the InterMarkerDistance
		/// </summary>
		public decimal InterMarkerDistance
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.InterMarkerDistance);
			}
			set
			{
				SetDecimal(VrDictionary.Tags.InterMarkerDistance, value);
			}
		}

		/// <summary>
		/// This property gets or sets the DeviceDescription
		/// </summary>
		public string DeviceDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.DeviceDescription);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.DeviceDescription, VR.LO, value);
			}
		}
		#endregion
	}
}
