/*
 * Holds private contact and assignment fields, each stored under a current tag with a legacy tag
 * in the same element list as fallback. If a field exists only under its legacy tag, reading it
 * copies the value forward through that field's setter. The setter removes the legacy tag, so
 * reads can modify the list. String fields with neither tag read as an empty string. StartDate
 * uses the same scheme but parses the legacy value as YYYYMMDD text, and it returns
 * DateTime.MinValue when the date is missing or invalid.
 */
using Meltavex.Common.DicomData;
using System;

namespace Meltavex.Common.DicomData.Iod
{
	public class MissionaryIOD : PrivateDataIOD
	{
		/// <summary>
		/// The getter prefers the current tag, then migrates the legacy value, then falls back to
		/// an empty string. Every string field here is written with VR LO.
		/// </summary>
		public string MissionName
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2560001u))
				{
					result = base.GetString((VrDictionary.Tags)2560001u);
				}
				else if (base.BaseElementList.Exists(327937u))
				{
					// Only the first legacy value is read. A non-string value makes the cast throw
					// InvalidCastException.
					string @string = (string)base.BaseElementList.Get(327937u).GetValue(0);
					// Assigning through the setter deletes the legacy tag, so this fallback runs
					// at most once per field.
					this.MissionName = @string;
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
				base.RemoveTag(327937u);
				base.SetString((VrDictionary.Tags)2560001u, VR.LO, value);
			}
		}

		public string MissionPresidentName
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2560002u))
				{
					result = base.GetString((VrDictionary.Tags)2560002u);
				}
				else if (base.BaseElementList.Exists(327938u))
				{
					string @string = (string)base.BaseElementList.Get(327938u).GetValue(0);
					this.MissionPresidentName = @string;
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
				base.RemoveTag(327938u);
				base.SetString((VrDictionary.Tags)2560002u, VR.LO, value);
			}
		}

		/// <summary>
		/// Phone and email fields are stored as plain LO text, with no format checking on read or
		/// write.
		/// </summary>
		public string MissionPresidentPhone
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2560003u))
				{
					result = base.GetString((VrDictionary.Tags)2560003u);
				}
				else if (base.BaseElementList.Exists(327939u))
				{
					string @string = (string)base.BaseElementList.Get(327939u).GetValue(0);
					this.MissionPresidentPhone = @string;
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
				base.RemoveTag(327939u);
				base.SetString((VrDictionary.Tags)2560003u, VR.LO, value);
			}
		}

		public string MissionPresidentEmail
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2560004u))
				{
					result = base.GetString((VrDictionary.Tags)2560004u);
				}
				else if (base.BaseElementList.Exists(327940u))
				{
					string @string = (string)base.BaseElementList.Get(327940u).GetValue(0);
					this.MissionPresidentEmail = @string;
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
				base.RemoveTag(327940u);
				base.SetString((VrDictionary.Tags)2560004u, VR.LO, value);
			}
		}

		/// <summary>
		/// The doctor fields have the same read order as the president fields, each on its own tag
		/// pair.
		/// </summary>
		public string MissionDoctorName
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2560005u))
				{
					result = base.GetString((VrDictionary.Tags)2560005u);
				}
				else if (base.BaseElementList.Exists(327941u))
				{
					string @string = (string)base.BaseElementList.Get(327941u).GetValue(0);
					this.MissionDoctorName = @string;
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
				base.RemoveTag(327941u);
				base.SetString((VrDictionary.Tags)2560005u, VR.LO, value);
			}
		}

		public string MissionDoctorPhone
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2560006u))
				{
					result = base.GetString((VrDictionary.Tags)2560006u);
				}
				else if (base.BaseElementList.Exists(327942u))
				{
					string @string = (string)base.BaseElementList.Get(327942u).GetValue(0);
					this.MissionDoctorPhone = @string;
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
				base.RemoveTag(327942u);
				base.SetString((VrDictionary.Tags)2560006u, VR.LO, value);
			}
		}

		public string MissionDoctorEmail
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2560007u))
				{
					result = base.GetString((VrDictionary.Tags)2560007u);
				}
				else if (base.BaseElementList.Exists(327943u))
				{
					string @string = (string)base.BaseElementList.Get(327943u).GetValue(0);
					this.MissionDoctorEmail = @string;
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
				base.RemoveTag(327943u);
				base.SetString((VrDictionary.Tags)2560007u, VR.LO, value);
			}
		}

		/// <summary>
		/// StartDate holds a date only. The current tag is read with GetDate, and the legacy path
		/// builds midnight on the parsed day.
		/// </summary>
		public DateTime StartDate
		{
			get
			{
				DateTime result;
				if (base.Exists((VrDictionary.Tags)2560008u))
				{
					result = base.GetDate((VrDictionary.Tags)2560008u);
				}
				else if (base.BaseElementList.Exists(327944u))
				{
					string dateString = (string)base.BaseElementList.Get(327944u).GetValue(0);
					// Characters 0 to 3, 4 to 5 and 6 to 7 give the year, month and day. A string
					// under eight characters, or one with non-digits, makes Substring or int.Parse
					// throw before any validation.
					int year = int.Parse(dateString.Substring(0, 4));
					int month = int.Parse(dateString.Substring(4, 2));
					int day = int.Parse(dateString.Substring(6, 2));
					DateTime dateTime = DateTime.MinValue;
					// The zero and month-at-most-12 tests come first, so short-circuiting keeps a
					// zero year or month away from DateTime.DaysInMonth, which throws for them.
					// For example, a year of 0000 fails at once, and day 31 with month 02 fails
					// the DaysInMonth test; both give MinValue.
					bool flag = year != 0 && month != 0 && day != 0 && month <= 12 && day <= DateTime.DaysInMonth(year, month);
					if (flag)
					{
						// MinValue's time parts are all zero, so the result is midnight on the
						// parsed day.
						dateTime = new DateTime(year, month, day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);
					}
					else
					{
						dateTime = DateTime.MinValue;
					}
					// An invalid legacy date is migrated too: MinValue is written to the current
					// tag and the legacy text is removed.
					this.StartDate = dateTime;
					result = dateTime;
				}
				else
				{
					result = DateTime.MinValue;
				}
				return result;
			}
			set
			{
				base.RemoveTag(327944u);
				// The legacy tag is removed first, then the value is written through SetDate.
				base.SetDate((VrDictionary.Tags)2560008u, value);
			}
		}

		public string ParentName
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2560009u))
				{
					result = base.GetString((VrDictionary.Tags)2560009u);
				}
				else if (base.BaseElementList.Exists(327945u))
				{
					string @string = (string)base.BaseElementList.Get(327945u).GetValue(0);
					this.ParentName = @string;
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
				base.RemoveTag(327945u);
				base.SetString((VrDictionary.Tags)2560009u, VR.LO, value);
			}
		}

		/// <summary>
		/// The ParentPhone tag numbers do not follow on directly from ParentName's, so copy them
		/// from here rather than counting up.
		/// </summary>
		public string ParentPhone
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2560016u))
				{
					result = base.GetString((VrDictionary.Tags)2560016u);
				}
				else if (base.BaseElementList.Exists(327952u))
				{
					string @string = (string)base.BaseElementList.Get(327952u).GetValue(0);
					this.ParentPhone = @string;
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
				base.RemoveTag(327952u);
				base.SetString((VrDictionary.Tags)2560016u, VR.LO, value);
			}
		}

		public string HomeCity
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2560017u))
				{
					result = base.GetString((VrDictionary.Tags)2560017u);
				}
				else if (base.BaseElementList.Exists(327953u))
				{
					string @string = (string)base.BaseElementList.Get(327953u).GetValue(0);
					this.HomeCity = @string;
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
				base.RemoveTag(327953u);
				base.SetString((VrDictionary.Tags)2560017u, VR.LO, value);
			}
		}

		/// <summary>
		/// HomeCity and HomeState are separate fields; nothing here combines or validates them.
		/// </summary>
		public string HomeState
		{
			get
			{
				string result;
				if (base.Exists((VrDictionary.Tags)2560018u))
				{
					result = base.GetString((VrDictionary.Tags)2560018u);
				}
				else if (base.BaseElementList.Exists(327954u))
				{
					string @string = (string)base.BaseElementList.Get(327954u).GetValue(0);
					this.HomeState = @string;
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
				base.RemoveTag(327954u);
				base.SetString((VrDictionary.Tags)2560018u, VR.LO, value);
			}
		}

		/// <summary>
		/// Creates the object with no element list supplied and passes the fixed name
		/// "MissionaryIOD" to PrivateDataIOD.
		/// </summary>
		public MissionaryIOD() : base("MissionaryIOD")
		{
		}

		public MissionaryIOD(ElementList elist) : base("MissionaryIOD", elist)
		{
		}

		/// <summary>
		/// The owned flag is forwarded unchanged to the base constructor.
		/// </summary>
		public MissionaryIOD(ElementList elist, bool owned) : base("MissionaryIOD", elist, owned)
		{
		}
	}
}
