using System;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Encapsulates the functionality of an Document_Content_Macro defined by
	/// the DICOM standard
	/// </summary>
	public sealed class DocumentContentMacroIOD : IODLegacy
	{
		public DocumentContentMacroIOD() : base(){ }
		public DocumentContentMacroIOD(ElementList elist) : base(elist){ }

		#region Sequence properties

		/// <summary>
		/// Gets or sets ValueType
		/// 
		/// Type: 1
		/// </summary>
		public string ValueType
		{
			get
			{
				// The property is named ValueType but it reads and writes the ValueTypes tag.
				return GetString(VrDictionary.Tags.ValueTypes);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.ValueTypes, VR.CS, value);
			}
		}

		/// <summary>
		/// Gets ConceptNameCodeSequence
		/// 
		/// Type: 1
		/// </summary>
		public CodeSequenceMacroIOD ConceptNameCodeSequence
		{
			get
			{
				// Reading creates an empty SQ element when it is absent.
				if (!elist.Exists(VrDictionary.Tags.ConceptNameCodeSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.ConceptNameCodeSequence, VR.SQ));
				}
				return
					new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ConceptNameCodeSequence));
			}
		}

		/// <summary>
		/// Gets or sets TextValue
		/// 
		/// Type: 1
		/// </summary>
		public string TextValue
		{
			get
			{
				return GetString(VrDictionary.Tags.TextValue);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.TextValue, VR.UT, value);
			}
		}

		/// <summary>
		/// Gets or sets DateTime
		/// 
		/// Type: 1
		/// </summary>
		public System.DateTime DateTime
		{
			get
			{
				return GetDateTime(VrDictionary.Tags.DateTime);
			}
			set
			{
				SetDateTime(VrDictionary.Tags.DateTime, value);
			}
		}

		/// <summary>
		/// Gets or sets Date
		/// 
		/// Type: 1
		/// </summary>
		public System.DateTime Date
		{
			get
			{
				return GetDate(VrDictionary.Tags.Date);
			}
			set
			{
				SetDate(VrDictionary.Tags.Date, value);
			}
		}

		/// <summary>
		/// Gets or sets Time
		/// 
		/// Type: 1
		/// </summary>
		public System.DateTime Time
		{
			get
			{
				return GetTime(VrDictionary.Tags.Time);
			}
			set
			{
				SetTime(VrDictionary.Tags.Time, value);
			}
		}

		/// <summary>
		/// Gets or sets PersonName
		/// 
		/// Type: 1
		/// </summary>
		public Meltavex.Common.DicomData.Iod.PersonName PersonName
		{
			get
			{
				return GetPersonName(VrDictionary.Tags.PersonName);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Only FullName is stored, as PN text.
				SetString(VrDictionary.Tags.PersonName, VR.PN, value.FullName);
			}
		}

		/// <summary>
		/// Gets or sets UID
		/// 
		/// Type: 1
		/// </summary>
		public Meltavex.Common.DicomData.Uid UID
		{
			get
			{
				return GetUid(VrDictionary.Tags.Uid);
			}
			set
			{
				SetUid(VrDictionary.Tags.Uid, value);
			}
		}

		/// <summary>
		/// Gets Numeric_Measurement_Macros_View
		/// 
		/// Type: 1
		/// </summary>
		public Meltavex.Common.DicomData.Iod.NumericMeasurementMacroIOD NumericMeasurementMacro
		{
			get
			{
				// Each macro view wraps this same element list, so edits made through any view
				// land directly in this module's elements.
				return
					new NumericMeasurementMacroIOD(elist);
			}
		}

		/// <summary>
		/// Gets Code_Macro_Iods
		/// 
		/// Type: 1
		/// </summary>
		public Meltavex.Common.DicomData.Iod.CodeMacroIod CodeMacro
		{
			get
			{
				return
					new Meltavex.Common.DicomData.Iod.CodeMacroIod(elist);
			}
		}

		/// <summary>
		/// Gets Composite_Object_Reference_Macros_View
		/// 
		/// Type: 1
		/// </summary>
		public Meltavex.Common.DicomData.Iod.CompositeObjectReferenceMacroIOD CompositeObjectReferenceMacro
		{
			get
			{
				return
					new CompositeObjectReferenceMacroIOD(elist);
			}
		}

		/// <summary>
		/// Gets Image_Reference_Macros_View
		/// 
		/// Type: 1
		/// </summary>
		public ImageReferenceMacroIOD ImageReferenceMacro
		{
			get
			{
				return
					new Meltavex.Common.DicomData.Iod.ImageReferenceMacroIOD(elist);
			}
		}

		/// <summary>
		/// Gets Waveform_Reference_Macros_View
		/// 
		/// Type: 1
		/// </summary>
		public WaveformReferenceMacroIOD WaveformReferenceMacro
		{
			get
			{
				return
					new Meltavex.Common.DicomData.Iod.WaveformReferenceMacroIOD(elist);
			}
		}

		/// <summary>
		/// Gets Spatial_Coordinates_Macros_View
		/// 
		/// Type: 1
		/// </summary>
		public SpatialCoordinatesMacroIOD SpatialCoordinatesMacro
		{
			get
			{
				return
					new Meltavex.Common.DicomData.Iod.SpatialCoordinatesMacroIOD(elist);
			}
		}

		/// <summary>
		/// Gets Temporal_Coordinates_Macros_View
		/// 
		/// Type: 1
		/// </summary>
		public Meltavex.Common.DicomData.Iod.TemporalCoordinatesMacroIOD TemporalCoordinatesMacro
		{
			get
			{
				return
					new Meltavex.Common.DicomData.Iod.TemporalCoordinatesMacroIOD(elist);
			}
		}

		/// <summary>
		/// Gets Container_Macros_View
		/// 
		/// Type: 1
		/// </summary>
		public Meltavex.Common.DicomData.Iod.ContainerMacroIOD ContainerMacro
		{
			get
			{
				return
					new Meltavex.Common.DicomData.Iod.ContainerMacroIOD(elist);
			}
		}

		#endregion Sequence properties
	}
}
