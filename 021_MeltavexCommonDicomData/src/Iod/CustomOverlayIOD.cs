/*
 * Stores data, a user name and a timestamp for each overlay as private elements. Each tag number
 * is built by ORing an even overlay id, shifted left 16 bits, into a fixed base tag, so each id
 * addresses its own set of elements. Each per-id getter first looks for the current tag. If only a
 * legacy tag exists, the getter reads it and writes it back through the matching setter, which
 * removes legacy tags, so reads can change the list. SetOverlayData clears the whole legacy group
 * for the id, while the user name and date setters clear only their own legacy tags.
 */
using Meltavex.Common.DicomData;
using System;
using System.IO;

namespace Meltavex.Common.DicomData.Iod
{
	public class CustomOverlayIOD : PrivateDataIOD
	{
		/// <summary>
		/// The count reads 0 when its tag is missing. No code here ties this value to the ids
		/// actually stored.
		/// </summary>
		public uint OverlayCount
		{
			get
			{
				uint result;
				if (base.Exists((VrDictionary.Tags)1610682368u))
				{
					result = (uint)base.GetInteger((VrDictionary.Tags)1610682368u);
				}
				else
				{
					result = 0u;
				}
				return result;
			}
			set
			{
				base.SetInteger((VrDictionary.Tags)1610682368u, (int)value);
			}
		}

		/// <summary>
		/// Returns null when neither the current nor the legacy data element exists for the id. For
		/// example, id 2 shifts to 131072, which is ORed into each base tag, so overlay 2 uses tags
		/// distinct from overlay 0, and overlay 0 uses the base tags unchanged.
		/// </summary>
		public Stream GetOverlayData(uint id)
		{
			if (id < 0u)
			{
				throw new IndexOutOfRangeException("id must be greater than 0");
			}
			// Odd ids are rejected with IndexOutOfRangeException, so only even ids ever reach the
			// tag arithmetic.
			if (id % 2u != 0u)
			{
				throw new IndexOutOfRangeException("id must be even");
			}
			Stream result;
			if (base.Exists((VrDictionary.Tags)(1610682369u | id << 16)))
			{
				result = (Stream)base.GetTag(1610682369u | id << 16, 0);
			}
			else
			{
				bool flag = base.BaseElementList.Exists(1610625026u | id << 16);
				Stream stream = null;
				if (flag)
				{
					// The as-cast gives null instead of throwing when the legacy value is not a
					// Stream. That null is still passed to SetOverlayData, so the legacy group is
					// removed either way.
					stream = (base.BaseElementList.Get(1610625026u | id << 16).GetValue(0) as Stream);
					// SetOverlayData also deletes the legacy data element and its companion legacy
					// tags, so this branch runs once per id.
					this.SetOverlayData(id, stream);
				}
				result = stream;
			}
			return result;
		}

		public void SetOverlayData(uint id, Stream data)
		{
			if (id < 0u)
			{
				throw new IndexOutOfRangeException();
			}
			if (id % 2u != 0u)
			{
				throw new IndexOutOfRangeException();
			}
			// Legacy cleanup runs before the new element is written. It does anything only when
			// the legacy data element for this id is present.
			this.RemoveLegacyOverlayTags(id);
			// The stream object is stored as the single value of an OB element under the current
			// tag.
			base.SetTag(1610682369u | id << 16, VR.OB, new object[]
			{
				data
			});
		}

		public string GetOverlayUsername(uint id)
		{
			if (id < 0u)
			{
				throw new IndexOutOfRangeException();
			}
			if (id % 2u != 0u)
			{
				throw new IndexOutOfRangeException();
			}
			string result;
			if (base.Exists((VrDictionary.Tags)(1610682370u | id << 16)))
			{
				result = base.GetString((VrDictionary.Tags)(1610682370u | id << 16));
			}
			else if (base.BaseElementList.Exists(1610625027u | id << 16))
			{
				string text = (string)base.BaseElementList.Get(1610625027u | id << 16).GetValue(0);
				// SetOverlayUsername removes only the legacy user name tag. Any other legacy tags
				// for this id stay until SetOverlayData or the date setter clears them.
				this.SetOverlayUsername(id, text);
				result = text;
			}
			else
			{
				result = "";
			}
			return result;
		}

		public void SetOverlayUsername(uint id, string username)
		{
			if (id < 0u)
			{
				throw new IndexOutOfRangeException();
			}
			if (id % 2u != 0u)
			{
				throw new IndexOutOfRangeException();
			}
			base.RemoveTag(1610625027u | id << 16);
			// The user name is written with VR CS, unlike the LO string fields in the other
			// private classes here.
			base.SetString((VrDictionary.Tags)(1610682370u | id << 16), VR.CS, username);
		}

