/*
 * Stores free-text clinical fields as private string elements. Each property maps to one current
 * tag and one legacy tag in the same element list. A read prefers the current tag. If only the
 * legacy tag is present, the read takes its first value and writes it forward through the
 * property's own setter. That setter deletes the legacy tag, so reading a property can change the
 * underlying list. A field found under neither tag reads as an empty string. Each setter removes
 * the field's legacy tag before writing the current tag with VR LO.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	public class CustomDiagnosticDetailsIOD : PrivateDataIOD
	{
		/// <summary>
		/// Read order: the current tag, then the legacy tag, then an empty string. When only the
		/// legacy tag holds a value, the second branch returns it and rewrites it under the current
		/// tag. The next read then takes the first branch.
		/// </summary>
		public string ReviewSystems
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691073u))
				{
					result = base.GetString((VrDictionary.Tags)2691073u);
				}
				else if (base.BaseElementList.Exists(327961u))
				{
					// Only the first value of the legacy element is used. The explicit cast
					// expects a string, so any other stored type makes it throw
					// InvalidCastException.
					string @string = (string)base.BaseElementList.Get(327961u).GetValue(0);
					// Assigning through the setter removes the legacy tag, so this fallback branch
					// runs at most once per field.
					this.ReviewSystems = @string;
					result = @string;
				}
				else
				{
					// A field found under neither tag yields an empty string here.
					result = "";
				}
				return result;
			}
			set
			{
				// Removing the legacy tag first means that, once the field has been written, the
				// list no longer carries a second copy of it under the old number.
				base.RemoveTag(327961u);
				// The value is always written with VR LO, whatever VR the legacy element had.
				base.SetString((VrDictionary.Tags)2691073u, VR.LO, value);
			}
		}

		/// <summary>
		/// This property has the same three-way read as ReviewSystems, with its own tag pair. Each
		/// of its two tag numbers appears twice in the getter and once in the setter. Changing a
		/// tag means updating all three places together.
		/// </summary>
		public string GeneralSymptoms
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691074u))
				{
					result = base.GetString((VrDictionary.Tags)2691074u);
				}
				else if (base.BaseElementList.Exists(327968u))
				{
					// The legacy value is copied forward unchanged; no trimming or conversion
					// happens here.
					string @string = (string)base.BaseElementList.Get(327968u).GetValue(0);
					this.GeneralSymptoms = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327968u);
				base.SetString((VrDictionary.Tags)2691074u, VR.LO, value);
			}
		}

		/// <summary>
		/// The value is kept as text. The getter returns exactly what is stored, with no parsing
		/// and no unit handling.
		/// </summary>
		public string RespRate
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691075u))
				{
					result = base.GetString((VrDictionary.Tags)2691075u);
				}
				else if (base.BaseElementList.Exists(327969u))
				{
					string @string = (string)base.BaseElementList.Get(327969u).GetValue(0);
					// A read of a list that holds only the legacy tag modifies that list. Code
					// that compares the list before and after reading this property will see a
					// difference.
					this.RespRate = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327969u);
				base.SetString((VrDictionary.Tags)2691075u, VR.LO, value);
			}
		}

		/// <summary>
		/// The value is stored as one string. Nothing here splits or validates it.
		/// </summary>
		public string BloodPressure
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691076u))
				{
					result = base.GetString((VrDictionary.Tags)2691076u);
				}
				else if (base.BaseElementList.Exists(327970u))
				{
					string @string = (string)base.BaseElementList.Get(327970u).GetValue(0);
					this.BloodPressure = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327970u);
				base.SetString((VrDictionary.Tags)2691076u, VR.LO, value);
			}
		}

		/// <summary>
		/// The value is returned as a string. Callers that convert it to a number must handle the
		/// empty string returned when neither tag exists.
		/// </summary>
		public string OxygenPercentage
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691077u))
				{
					result = base.GetString((VrDictionary.Tags)2691077u);
				}
				else if (base.BaseElementList.Exists(327971u))
				{
					string @string = (string)base.BaseElementList.Get(327971u).GetValue(0);
					this.OxygenPercentage = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327971u);
				base.SetString((VrDictionary.Tags)2691077u, VR.LO, value);
			}
		}

		/// <summary>
		/// LabTests1 and LabTests2 are independent fields with consecutive current tags. Neither
		/// property reads or writes the other's tags.
		/// </summary>
		public string LabTests1
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691078u))
				{
					result = base.GetString((VrDictionary.Tags)2691078u);
				}
				else if (base.BaseElementList.Exists(327972u))
				{
					string @string = (string)base.BaseElementList.Get(327972u).GetValue(0);
					this.LabTests1 = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327972u);
				base.SetString((VrDictionary.Tags)2691078u, VR.LO, value);
			}
		}

		/// <summary>
		/// The read order and migration are the same as LabTests1, but on this property's own tag
		/// pair.
		/// </summary>
		public string LabTests2
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691079u))
				{
					result = base.GetString((VrDictionary.Tags)2691079u);
				}
				else if (base.BaseElementList.Exists(327973u))
				{
					string @string = (string)base.BaseElementList.Get(327973u).GetValue(0);
					this.LabTests2 = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327973u);
				base.SetString((VrDictionary.Tags)2691079u, VR.LO, value);
			}
		}

		/// <summary>
		/// This field follows the same current-then-legacy read; no other property touches its
		/// tags.
		/// </summary>
		public string Pathology
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691080u))
				{
					result = base.GetString((VrDictionary.Tags)2691080u);
				}
				else if (base.BaseElementList.Exists(327974u))
				{
					string @string = (string)base.BaseElementList.Get(327974u).GetValue(0);
					this.Pathology = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327974u);
				base.SetString((VrDictionary.Tags)2691080u, VR.LO, value);
			}
		}

		/// <summary>
		/// Height is held as text with no unit conversion. It is stored and returned exactly as
		/// given.
		/// </summary>
		public string PatientHeight
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691081u))
				{
					result = base.GetString((VrDictionary.Tags)2691081u);
				}
				else if (base.BaseElementList.Exists(327975u))
				{
					string @string = (string)base.BaseElementList.Get(327975u).GetValue(0);
					this.PatientHeight = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327975u);
				base.SetString((VrDictionary.Tags)2691081u, VR.LO, value);
			}
		}

		/// <summary>
		/// Weight is handled like PatientHeight: text in, text out, with no conversion.
		/// </summary>
		public string PatientWeight
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691082u))
				{
					result = base.GetString((VrDictionary.Tags)2691082u);
				}
				else if (base.BaseElementList.Exists(327976u))
				{
					string @string = (string)base.BaseElementList.Get(327976u).GetValue(0);
					this.PatientWeight = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327976u);
				base.SetString((VrDictionary.Tags)2691082u, VR.LO, value);
			}
		}

		/// <summary>
		/// Temperature is stored as LO text, so any unit marking is kept only as part of the
		/// string.
		/// </summary>
		public string Temperature
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691083u))
				{
					result = base.GetString((VrDictionary.Tags)2691083u);
				}
				else if (base.BaseElementList.Exists(327977u))
				{
					string @string = (string)base.BaseElementList.Get(327977u).GetValue(0);
					this.Temperature = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327977u);
				base.SetString((VrDictionary.Tags)2691083u, VR.LO, value);
			}
		}

		/// <summary>
		/// Setting this property deletes only its own legacy tag. The legacy tags of other fields
		/// stay until those properties are read or written.
		/// </summary>
		public string Allergies
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691084u))
				{
					result = base.GetString((VrDictionary.Tags)2691084u);
				}
				else if (base.BaseElementList.Exists(327984u))
				{
					string @string = (string)base.BaseElementList.Get(327984u).GetValue(0);
					this.Allergies = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327984u);
				base.SetString((VrDictionary.Tags)2691084u, VR.LO, value);
			}
		}

		/// <summary>
		/// The current-then-legacy read is the same as for every other field in this class.
		/// </summary>
		public string Surgeries
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691085u))
				{
					result = base.GetString((VrDictionary.Tags)2691085u);
				}
				else if (base.BaseElementList.Exists(327985u))
				{
					string @string = (string)base.BaseElementList.Get(327985u).GetValue(0);
					this.Surgeries = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327985u);
				base.SetString((VrDictionary.Tags)2691085u, VR.LO, value);
			}
		}

		/// <summary>
		/// If a list holds both the current and the legacy tag, this getter uses the current tag.
		/// It leaves the legacy one in place until the setter runs.
		/// </summary>
		public string PastMedicalProblems
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691086u))
				{
					result = base.GetString((VrDictionary.Tags)2691086u);
				}
				else if (base.BaseElementList.Exists(327986u))
				{
					string @string = (string)base.BaseElementList.Get(327986u).GetValue(0);
					this.PastMedicalProblems = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327986u);
				base.SetString((VrDictionary.Tags)2691086u, VR.LO, value);
			}
		}

		/// <summary>
		/// Medications is held as a single LO string, with no list or multi-value handling here.
		/// </summary>
		public string Medications
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691087u))
				{
					result = base.GetString((VrDictionary.Tags)2691087u);
				}
				else if (base.BaseElementList.Exists(327987u))
				{
					string @string = (string)base.BaseElementList.Get(327987u).GetValue(0);
					this.Medications = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327987u);
				base.SetString((VrDictionary.Tags)2691087u, VR.LO, value);
			}
		}

		/// <summary>
		/// The getter follows the same migrate-on-read rule: a legacy-only value is moved to the
		/// current tag on its first read.
		/// </summary>
		public string MentalIllness
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691088u))
				{
					result = base.GetString((VrDictionary.Tags)2691088u);
				}
				else if (base.BaseElementList.Exists(327988u))
				{
					string @string = (string)base.BaseElementList.Get(327988u).GetValue(0);
					this.MentalIllness = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327988u);
				base.SetString((VrDictionary.Tags)2691088u, VR.LO, value);
			}
		}

		/// <summary>
		/// HeartRate is returned as stored text, or as an empty string when neither tag is present.
		/// </summary>
		public string HeartRate
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2691089u))
				{
					result = base.GetString((VrDictionary.Tags)2691089u);
				}
				else if (base.BaseElementList.Exists(327989u))
				{
					string @string = (string)base.BaseElementList.Get(327989u).GetValue(0);
					this.HeartRate = @string;
					result = @string;
				}
				else
				{
					result = "";
				}
				return result;
			}
			set
			{
				base.RemoveTag(327989u);
				base.SetString((VrDictionary.Tags)2691089u, VR.LO, value);
			}
		}

		/// <summary>
		/// Creates the object with no element list supplied and passes the fixed name
		/// "CustomDiagnosticDetailsIOD" to PrivateDataIOD.
		/// </summary>
		public CustomDiagnosticDetailsIOD() : base("CustomDiagnosticDetailsIOD")
		{
		}

		/// <summary>
		/// Passes the supplied element list to the base constructor, so the properties read and
		/// migrate tags through BaseElementList.
		/// </summary>
		public CustomDiagnosticDetailsIOD(ElementList elist) : base("CustomDiagnosticDetailsIOD", elist)
		{
		}

		/// <summary>
		/// The owned flag is forwarded unchanged to the PrivateDataIOD constructor.
		/// </summary>
		public CustomDiagnosticDetailsIOD(ElementList elist, bool owned) : base("CustomDiagnosticDetailsIOD", elist, owned)
		{
		}
	}
}
