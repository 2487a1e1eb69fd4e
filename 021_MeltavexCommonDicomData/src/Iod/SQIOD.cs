using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Instrumentation;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Base class for IODs
	/// </summary>
	public class SQIOD
		: System.IDisposable
	{
		/// <summary>
		/// Format list for reading Date Strings
		/// </summary>
		/// <remarks>
		/// NOTE:  .NET does not support 2 character year information.  NEMA DICOM standard
		/// specifies 2 character year but specifies 90-99 as 1900's, 00-89 as 2000's
		/// </remarks>
		static string[] _dateFormats = new string[]
		{
			"yyyyMMdd",
			"yyyy.MM.dd",
			"yyyy",
			"yyyyMM",
			"yyyy.MM",
		};

		/// <summary>
		/// Date Format String to use for storing 
		/// </summary>
		static string _dateFormat = "yyyyMMdd";

		/// <summary>
		/// Format list for reading Time Strings
		/// </summary>
		static string[] _timeFormats = new string[]
		{
			"HH",
			"HHmm",
			"HHmmss",
			"HHmmssf",
			"HHmmssff",
			"HHmmssfff",
			"HHmmssffff",
			"HHmmssfffff",
			"HHmmssffffff",
			
			"HHmmss.f",
			"HHmmss.ff",
			"HHmmss.fff",
			"HHmmss.ffff",
			"HHmmss.fffff",
			"HHmmss.ffffff",
			"HHmmss.fffffffff",

			"HH.mm",
			"HH.mm.ss",
			"HH.mm.ss.f",
			"HH.mm.ss.ff",
			"HH.mm.ss.fff",
			"HH.mm.ss.ffff",
			"HH.mm.ss.fffff",
			"HH.mm.ss.ffffff",

			"HH:mm",
			"HH:mm:ss",
			"HH:mm:ss:f",
			"HH:mm:ss:ff",
			"HH:mm:ss:fff",
			"HH:mm:ss:ffff",
			"HH:mm:ss:fffff",
			"HH:mm:ss:ffffff",

			"HH:mm:ss.f",
			"HH:mm:ss.ff",
			"HH:mm:ss.fff",
			"HH:mm:ss.ffff",
			"HH:mm:ss.fffff",
			"HH:mm:ss.ffffff",
		};

		/// <summary>
		/// format for save
		/// </summary>
		static string _timeFormat = "HHmmss.ffffff";

		/// <summary>
		/// Format list for reading DateTime Strings
		/// </summary>
		/// <remarks>
		/// NOTE:  Standard says that DateTime is form yyyymmdddhhmmss.ffffff, but most implementations are short
		/// </remarks>
		static string[] _dateTimeFormats = new string[]
		{
			"yyyyMMddHHmmss.ffffff",
			"yyyyMMddHHmmss.fffff",
			"yyyyMMddHHmmss.ffff",
			"yyyyMMddHHmmss.fff",
			"yyyyMMddHHmmss.ff",
			"yyyyMMddHHmmss.f",
			"yyyyMMddHHmmss",
		};

		/// <summary>
		/// Format to use for saving
		/// </summary>
		static string _dateTimeFormat = "yyyyMMddHHmmss.ffffff";

		/// <summary>
		/// Base sequence element
		/// </summary>
		protected Element e;

		/// <summary>
		/// Whether the base element is disposed with this object
		/// </summary>
		protected bool owned;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="tag"></param>
		/// <remarks>
		/// Will create an SQ Element
		/// </remarks>
		public SQIOD(
			VrDictionary.Tags tag)
		{
			// Only tags the public dictionary lists as SQ are accepted, so the new element always
			// starts as an empty sequence.
			if (StreamReader.PublicDictionary.Vr(tag) != VR.SQ)
				throw new System.ApplicationException("Sequence Tag required");

			this.e = new Element(tag, VR.SQ);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="e"></param>
		public SQIOD(
			Element e)
		{
			// Both element constructors require an SQ element, so every helper below can treat e
			// as a sequence container.
			if (e == null)
				throw new ArgumentNullException("e");
			if (e.VR != VR.SQ)
				throw new System.ApplicationException("Sequence Element required");

			// This constructor leaves owned false, so Dispose and the BaseElement setter never
			// dispose an element passed in here.
			this.e = e;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="e"></param>
		/// <param name="owned"></param>
		public SQIOD(
			Element e,
			bool owned)
		{
			if (e == null)
				throw new ArgumentNullException("e");
			if (e.VR != VR.SQ)
				throw new System.ApplicationException("Sequence Element required");

			this.e = e;
			// When owned is true, Dispose and replacing BaseElement will dispose this element, so
			// the caller must not use it afterwards.
			this.owned = owned;
		}

		/// <summary>
		/// Base Element
		/// </summary>
		public Element BaseElement
		{
			get { return e; }
			set
			{
				// The old element is disposed before the swap only when owned; the new value is
				// not checked for null or for SQ.
				if (owned)
					((Model)e).Dispose();
				e = value;
			}
		}

		/// <summary>
		/// Owned Flag
		/// </summary>
		public bool Owned
		{
			get { return owned; }
			// Changing this flag alone decides whether the current element is disposed later, so
			// set it before replacing or disposing.
			set { owned = value; }
		}

		/// <summary>
		/// Validate value length
		/// </summary>
		/// <param name="vr"></param>
		/// <param name="val"></param>
		protected void CheckLength(
			VR vr,
			string val)
		{
			if (val == null)
				throw new ArgumentNullException("val");

			// A VR not listed below keeps a limit of zero, so any non-empty value for it fails the
			// final check.
			long maxLen = 0;

			switch (vr)
			{
				case VR.AE:
					maxLen = 16;
					break;

				case VR.AS:
					maxLen = 4;
					// Age strings have a fixed width of four characters, so shorter values fail
					// here as well as longer ones.
					if (val.Length != 4)
						throw new System.ApplicationException("Invalid length for Age String");
					break;

				case VR.CS:
					maxLen = 16;
					break;

				case VR.DA:
					maxLen = 10;
					//check for Date Range special case
					if (val.Contains("-"))
					{
						// A date range such as "20200101-20201231" splits into two parts of 8
						// characters each, and each part is held to the 10-character limit on its
						// own.
						string[] dateSplitter = val.Split(new char[] { '-' });

						// One dash gives two parts; a second dash gives three and is rejected.
						if (dateSplitter.Length > 2)
							throw new System.ApplicationException("Too many Value seperator for Date Range");

						foreach (string date in dateSplitter)
							if (date.Trim().Length > maxLen)
								throw new System.ApplicationException("Value Exceeds Maximum Length");

						// The whole range may be longer than maxLen, so returning here keeps the
						// final check from rejecting a valid range.
						return; //Skip length check because we have already performed the check
					}
					break;

				case VR.DS:
					maxLen = 16;
					break;

				case VR.DT:
					maxLen = 26;
					break;

				case VR.IS:
					maxLen = 12;
					break;

				case VR.LO:
					maxLen = 64;
					break;

				case VR.LT:
					maxLen = 10240;
					break;

				case VR.PN:

					// Person names have up to three component groups separated by '=', so "A=B=C"
					// splits into three parts and "A=B=C=D" into four, which is rejected.
					string[] workerSplitter = val.Split(new char[] { '=' });
					if (workerSplitter.Length > 3)
						throw new System.ApplicationException("Too many Value seperator for Person Name");

					// The limit grows with the number of groups: one group allows 64 characters,
					// three groups allow 192 for the whole string.
					maxLen = (64 * workerSplitter.Length); //64 per person name component group
					break;

				case VR.SH:
					maxLen = 16;
					break;

				case VR.ST:
					maxLen = 1024;
					break;

				case VR.TM:
					maxLen = 16;
					//check for Time Range special case
					if (val.Contains("-"))
					{
						// Time ranges follow the same rule as date ranges: at most two parts, each
						// held to 16 characters.
						string[] timeSplitter = val.Split(new char[] { '-' });

						if (timeSplitter.Length > 2)
							throw new System.ApplicationException("Too many Value seperator for Time Range");

						foreach (string time in timeSplitter)
							if (time.Trim().Length > maxLen)
								throw new System.ApplicationException("Value Exceeds Maximum Length");

						return; //Skip length check because we have already performed the check
					}
					break;

				case VR.UI:
					maxLen = 64;
					break;

				case VR.UT:
					// The limit is one below uint.MaxValue, far beyond any string .NET can hold,
					// so UT values only fail on null.
					maxLen = uint.MaxValue - 1;
					break;
			}

			if (val.Length > maxLen)
				throw new System.ApplicationException("Value Exceeds Maximum Length");
		}

		/// <summary>
		/// Test for existance of an element in the base element
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		public bool Exists(
			VrDictionary.Tags tag)
		{
			return this.e.Exists(tag);
		}

		/// <summary>
		/// Test for existance of an element in the base element
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex"></param>
		/// <returns></returns>
		public bool Exists(
			VrDictionary.Tags tag,
			int miIndex)
		{
			return this.e.Exists(tag, miIndex);
		}

		/// <summary>
		/// Get the attribute as a Code Sequence, create it if necessary
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected ProcedureCodeSequenceIOD GetProcedureCodeSequence(
			VrDictionary.Tags tag)
		{
			// The sequence is added empty when missing, so the returned wrapper always refers to
			// an element held in e, and a read alone changes e.
			if (!e.Exists(tag))
				e.Add(new Element(tag, VR.SQ));

			return new ProcedureCodeSequenceIOD(e.GetSequenceElement(tag));
		}

		/// <summary>
		/// Get the attribute as a Referenced Sequence, create it if necessary
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected ReferencedInstanceIOD GetReferencedInstanceIOD(
			VrDictionary.Tags tag)
		{
			if (!e.Exists(tag))
				e.Add(new Element(tag, VR.SQ));

			return new ReferencedInstanceIOD(e.GetSequenceElement(tag));
		}

		/// <summary>
		/// Get an ASN by tag index
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex"></param>
		/// <returns></returns>
		protected AbstractSyntax GetASN(
			VrDictionary.Tags tag,
			int miIndex)
		{
			// A missing or empty entry reaches the lookup as an empty string, not null.
			return WellKnownASNs.GetOrCreatePrivateASN(this.GetString(tag, miIndex));
		}

		/// <summary>
		/// Set a UID by tag index
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="uid"></param>
		/// <param name="miIndex"></param>
		protected void SetUid(
			VrDictionary.Tags tag,
			Uid uid,
			int miIndex)
		{
			if (uid == null)
				throw new System.ArgumentNullException("uid");

			// Only the item-indexed SetString is used, and that overload does not check the
			// length.
			this.SetString(tag, miIndex, VR.UI, uid.ToString());
		}

		/// <summary>
		/// Get a UID by tag
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex"></param>
		/// <returns></returns>
		protected Uid GetUid(
			VrDictionary.Tags tag,
			int miIndex)
		{
			string val = this.GetString(tag, miIndex);

			//if the length is zero, return null
			if (val.Length == 0)
				return null;

			return new Uid(val);
		}

		#region UShort
		/// <summary>
		/// Get a short by Tag
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected ushort GetUShort(
			VrDictionary.Tags tag)
		{
			if (e.Exists(tag))
			{
				Element el = e.GetSequenceElement(tag);
				// A tag that is present but holds no values reads as 0, the same as a missing tag,
				// so callers cannot tell the two apart.
				if (el.VM > 0)
					return (ushort)el.GetValue(0);
			}

			//not found so return 0
			return 0;
		}

		/// <summary>
		/// Get a short by Tag
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">index value</param>
		/// <returns></returns>
		protected ushort GetUShort(
			VrDictionary.Tags tag,
			int miIndex)
		{
			if (e.Exists(tag, miIndex))
			{
				Element el = e.GetSequenceItemElement(tag, miIndex);
				if (el.VM > 0)
					return (ushort)el.GetValue(0);
			}

			//not found so return 0
			return 0;
		}

		/// <summary>
		/// Set an unsigned short value
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="val"></param>
		protected void SetUShort(
			VrDictionary.Tags tag,
			int val)
		{
			// Only the upper bound is checked; a negative val passes and wraps in the unchecked
			// cast, so -1 is stored as 65535.
			if (val > ushort.MaxValue)
				throw new System.ApplicationException("Exceeded maximum value for a ushort");

			ushort uVal = (ushort)val;

			if (e.Exists(tag))  //does the element exist?
			{
				Element el = e.GetSequenceElement(tag);
				// The first value is overwritten, not appended, so any further values of a
				// multi-valued element stay as they are.
				if (el.VM > 0)	//does it have data in it?
					el.SetValue(0, uVal);
				else
					el.Add(uVal); //add one if not
			}
			else
				e.Add(new Element(tag, VR.US, uVal));//add an element if none exist
		}

		/// <summary>
		/// Set an unsigned short value
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">item index</param>
		/// <param name="val"></param>
		protected void SetUShort(
			VrDictionary.Tags tag,
			int miIndex,
			int val)
		{
			if (val > ushort.MaxValue)
				throw new System.ApplicationException("Exceeded maximum value for a ushort");

			ushort uVal = (ushort)val;

			if (e.Exists(tag, miIndex))  //does the element exist?
			{
				Element el = e.GetSequenceItemElement(tag, miIndex);
				if (el.VM > 0)	//does it have data in it?
					el.SetValue(0, uVal);
				else
					el.Add(uVal); //add one if not
			}
			else
				e.Add(new Element(tag, miIndex, VR.US, uVal));//add an element if none exist
		}
		#endregion UShort

		#region ULong
		/// <summary>
		/// Get an unsigned long by Tag
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected long GetULong(
			VrDictionary.Tags tag)
		{
			// The stored value is unboxed as uint and widened to long, so stored values up to
			// 4294967295 come back positive.
			if (e.Exists(tag))
			{
				Element el = e.GetSequenceElement(tag);
				if (el.VM == 0)
					return 0;

				return (uint)el.GetValue(0);
			}

			//not found so return 0
			return 0;
		}

		/// <summary>
		/// Get an unsigned long by Tag
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">index value</param>
		/// <returns></returns>
		protected long GetULong(
			VrDictionary.Tags tag,
			int miIndex)
		{
			if (e.Exists(tag, miIndex))
			{
				Element el = e.GetSequenceItemElement(tag, miIndex);
				if (el.VM == 0)
					return 0;

				return (uint)el.GetValue(0);
			}

			//not found so return 0
			return 0;
		}

		/// <summary>
		/// Set a unsigned long value
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="val"></param>
		protected void SetULong(
			VrDictionary.Tags tag,
			long val)
		{
			// The unchecked cast keeps the low 32 bits, so 4294967296 is stored as 0 and -1 as
			// 4294967295.
			uint lVal = (uint)val;

			if (e.Exists(tag))  //does the element exist?
			{
				Element el = e.GetSequenceElement(tag);
				if (el.VM == 0)	//does it have data in it?
					el.Add(lVal); //add one if not
				else
					el.SetValue(0, lVal);
			}
			else
				e.Add(new Element(tag, VR.UL, lVal));//add an element if doesnt exist
		}

		/// <summary>
		/// Set a unsigned long value
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex"></param>
		/// <param name="val"></param>
		protected void SetULong(
			VrDictionary.Tags tag,
			long val,
			int miIndex)
		{
			uint lVal = (uint)val;

			if (e.Exists(tag, miIndex))  //does the element exist?
			{
				Element el = e.GetSequenceItemElement(tag, miIndex);
				if (el.VM == 0)	//does it have data in it?
					el.Add(lVal); //add one if not
				else
					el.SetValue(0, lVal);
			}
			else
				e.Add(new Element(tag, miIndex, VR.UL, lVal));//add an element if doesnt exist
		}
		#endregion ULong

		/// <summary>
		/// Get a float
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected float GetFloat(
			VrDictionary.Tags tag)
		{
			// The stored value is unboxed straight to float, so the element must hold a float; a
			// double or a string makes the cast throw.
			if (!e.Exists(tag))
				return 0;

			Element el = e.GetSequenceElement(tag);
			if (el.VM == 0)
				return 0;

			return (float)el.GetValue(0);
		}

		/// <summary>
		/// Set a float
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="val"></param>
		protected void SetFloat(
			VrDictionary.Tags tag,
			float val)
		{
			if (e.Exists(tag))  //does the element exist?
			{
				Element el = e.GetSequenceElement(tag);
				if (el.VM > 0)	//does it have data in it?
					el.SetValue(0, val);
				else
					el.Add(val); //add one if not
			}
			else
				e.Add(new Element(tag, VR.FL, val));//add an element if doesnt exist
		}

		/// <summary>
		/// Get a double
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected double GetDouble(
			VrDictionary.Tags tag)
		{
			// The stored value must be a boxed double for this cast to succeed.
			if (!e.Exists(tag))
				return 0;

			Element el = e.GetSequenceElement(tag);
			if (el.VM == 0)
				return 0;

			return (double)el.GetValue(0);
		}

		/// <summary>
		/// Set a double
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="val"></param>
		protected void SetDouble(
			VrDictionary.Tags tag,
			double val)
		{
			if (e.Exists(tag))  //does the element exist?
			{
				Element el = e.GetSequenceElement(tag);
				if (el.VM > 0)	//does it have data in it?
					el.SetValue(0, val);
				else
					el.Add(val); //add one if not
			}
			else
				e.Add(new Element(tag, VR.FD, val));//add an element if doesnt exist
		}

		/// <summary>
		/// Get a signed long
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected int GetSignedLong(
			VrDictionary.Tags tag)
		{
			if (e.Exists(tag))
			{
				Element el = e.GetSequenceElement(tag);
				if (el.VM > 0)
					return (int)el.GetValue(0);
			}

			//not found so return 0
			return 0;
		}

		/// <summary>
		/// Hour, minute, second and millisecond come from the time tag and the calendar day from
		/// the date tag; a missing date yields year 1, month 1, day 1.
		/// </summary>
		public DateTime GetCombinedDateTime(VrDictionary.Tags date, VrDictionary.Tags time)
		{
			DateTime d = this.GetDate(date);
			DateTime t = this.GetTime(time);

			return new DateTime(d.Year, d.Month, d.Day, t.Hour, t.Minute, t.Second, t.Millisecond);
		}

		/// <summary>
		/// Set a signed long value
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="val"></param>
		protected void SetSignedLong(
			VrDictionary.Tags tag,
			int val)
		{
			if (e.Exists(tag))  //does the element exist?
			{
				Element el = e.GetSequenceElement(tag);
				if (el.VM > 0)	//does it have data in it?
					el.SetValue(0, val);
				else
					el.Add(val); //add one if not
			}
			else
				e.Add(new Element(tag, VR.SL, val));//add an element if doesnt exist
		}

		/// <summary>
		/// Get a string by Tag
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected string GetString(
			VrDictionary.Tags tag)
		{
			if (e.Exists(tag))
			{
				Element el = e.GetSequenceElement(tag);
				if (el.VM > 0)
					return el.GetValue(0) as string;
			}

			//not found so return empty
			return "";
		}

		/// <summary>
		/// Get a string by Tag
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">index value</param>
		/// <returns></returns>
		protected string GetString(
			VrDictionary.Tags tag,
			int miIndex)
		{
			if (e.Exists(tag, miIndex))
			{
				Element el = e.GetSequenceItemElement(tag, miIndex);
				if (el.VM > 0)
					return el.GetValue(0) as string;
			}

			//not found so return empty
			return "";
		}

		/// <summary>
		/// Update a String Value inside an Element, creating it if necessary
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="vr"></param>
		/// <param name="val"></param>
		protected void SetString(
			VrDictionary.Tags tag,
			VR vr,
			string val)
		{
			try
			{
				// A length failure is only reported and logged; the value is still written below,
				// so an oversized value is stored.
				CheckLength(vr, val);
			}
			catch (Exception ex)
			{
				ex.CreateMeltavexExceptionReport(tag, vr, val);
				Logging.LogExceptionReport("SQIOD.SetString", ex);
			}

			if (e.Exists(tag))  //does the element exist?
			{
				Element el = e.GetSequenceElement(tag);
				if (el.VM > 0)	//does it have data in it?
					el.SetValue(0, val);
				else
					el.Add(val); //add one if not
			}
			else
				e.Add(new Element(tag, vr, val));//add an element if doesnt exist
		}

		/// <summary>
		/// Update a String Value inside an Element, creating it if necessary
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex"></param>
		/// <param name="vr"></param>
		/// <param name="val"></param>
		protected void SetString(
			VrDictionary.Tags tag,
			int miIndex,
			VR vr,
			string val)
		{
			// This overload skips CheckLength, so item-level strings are stored without a length
			// check.
			if (e.Exists(tag, miIndex))  //does the element exist?
			{
				Element el = e.GetSequenceItemElement(tag, miIndex);
				if (el.VM > 0)	//does it have data in it?
					el.SetValue(0, val);
				else
					el.Add(val); //add one if not
			}
			else
				e.Add(new Element(tag, miIndex, vr, val));//add an element if doesnt exist
		}

		/// <summary>
		/// Get an age
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		/// <remarks>
		/// will create the element if it does not exist
		/// </remarks>
		protected PatientAge GetAge(
			VrDictionary.Tags tag)
		{
			// The element is added empty when missing, so the PatientAge wrapper always refers to
			// an element held in e.
			if (!e.Exists(tag))
				e.Add(new Element(tag, VR.AS));

			return new PatientAge(e.GetSequenceElement(tag));
		}

		/// <summary>
		/// Get an age
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">index</param>
		/// <returns></returns>
		/// <remarks>
		/// will create the element if it does not exist
		/// </remarks>
		protected PatientAge GetAge(
			VrDictionary.Tags tag,
			int miIndex)
		{
			if (!e.Exists(tag, miIndex))
				e.Add(new Element(tag, miIndex, VR.AS));

			return new PatientAge(e.GetSequenceItemElement(tag, miIndex));
		}

		/// <summary>
		/// Get a person name list
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		/// <remarks>
		/// will create the element if it does not exist
		/// </remarks>
		protected PersonNameList GetPersonNameList(
			VrDictionary.Tags tag)
		{
			// A missing name list is created with no values, so readers see an empty list rather
			// than a null.
			if (!e.Exists(tag))
				e.Add(new Element(tag, VR.PN));

			return new PersonNameList(e.GetSequenceElement(tag));
		}

		/// <summary>
		/// Get a person name list
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">index</param>
		/// <returns></returns>
		/// <remarks>
		/// will create the element if it does not exist
		/// </remarks>
		protected PersonNameList GetPersonNameList(
			VrDictionary.Tags tag,
			int miIndex)
		{
			if (!e.Exists(tag, miIndex))
				e.Add(new Element(tag, miIndex, VR.PN));

			return new PersonNameList(e.GetSequenceItemElement(tag, miIndex));
		}
		#region Date
		/// <summary>
		/// Get a date by Tag
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected DateTime GetDate(
			VrDictionary.Tags tag)
		{
			// A missing or empty date returns DateTime ticks 0, which callers must treat as "no
			// value".
			if (!e.Exists(tag))
				return new DateTime(0);

			Element el = e.GetSequenceElement(tag);
			if (el.VM == 0)
				return new DateTime(0);

			// Padding is trimmed before parsing, and ParseExact throws if no entry in _dateFormats
			// matches, including for a range value such as "20200101-20201231".
			string date = (el.GetValue(0) as string).Trim();

			// NoCurrentDateDefault makes a partial value such as "2020" or "202003" default to the
			// first day rather than today.
			return DateTime.ParseExact(date, _dateFormats, CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
		}

		/// <summary>
		/// Get a date by Tag
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">index value</param>
		/// <returns></returns>
		protected DateTime GetDate(
			VrDictionary.Tags tag,
			int miIndex)
		{
			if (!e.Exists(tag, miIndex))
				return new DateTime(0);

			Element el = e.GetSequenceItemElement(tag, miIndex);
			if (el.VM == 0)
				return new DateTime(0);

			string date = (el.GetValue(0) as string).Trim();

			return DateTime.ParseExact(date, _dateFormats, CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
		}

		/// <summary>
		/// Set a date
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="date"></param>
		protected void SetDate(
			VrDictionary.Tags tag,
			DateTime date)
		{
			// Dates are always written as eight digits, for example 15 March 2020 becomes
			// "20200315".
			string val = date.ToString(_dateFormat);

			if (e.Exists(tag))  //does the element exist?
			{
				Element el = e.GetSequenceElement(tag);
				if (el.VM > 0)	//does it have data in it?
					el.SetValue(0, val);
				else
					el.Add(val); //add one if not
			}
			else
				e.Add(new Element(tag, VR.DA, val));//add an element if none exist
		}

		/// <summary>
		/// Set a date
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">item index</param>
		/// <param name="date"></param>
		protected void SetDate(
			VrDictionary.Tags tag,
			int miIndex,
			DateTime date)
		{
			string val = date.ToString(_dateFormat);

			if (e.Exists(tag, miIndex))  //does the element exist?
			{
				Element el = e.GetSequenceItemElement(tag, miIndex);
				if (el.VM > 0)	//does it have data in it?
					el.SetValue(0, val);
				else
					el.Add(val); //add one if not
			}
			else
				e.Add(new Element(tag, miIndex, VR.DA, val));//add an element if none exist
		}
		#endregion Date

		#region Time
		/// <summary>
		/// Get a Time by Tag
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected DateTime GetTime(
			VrDictionary.Tags tag)
		{
			if (!e.Exists(tag))
				return new DateTime(0);

			Element el = e.GetSequenceElement(tag);
			if (el.VM > 0)
			{
				// Time strings are not trimmed, unlike dates, so padding makes ParseExact throw.
				string theTime = el.GetValue(0) as string;
				// With NoCurrentDateDefault the result is on 1 January of year 1, so only the
				// time-of-day parts are meaningful.
				return DateTime.ParseExact(theTime, _timeFormats, CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			}

			//not found so return empty
			return new DateTime(0);
		}

		/// <summary>
		/// Get a Time by Tag
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">index value</param>
		/// <returns></returns>
		protected DateTime GetTime(
			VrDictionary.Tags tag,
			int miIndex)
		{
			if (!e.Exists(tag, miIndex))
				return new DateTime(0);

			Element el = e.GetSequenceItemElement(tag, miIndex);
			if (el.VM > 0)
			{
				string theTime = el.GetValue(0) as string;
				return DateTime.ParseExact(theTime, _timeFormats, CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			}

			//not found so return empty
			return new DateTime(0);
		}

		/// <summary>
		/// Update a Time Value inside an Element, creating it if necessary
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="time"></param>
		protected void SetTime(
			VrDictionary.Tags tag,
			DateTime time)
		{
			// Times are always written with six fraction digits, for example 14:05:09.5 becomes
			// "140509.500000", which is 13 characters.
			string val = time.ToString(_timeFormat);

			if (e.Exists(tag))  //does the element exist?
			{
				Element el = e.GetSequenceElement(tag);
				if (el.VM > 0)	//does it have data in it?
					el.SetValue(0, val);
				else
					el.Add(val); //add one if not
			}
			else
				e.Add(new Element(tag, VR.TM, val));//add an element if doesnt exist
		}

		/// <summary>
		/// Update a Time Value inside an Element, creating it if necessary
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">index</param>
		/// <param name="time"></param>
		protected void SetTime(
			VrDictionary.Tags tag,
			int miIndex,
			DateTime time)
		{
			string val = time.ToString(_timeFormat);

			if (e.Exists(tag, miIndex))  //does the element exist?
			{
				Element el = e.GetSequenceItemElement(tag, miIndex);
				if (el.VM > 0)	//does it have data in it?
					el.SetValue(0, val);
				else
					el.Add(val); //add one if not
			}
			else
				e.Add(new Element(tag, miIndex, VR.TM, val));//add an element if doesnt exist
		}
		#endregion Time

		/// <summary>
		/// Get a PersonName
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		/// <remarks>
		/// Will create element if needed
		/// </remarks>
		protected PersonName GetPersonName(
			VrDictionary.Tags tag)
		{
			// Unlike GetPersonNameList, the element is created with one empty value, so it starts
			// with VM 1.
			if (!e.Exists(tag))
				e.Add(new Element(tag, VR.PN, ""));

			return new PersonName(e.GetSequenceElement(tag));
		}

		/// <summary>
		/// Get a PersonName
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">index</param>
		/// <returns></returns>
		/// <remarks>
		/// Will create element if needed
		/// </remarks>
		protected PersonName GetPersonName(
			VrDictionary.Tags tag,
			int miIndex)
		{
			if (!e.Exists(tag, miIndex))
				e.Add(new Element(tag, miIndex, VR.PN, ""));

			return new PersonName(e.GetSequenceItemElement(tag, miIndex));
		}

		/// <summary>
		/// Get a decimal
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected decimal GetDecimal(
			VrDictionary.Tags tag)
		{
			if (!e.Exists(tag))
				return decimal.Zero;

			Element el = e.GetSequenceElement(tag);
			if (el.VM == 0)
				return decimal.Zero;

			// NumberStyles.Any with the invariant format accepts signs, exponents such as "1.5E3",
			// and thousands separators.
			return decimal.Parse(el.GetValue(0) as string, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Get a decimal
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex"></param>
		/// <returns></returns>
		protected decimal GetDecimal(
			VrDictionary.Tags tag,
			int miIndex)
		{
			if (!e.Exists(tag, miIndex))
				return decimal.Zero;

			Element el = e.GetSequenceItemElement(tag, miIndex);
			if (el.VM == 0)
				return decimal.Zero;

			return decimal.Parse(el.GetValue(0) as string, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Set a decimal
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="val"></param>
		protected void SetDecimal(
			VrDictionary.Tags tag,
			decimal val)
		{
			if (!e.Exists(tag))  //does the element exist?
			{
				// decimal.ToString uses the current culture, so the decimal separator written may
				// be a comma, and no length check is applied.
				e.Add(new Element(tag, VR.DS, val.ToString()));
				return;
			}

			Element el = e.GetSequenceElement(tag);
			if (el.VM == 0)	//does it have data in it?
				el.Add(val.ToString()); //add one if not
			else
				el.SetValue(0, val.ToString());
		}

		/// <summary>
		/// Set a decimal
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex"></param>
		/// <param name="val"></param>
		protected void SetDecimal(
			VrDictionary.Tags tag,
			int miIndex,
			decimal val)
		{
			if (!e.Exists(tag, miIndex))  //does the element exist?
			{
				e.Add(new Element(tag, miIndex, VR.DS, val.ToString()));
				return;
			}

			Element el = e.GetSequenceItemElement(tag, miIndex);
			if (el.VM == 0)	//does it have data in it?
				el.Add(val.ToString()); //add one if not
			else
				el.SetValue(0, val.ToString());
		}

		/// <summary>
		/// Get a Date Time Element and Build something useful
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected DateTime GetDateTime(
			VrDictionary.Tags tag)
		{
			// Reading a missing DT tag adds an empty element, so GetDateTime changes e even when
			// it returns ticks 0.
			if (!e.Exists(tag))
				e.Add(new Element(tag, VR.DT));

			Element el = e.GetSequenceElement(tag);
			// Values with a time zone offset or fewer than 14 digits match none of
			// _dateTimeFormats, so ParseExact throws.
			if (el.VM > 0)
				return DateTime.ParseExact(el.GetValue(0) as string,
							_dateTimeFormats,
							CharacterSet.DefaultCultureInfo,
							System.Globalization.DateTimeStyles.NoCurrentDateDefault);

			return new DateTime(0);
		}

		/// <summary>
		/// Get a Date Time Element and Build something useful
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">index</param>
		/// <returns></returns>
		protected DateTime GetDateTime(
			VrDictionary.Tags tag,
			int miIndex)
		{
			if (!e.Exists(tag, miIndex))
				e.Add(new Element(tag, miIndex, VR.DT));

			Element el = e.GetSequenceItemElement(tag, miIndex);
			if (el.VM > 0)
				return DateTime.ParseExact(el.GetValue(0) as string,
							_dateTimeFormats,
							CharacterSet.DefaultCultureInfo,
							System.Globalization.DateTimeStyles.NoCurrentDateDefault);

			return new DateTime(0);
		}

		/// <summary>
		/// Set a date time
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="dt"></param>
		protected void SetDateTime(
			VrDictionary.Tags tag,
			DateTime dt)
		{
			if (!e.Exists(tag))  //does the element exist?
				e.Add(new Element(tag, VR.DT));

			Element el = e.GetSequenceElement(tag);
			// The stored form is always the full 21-character pattern, for example
			// "20200315140509.500000".
			if (el.VM > 0)	//does it have data in it?
				el.SetValue(0, dt.ToString(_dateTimeFormat));
			else
				el.Add(dt.ToString(_dateTimeFormat));
		}

		/// <summary>
		/// Set a date time
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex"></param>
		/// <param name="dt"></param>
		protected void SetDateTime(
			VrDictionary.Tags tag,
			int miIndex,
			DateTime dt)
		{
			if (!e.Exists(tag, miIndex))  //does the element exist?
				e.Add(new Element(tag, miIndex, VR.DT));

			Element el = e.GetSequenceItemElement(tag, miIndex);
			if (el.VM > 0)	//does it have data in it?
				el.SetValue(0, dt.ToString(_dateTimeFormat));
			else
				el.Add(dt.ToString(_dateTimeFormat));
		}

		/// <summary>
		/// Get an integer by Tag
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected int GetInteger(
			VrDictionary.Tags tag)
		{
			if (e.Exists(tag))
			{
				Element el = e.GetSequenceElement(tag);
				if (el.VM > 0)
					return Int32.Parse(el.GetValue(0).ToString(),
								System.Globalization.NumberStyles.Integer);
			}

			//not found so return 0
			return 0;
		}

		/// <summary>
		/// Get an integer by Tag
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">index value</param>
		/// <returns></returns>
		protected int GetInteger(
			VrDictionary.Tags tag,
			int miIndex)
		{
			if (e.Exists(tag, miIndex))
			{
				Element el = e.GetSequenceItemElement(tag, miIndex);
				if (el.VM > 0)
					return Int32.Parse(el.GetValue(0).ToString(),
								System.Globalization.NumberStyles.Integer);
			}

			//not found so return 0
			return 0;
		}

		/// <summary>
		/// Update an Integer Value inside an Element, creating it if necessary
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="val"></param>
		protected void SetInteger(
			VrDictionary.Tags tag,
			int val)
		{
			if (e.Exists(tag))  //does the element exist?
			{
				Element el = e.GetSequenceElement(tag);
				if (el.VM > 0)	//does it have data in it?
					el.SetValue(0, val.ToString());
				else
					el.Add(val.ToString()); //add one if not
			}
			else
				e.Add(new Element(tag, VR.IS, val.ToString()));//add an element if doesnt exist
		}

		/// <summary>
		/// Update an Integer Value inside an Element, creating it if necessary
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="miIndex">index value</param>
		/// <param name="val"></param>
		protected void SetInteger(
			VrDictionary.Tags tag,
			int miIndex,
			int val)
		{
			if (e.Exists(tag, miIndex))  //does the element exist?
			{
				Element el = e.GetSequenceItemElement(tag, miIndex);
				if (el.VM > 0)	//does it have data in it?
					el.SetValue(0, val.ToString());
				else
					el.Add(val.ToString()); //add one if not
			}
			else
				e.Add(new Element(tag, miIndex, VR.IS, val.ToString()));//add an element if doesnt exist
		}
		/// <summary>
		/// Get an Attribute Tag and return it with a transform to the core Tag enum
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		protected VrDictionary.Tags GetAttributeTag(
			VrDictionary.Tags tag)
		{
			// Like GetDateTime, a missing tag is added empty, so a read can grow e.
			if (!e.Exists(tag))
				e.Add(new Element(tag, VR.AT));

			Element el = e.GetSequenceElement(tag);

			uint internalTag = 0;

			// An empty element reads as tag 0, and any stored uint is cast to the enum even if the
			// enum does not name it.
			if (el.VM != 0)
				internalTag = (uint)el.GetValue(0);

			return (VrDictionary.Tags)internalTag;
		}

		/// <summary>
		/// Set an Attribute Tag, runs a transform from the core Tags enum
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="value"></param>
		protected void SetAttributeTag(
			VrDictionary.Tags tag,
			VrDictionary.Tags value)
		{
			//Does the base element exist?
			if (!e.Exists(tag))
			{
				// The enum value is stored as its raw uint, so the enum values must equal the
				// numeric tags.
				e.Add(new Element(tag, VR.AT, (uint)value));
				return;
			}

			Element el = e.GetSequenceElement(tag);
			if (el.VM == 0)
			{
				el.Add((uint)value);
				return;
			}

			el.SetValue(0, (uint)value);
		}

		/// <summary>
		/// Re-evaluates the VR for the pixel data element based on the BitsAllocated
		/// </summary>
		/// <remarks>
		/// Reference PS3.5 8.2
		/// </remarks>
		protected void UpdatePixelDataVr()
		{
			//If a write to file, update the pixel data vr
			if (this.e.Exists(VrDictionary.Tags.PixelData) && this.e.Exists(VrDictionary.Tags.BitsAllocated))
			{
				ushort bitsAllocated = this.GetUShort(VrDictionary.Tags.BitsAllocated);
				Element pixelData = this.e.GetSequenceElement(VrDictionary.Tags.PixelData);
				// 32 bits selects OF and 16 selects OW; every other depth, including 8 and 1,
				// falls back to OB.
				if (bitsAllocated == 32)
					pixelData.VR = VR.OF;
				else if (bitsAllocated == 16)
					pixelData.VR = VR.OW;
				else
					pixelData.VR = VR.OB;
			}
		}

		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			// The element is disposed only when owned; e is cleared either way, so any later call
			// on this object throws.
			if (owned)
				((Model)e).Dispose();

			e = null;
		}
	}
}