		public DateTime GetOverlayDateTime(uint id)
		{
			if (id < 0u)
			{
				throw new IndexOutOfRangeException();
			}
			if (id % 2u != 0u)
			{
				throw new IndexOutOfRangeException();
			}
			DateTime result;
			// The current form needs both the date tag and the time tag. If either is missing, the
			// legacy tags are read instead, even when one current tag exists.
			if (base.Exists((VrDictionary.Tags)(1610682371u | id << 16)) && base.Exists((VrDictionary.Tags)(1610682372u | id << 16)))
			{
				result = base.GetCombinedDateTime((VrDictionary.Tags)(1610682371u | id << 16), (VrDictionary.Tags)(1610682372u | id << 16));
			}
			else
			{
				bool flag = base.BaseElementList.Exists(1610625028u | id << 16);
				DateTime dateTime = DateTime.MinValue;
				if (flag)
				{
					// The legacy date text gives the year from its first four characters, then the
					// month and the day from two characters each. A shorter string or non-digit
					// text makes Substring or int.Parse throw. An impossible month or day makes
					// the DateTime constructor throw.
					string text = (string)base.BaseElementList.Get(1610625028u | id << 16).GetValue(0);
					int year = int.Parse(text.Substring(0, 4));
					int month = int.Parse(text.Substring(4, 2));
					int day = int.Parse(text.Substring(6, 2));
					dateTime = new DateTime(year, month, day, 0, 0, 0);
				}
				bool flag2 = base.BaseElementList.Exists(1610625029u | id << 16);
				if (flag2)
				{
					string text2 = (string)base.BaseElementList.Get(1610625029u | id << 16).GetValue(0);
					int hour = 0;
					int minute = 0;
					int second = 0;
					// The time string's length picks which parts are read. Six or more characters
					// give hour, minute and second; four or five give hour and minute; two or
					// three give only the hour; anything shorter leaves midnight. For example,
					// "0930" becomes 09:30:00.
					bool flag3 = text2.Length < 6;
					if (flag3)
					{
						bool flag4 = text2.Length < 4;
						if (flag4)
						{
							bool flag5 = text2.Length >= 2;
							if (flag5)
							{
								hour = int.Parse(text2.Substring(0, 2));
							}
						}
						else
						{
							hour = int.Parse(text2.Substring(0, 2));
							minute = int.Parse(text2.Substring(2, 2));
						}
					}
					else
					{
						hour = int.Parse(text2.Substring(0, 2));
						minute = int.Parse(text2.Substring(2, 2));
						second = int.Parse(text2.Substring(4, 2));
					}
					// Without a legacy date, the time is applied to DateTime.MinValue's day.
					// Unless the time is midnight, the result differs from MinValue and is
					// migrated.
					dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hour, minute, second);
				}
				// When neither legacy tag exists, MinValue is returned and nothing is written
				// back.
				bool flag6 = dateTime != DateTime.MinValue;
				if (flag6)
				{
					this.SetOverlayDateTime(id, dateTime);
				}
				result = dateTime;
			}
			return result;
		}

		public void SetOverlayDateTime(uint id, DateTime datetime)
		{
			if (id < 0u)
			{
				throw new IndexOutOfRangeException();
			}
			if (id % 2u != 0u)
			{
				throw new IndexOutOfRangeException();
			}
			base.RemoveTag(1610625028u | id << 16);
			base.RemoveTag(1610625029u | id << 16);
			// Date and time are written from the same DateTime into two separate tags.
			// GetOverlayDateTime reads them back together through GetCombinedDateTime.
			base.SetDate((VrDictionary.Tags)(1610682371u | id << 16), datetime);
			base.SetTime((VrDictionary.Tags)(1610682372u | id << 16), datetime);
		}

		private void RemoveLegacyOverlayTags(uint id)
		{
			if (id % 2u != 0u)
			{
				throw new IndexOutOfRangeException();
			}
			// The whole legacy group is removed only when the legacy data element exists.
			// Otherwise other legacy tags for this id, such as a legacy user name, are left
			// untouched here.
			if (base.Exists((VrDictionary.Tags)(1610625026u | id << 16)))
			{
				base.RemoveTag(1610625026u | id << 16);
				base.RemoveTag(1610625027u | id << 16);
				base.RemoveTag(1610625028u | id << 16);
				base.RemoveTag(1610625029u | id << 16);
				base.RemoveTag(1610612736u | id << 16);
				base.RemoveTag(1610612752u | id << 16);
				base.RemoveTag(1610612753u | id << 16);
				base.RemoveTag(1610612754u | id << 16);
				base.RemoveTag(1610612757u | id << 16);
				base.RemoveTag(1610612770u | id << 16);
				base.RemoveTag(1610612800u | id << 16);
				base.RemoveTag(1610612805u | id << 16);
				base.RemoveTag(1610612816u | id << 16);
				base.RemoveTag(1610612817u | id << 16);
				base.RemoveTag(1610612818u | id << 16);
				base.RemoveTag(1610612992u | id << 16);
				base.RemoveTag(1610612994u | id << 16);
				base.RemoveTag(1610617601u | id << 16);
				base.RemoveTag(1610617602u | id << 16);
				base.RemoveTag(1610617603u | id << 16);
				base.RemoveTag(1610618112u | id << 16);
				base.RemoveTag(1610625024u | id << 16);
			}
		}

		/// <summary>
		/// Creates the object with no element list supplied and passes the fixed name
		/// "CustomOverlayIOD" to PrivateDataIOD.
		/// </summary>
		public CustomOverlayIOD() : base("CustomOverlayIOD")
		{
		}

		public CustomOverlayIOD(ElementList elist) : base("CustomOverlayIOD", elist)
		{
		}

		/// <summary>
		/// The owned flag is forwarded unchanged to the base constructor.
		/// </summary>
		public CustomOverlayIOD(ElementList elist, bool owned) : base("CustomOverlayIOD", elist, owned)
		{
		}
	}
}
