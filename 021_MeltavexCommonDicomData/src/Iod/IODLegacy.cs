using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Common.DicomData.Iod
{
    using Tags = VrDictionary.Tags;

    /// <summary>
    /// Represents the base DICOM IOD
    /// </summary>
    [Obsolete("This is a legacy class that needs to be removed eventually, please use the methods in the auto generated IODs")]
    public class IODLegacy : Model
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public IODLegacy()
        {
            // The default constructor creates its own list, so this instance disposes it when
            // replaced or disposed.
            this.elist = new ElementList();
            this.owned = true;
            this.CheckStringLengthRequirements = true;
        }

        /// <summary>
        /// Initializes the IODBase
        /// </summary>
        /// <param name="elist">ElementList to store the patient module</param>
        public IODLegacy(ElementList elist)
        {
            // Rejecting null here keeps every accessor free of null checks on elist.
            if (elist == null)
            {
                throw new ApplicationException("Element List Required");
            }
            // The owned flag stays false here, so the caller keeps responsibility for disposing
            // the list.
            this.elist = elist;
            this.CheckStringLengthRequirements = true;
        }

        /// <summary>
        /// Initializes the IODBase
        /// </summary>
        /// <param name="elist">ElementList to store the patient module</param>
        /// <param name="owned">IODLegacy object owns the Element List</param>
        public IODLegacy(ElementList elist, bool owned)
        {
            if (elist == null)
            {
                throw new ApplicationException("Element List Required");
            }
            this.elist = elist;
            this.owned = owned;
            this.CheckStringLengthRequirements = true;
        }

        /// <summary>
        /// Element list that keeps the parameters that belong to this module.
        /// </summary>
        public ElementList BaseElementList
        {
            get { return this.elist; }
            set 
            {
                // Only a list this object owns is disposed before being replaced; a borrowed list
                // is left to its owner.
                if (this.owned)
                {
                    this.elist.Dispose();
                }
                // The new list is not marked as owned, so it is disposed later only if Owned is
                // still true.
                this.elist = value; 
            }
        }

        /// <summary>
        /// Determines if the Legacy IOD should check string lengths against the DICOM standard
        /// </summary>
        public bool CheckStringLengthRequirements
        {
            get { return this.checkStringLengthRequirements; }
            set { this.checkStringLengthRequirements = value; }
        }

        /// <summary>
        /// Determines if this object owns the element list or not.
        /// </summary>
        public bool Owned
        {
            get { return this.owned; }
            set { this.owned = value; }
        }

        /// <summary>
        /// Helper function to determine if the specified tag exists within the IOD
        /// </summary>
        /// <param name="tag">Tag to query for</param>
        /// <returns>True if tag exists else false</returns>
        public bool Exists(Tags tag)
        {
            return this.elist.Exists(tag);
        }

        /// <summary>
        /// Gets the Abstract Syntax for the UID
        /// </summary>
        /// <param name="tag">Tag to get the UID from</param>
        /// <returns>Returns the Abstract Syntax value.</returns>
        protected AbstractSyntax GetASN(Tags tag)
        {
            // A missing tag yields an empty string from GetString, which is passed on as is.
            return WellKnownASNs.GetOrCreatePrivateASN(this.GetString(tag));
        }

        /// <summary>
        /// Sets the UID specified by the element tag to the defined uid value.
        /// </summary>
        /// <param name="tag">Tag to set</param>
        /// <param name="uid">UID to be set</param>
        /// <exception cref="ArgumentNullException">Thrown when uid is null.</exception>
        protected void SetUid(Tags tag, Uid uid)
        {
            if (uid == null)
            {
                throw new ArgumentNullException("uid");
            }
            this.SetString(tag, VR.UI, uid.ToString());
        }

        /// <summary>
        /// Retrieves the UID specified by tag.
        /// </summary>
        /// <param name="tag">Tag to get</param>
        /// <returns>UID object, not null</returns>
        protected Uid GetUid(Tags tag)
        {
            // Absent or empty values come back as null, even though the summary says not null.
            string uid = this.GetString(tag);
            if (string.IsNullOrEmpty(uid)) { return null; }
            return new Uid(uid);
        }

        /// <summary>
        /// Gets the fist value of the short param tag
        /// </summary>
        /// <param name="tag">Tag to query</param>
        /// <returns>Returns that short value param</returns>
        protected ushort GetUShort(Tags tag)
        {
            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                // An element with no values reads as 0, the same as a missing element.
                if (t.VM == 0)
                {
                    return 0;
                }
                ushort val = 0;
                if (t.VR == VR.US)
                {
                    // US returns straight away; the other branches fall through to the shared
                    // return.
                    val = (ushort)t.GetValue(0);
                    return val;
                }
                else if (t.VR == VR.SS)
                {
                    // A negative SS value wraps on the cast, so -1 comes back as 65535.
                    val = (ushort)(short)t.GetValue(0);
                }
                else if (t.VR == VR.SL)
                {
                    // SL values are truncated to their low 16 bits, so 70000 comes back as 4464.
                    val = (ushort)(int)t.GetValue(0);
                }
                return val;
            }
            return 0;
        }

        /// <summary>
        /// Gets the 1st value of the long parameter
        /// </summary>
        /// <param name="tag">Tag to query</param>
        /// <returns>Returns that signed int value param</returns>
        protected long GetULong(Tags tag)
        {
            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                if (t.VM == 0)
                {
                    return 0;
                }
                // The unboxing cast requires the stored value to be a uint; any other boxed type
                // throws InvalidCastException.
                return (uint)t.GetValue(0);
            }
            return 0;
        }

        /// <summary>
        /// Sets the value of a unsigned long parameter
        /// </summary>
        /// <param name="tag">Tag to set</param>
        /// <param name="val">Value to be set</param>
        protected void SetULong(Tags tag, long val)
        {
            // The cast keeps the low 32 bits, so -1 is stored as 4294967295 and 2^32 is stored as
            // 0.
            uint uiVal = (uint)val;

            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                if (t.VM == 0)
                {
                    t.Add(uiVal);
                }
                else
                {
                    t.SetValue(0, uiVal);
                }
            }
            else
            {
                this.elist.Add(new Element(tag, VR.UL, uiVal));
            }
        }

        /// <summary>
        /// Sets the 1st value of the ushort param.
        /// </summary>
        /// <param name="tag">tag of the element to set</param>
        /// <param name="val">value to be set</param>
        /// <remarks>This function will throw an Application exception if the 
        /// value is greater than the unsigned short max (65535)
        /// </remarks>
        protected void SetUShort(Tags tag, Int32 val)
        {
            // Only the upper bound is checked; a negative value wraps on the cast, so -1 is stored
            // as 65535.
            if (val > ushort.MaxValue)
            {
                throw new ApplicationException("Exceeded maximum value for a ushort");
            }
            ushort ushortVal = (ushort)val;
            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                if (t.VM == 0)
                {
                    // An existing SS element keeps its VR, so the value is reinterpreted as
                    // signed; 40000 is stored as -25536.
                    if (t.VR == VR.SS)
                    {
                        t.Add((short)ushortVal);
                    }
                    else
                    {
                        t.Add(ushortVal);
                    }
                }
                else
                {
                    if (t.VR == VR.SS)
                    {
                        t.SetValue(0, (short)ushortVal);
                    }
                    else
                    {
                        t.SetValue(0, ushortVal);
                    }
                }
            }
            else
            {
                // A new element is always created as US, whatever VR the tag normally has.
                this.elist.Add(new Element(tag, VR.US, ushortVal));
            }
        }

        /// <summary>
        /// Gets the 1st value of the double param
        /// </summary>
        /// <param name="tag">Tag to query</param>
        /// <returns>Returns thats double param</returns>
        protected double GetDouble(Tags tag)
        {
            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                if (t.VM == 0)
                {
                    return 0;
                }
                // The unboxing cast requires a boxed double; an FL element holding a float throws
                // here.
                return (double)t.GetValue(0);
            }

            return 0;
        }

        /// <summary>
        /// Sets the value of a double parameter
        /// </summary>
        /// <param name="tag">Tag to set</param>
        /// <param name="val">Value to be set</param>
        protected void SetDouble(Tags tag, double val)
        {
            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                if (t.VM > 0)
                {
                    t.SetValue(0, val);
                }
                else
                {
                    t.Add(val);
                }
            }
            else
            {
                this.elist.Add(new Element(tag, VR.FD, val));
            }
        }

        /// <summary>
        /// Gets the 1st value of the float param
        /// </summary>
        /// <param name="tag">Tag to query</param>
        /// <returns>Returns the float value param</returns>
        protected float GetFloat(Tags tag)
        {
            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                if (t.VM == 0)
                {
                    return 0;
                }
                // The unboxing cast requires a boxed float; an FD element holding a double throws
                // here.
                return (float)t.GetValue(0);
            }
            return 0;
        }

        /// <summary>
        /// Sets the value of a float parameter
        /// </summary>
        /// <param name="tag">Tag to set</param>
        /// <param name="val">Value to be set</param>
        protected void SetFloat(Tags tag, float val)
        {
            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                if (t.VM > 0)
                {
                    t.SetValue(0, val);
                }
                else
                {
                    t.Add(val);
                }
            }
            else
            {
                this.elist.Add(new Element(tag, VR.FL, val));
            }
        }

        /// <summary>
        /// Gets the 1st value of the Signed long param.
        /// </summary>
        /// <param name="tag">Tag to query</param>
        /// <returns>Returns thats signed int value param</returns>
        protected int GetSignedLong(Tags tag)
        {
            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                if (t.VM > 0)
                {
                    // The unboxing cast requires a boxed int, which matches SL; US or SS values
                    // would throw.
                    return (int)t.GetValue(0);
                }
            }
            return 0;
        }

        /// <summary>
        /// Sets the 1st value of the signed long
        /// </summary>
        /// <param name="tag">Tag of the long parameter to set</param>
        /// <param name="val">Value to update</param>
        protected void SetSignedLong(Tags tag, int val)
        {
            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                if (t.VM > 0)
                {
                    t.SetValue(0, val);
                }
                else
                {
                    t.Add(val);
                }
            }
            else
            {
                this.elist.Add(new Element(tag, VR.SL, val));
            }
        }

        /// <summary>
        /// Gets the 1st value of the integer param
        /// </summary>
        /// <param name="tag">Tag to query</param>
        /// <returns>Returns that int value param</returns>
        protected int GetInteger(Tags tag)
        {
            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                if (t.VM > 0)
                {
                    int val;
                    // The value is parsed from its string form, so IS text like " 12 " is accepted
                    // and non-numeric text throws FormatException.
                    val = int.Parse(t.GetValue(0).ToString(), System.Globalization.NumberStyles.Integer);
                    return val;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sets the integer value of the element tag
        /// </summary>
        /// <param name="tag">Tag to set</param>
        /// <param name="val">Value to set</param>
        /// <remarks> This is not the standard unsigned short, but used to set
        /// elements that have an IS VR type.  These have string values.
        /// </remarks>
        protected void SetInteger(Tags tag, int val)
        {
            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                if (t.VM > 0)
                {
                    t.SetValue(0, val.ToString());
                }
                else
                {
                    t.Add(val.ToString());
                }
            }
            else
            {
                // The number is written as text because IS is a string VR, and the length check is
                // bypassed.
                this.elist.Add(new Element(tag, VR.IS, val.ToString()));
            }
        }

        /// <summary>
        /// Gets the Attribute tag, creates one if one could not be found.  For creating the attribute tag 0x0000,0x0000
        /// will be associated with it.
        /// </summary>
        /// <param name="tag">Tag to query</param>
        /// <returns>Returns that int value param</returns>
        protected Tags GetAttributeTag(Tags tag)
        {
            // Reading creates an empty AT element as a side effect, so the getter changes the
            // dataset.
            if (!this.elist.Exists(tag))
            {
                this.elist.Add(new Element(tag, VR.AT));
            }
            Element t = this.elist.Get(tag);
            uint val = 0;
            if (t.VM != 0)
            {
                val = (uint)t.GetValue(0);
            }
            // A created or empty element reads back as tag 0.
            return (Tags)val;
        }

        /// <summary>
        /// Sets the value of an Attribute Tag.  If an existing attribute tag can not be found one will 
        /// be created.
        /// </summary>
        /// <param name="tag">Tag to set</param>
        /// <param name="value">Value to set</param>
        protected void SetAttributeTag(Tags tag, Tags value)
        {
            if (!this.elist.Exists(tag))
            {
                this.elist.Add(new Element(tag, VR.AT, (uint)value));
                return;
            }
            Element t = this.elist.Get(tag);
            if (t.VM == 0)
            {
                t.Add((uint)value);
            }
            else
            {
                t.SetValue(0, (uint)value);
            }
        }

        /// <summary>
        /// Returns the 1st string param value.
        /// </summary>
        /// <param name="tag">Tag to query</param>
        /// <returns>Returns thats string param</returns>
        protected string GetString(Tags tag)
        {
            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                if (t.VM > 0)
                {
                    return t.GetValue(0) as string;
                }
            }
            return "";
        }

        /// <summary>
        /// Sets the value and VR to store the string param
        /// </summary>
        /// <param name="tag">Tag to set</param>
        /// <param name="vr">VR type</param>
        /// <param name="val">String value</param>
        protected void SetString(Tags tag, VR vr, string val)
        {
            // The length is checked before any write, so an oversized value leaves the element
            // unchanged.
            this.CheckLength(vr, val);
            if (this.elist.Exists(tag))
            {
                Element t = this.elist.Get(tag);
                if (t.VM > 0)
                {
                    t.SetValue(0, val);
                }
                else
                {
                    t.Add(val);
                }
            }
            else
            {
                this.elist.Add(new Element(tag, vr, val));
            }
        }

        /// <summary>
        /// Checks the maximum length for a varible based on the VR type as defined in the DICOM documentation.
        /// </summary>
        /// <param name="vr">VR Type used for the parameter.</param>
        /// <param name="val">Value of the variable to check.</param>
        /// <exception cref="ArgumentNullException">Thrown if the val string is null</exception>
        /// <exception cref="ApplicationException">Thrown is the length exceeds the allowable size for the given VR.</exception>
        protected void CheckLength(VR vr, string val)
        {
            if (!this.CheckStringLengthRequirements)
            {
                return;
            }
            if (val == null)
            {
                throw new ArgumentNullException("val");
            }
            // VRs not listed keep 0 as the maximum, so any non-empty string for them throws below.
            long len = 0; // no maximum
            switch (vr)
            {
                case VR.AE:
                    len = 16;
                    break;
                case VR.AS:
                    len = 4;
                    // An Age String must be exactly 4 characters, for example "045Y"; shorter
                    // values throw.
                    if (val.Length != 4)
                    {
                        throw new ApplicationException("Invalid length for Age String");
                    }
                    break;
                case VR.CS:
                    len = 16;
                    break;
                case VR.DA:
                    len = 10;
                    break;
                case VR.DS:
                    len = 16;
                    break;
                case VR.DT:
                    len = 26;
                    break;
                case VR.IS:
                    len = 12;
                    break;
                case VR.LO:
                    len = 64;
                    break;
                case VR.LT:
                    len = 10240;
                    break;
                case VR.PN:
                    // Person Name does not have a limit on length of individual name components,
                    // however an upper limit of 64 chars is given by the DICOM specs 
                    // for each component
                    string[] pnList = val.Split('=');
                    // A person name has at most three component groups separated by '=', so three
                    // '=' signs are rejected.
                    if (pnList.Length > 3)
                    {
                        throw new ApplicationException("Too many Value seperator for Person Name");
                    }
                    // The limit grows with the group count, for example "A=B" allows 128
                    // characters.
                    len = 64 * pnList.Length;
                    break;
                case VR.SH:
                    len = 16;
                    break;
                case VR.ST:
                    len = 1024;
                    break;
                case VR.TM:
                    len = 16;
                    break;
                case VR.UI:
                    len = 64;
                    break;
                case VR.UT:
                    // This limit sits close to uint.MaxValue, so it stores in a long and string
                    // lengths never reach it.
                    len = uint.MaxValue - 1;
                    break;
            }
            if (val.Length > len)
            {
                throw new ApplicationException("Value Exceeds Maximum Length");
            }
        }

        /// <summary>
        /// Gets the DICOM Person Name from the param specified.
        /// </summary>
        /// <param name="tag">Element to get the person name parameter from.</param>
        /// <returns>Returns the person name found or null.</returns>
        protected PersonName GetPersonName(Tags tag)
        {
            if (!this.elist.Exists(tag))
            {
                // Reading creates an empty PN element, so the returned wrapper writes into the
                // dataset.
                this.elist.Add(new Element(tag, VR.PN, ""));
            }
            return new PersonName(this.elist.Get(tag));
        }

        /// <summary>
        /// Gets the DICOM Person Name list from the param specified.
        /// </summary>
        /// <param name="tag">Element to get the Person Name list parameter from.</param>
        /// <returns>Returns the person name list found or null.</returns>
        protected PersonNameList GetPersonNameList(Tags tag)
        {
            if (!this.elist.Exists(tag))
            {
                // The element is created with no values, unlike GetPersonName, which adds an empty
                // string.
                this.elist.Add(new Element(tag, VR.PN));
            }
            return new PersonNameList(this.elist.Get(tag));
        }

        /// <summary>
        /// Gets the element from the lookup and obtains its array.
        /// </summary>
        /// <param name="tag">Tag to lxookup for.</param>
        /// <returns>Null if element not found or the array.</returns>
        protected ArrayList GetRawArray(Tags tag)
        {
            if (this.elist.Exists(tag))
            {
                // The array comes from the element; a missing tag gives null, not an empty list.
                return this.elist.Get(tag).ValuesLocal;
            }
            return null;
        }

        /// <summary>
        /// An empty sequence element is created when missing, so the returned wrapper always has an
        /// element to edit.
        /// </summary>
        protected ReferencedInstanceIOD GetReferencedInstanceIOD(Tags tag)
        {
            if (!this.elist.Exists(tag))
            {
                this.elist.Add(new Element(tag, VR.SQ));
            }
            return new ReferencedInstanceIOD(this.elist.Get(tag));
        }

        protected ProcedureCodeSequenceIOD GetProcedureCodeSequence(Tags tag)
        {
            if (!this.elist.Exists(tag))
            {
                this.elist.Add(new Element(tag, VR.SQ));
            }
            return new ProcedureCodeSequenceIOD(this.elist.Get(tag));
        }

        /// <summary>
        /// A missing tag or empty element gives 0, while non-numeric text throws FormatException.
        /// </summary>
        protected decimal GetDecimal(Tags tag)
        {
            if (!this.elist.Exists(tag))
            {
                return 0.0M;
            }

            Element e = this.elist.Get(tag);

            if (e.VM == 0)
            {
                return 0.0M;
            }

            // The invariant culture is used so that '.' is always the decimal separator, whatever
            // the machine locale.
            return Decimal.Parse(e.GetValue(0) as string, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Gets the Decimal VR as a decimal.
        /// </summary>
        /// <param name="t">Element containing the decimal string.</param>
        /// <returns>The decimal value, possibly 0.0.</returns>
        protected decimal GetDecimal(Element t)
        {            
            if (t == null || t.VM == 0)
            {
                return 0;
            }

            return Decimal.Parse(t.GetValue(0) as string, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        protected void SetDecimal(Tags tag, decimal val)
        {
            if (!this.elist.Exists(tag))
            {
                // The invariant culture keeps the decimal point as '.', for example 1.5 is stored
                // as "1.5"; the DS length check is bypassed.
                this.elist.Add(new Element(tag, VR.DS, val.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            }
            else
            {
                Element e = this.elist.Get(tag);
                if (e.VM > 0)
                {
                    e.SetValue(0, val.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    e.Add(val.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }

        }

        /// <summary>
        /// An empty AS element is created when missing, so the wrapper reads and writes the
        /// dataset.
        /// </summary>
        protected PatientAge GetAge(Tags tag)
        {
            if (!this.elist.Exists(tag))
            {
                this.elist.Add(new Element(tag, VR.AS));
            }
            return new PatientAge(this.elist.Get(tag));
        }

        /// <summary>
        /// Converts the element VR of type TM as a dicom time string into a DateTime.
        /// </summary>
        /// <param name="tag">Tag to query</param>
        /// <returns>A time stamp value</returns>
        protected DateTime GetTime(Tags tag)
        {
            if (!this.elist.Exists(tag))
            {
                // DateTime(0) marks a missing time; callers must check for ticks 0 rather than
                // null.
                return new DateTime(0);
            }

            // check the VM
            Element e = this.elist.Get(tag);

            if (e.VM == 0)
            {
                return new DateTime(0);
            }

            string val = e.GetValue(0) as string;

            // The format table is built once on first use and then shared by all instances through
            // a static field.
            if (timeFormats == null)
            {
                timeFormats = new string[] {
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
            }

            bool zsOnly = true;

            // Values made only of zeros, such as "000000", are treated as unset rather than as
            // midnight.
            foreach (char c in val)
            {
                if (c != '0')
                {
                    zsOnly = false;
                    break;
                }
            }

            if (zsOnly)
            {
                return new DateTime(0);
            }

            // Parsing does not trim, so a padded value such as "1200 " throws FormatException.
            return DateTime.ParseExact(val, timeFormats, CharacterSet.DefaultCultureInfo,
                    System.Globalization.DateTimeStyles.NoCurrentDateDefault);

        }

        /// <summary>
        /// Sets the time stamp value for an element
        /// </summary>
        /// <param name="tag">Tag to set</param>
        /// <param name="time">Time to set</param>
        protected void SetTime(Tags tag, DateTime time)
        {
            if (this.elist.Exists(tag))
            {
                Element e = this.elist.Get(tag);
                if (e.VM > 0)
                {
                    // Six fraction digits keep microseconds; "HHmmss.ffffff" gives 13 characters,
                    // within the TM limit of 16.
                    e.SetValue(0, time.ToString("HHmmss.ffffff"));
                }
                else
                {
                    e.Add(time.ToString("HHmmss.ffffff"));
                }
            }
            else
            {
                this.elist.Add(new Element(tag, VR.TM, time.ToString("HHmmss.ffffff")));
            }
        }

        /// <summary>
        /// Converts the element VR of type DA into a DateTime
        /// </summary>
        /// <param name="tag">Tag to query</param>
        /// <returns>A valid dicom date as a DateTime object</returns>
        protected DateTime GetDate(Tags tag)
        {
            if (!this.elist.Exists(tag))
            {
                return new DateTime(0);
            }

            Element e = this.elist.Get(tag);
            if (e.VM == 0)
            {
                return new DateTime(0);
            }

            string val = e.GetValue(0) as string;

            if (dateFormats == null)
            {
                dateFormats = new string[] { 
                    "yyyyMMdd", 
                    "yyyy.MM.dd", 
                    "yyyy", 
                    "yyyyMM",
                    "yyyy.MM", 
                    "MM/dd/yyyy", 
                };
            }

            // A zero-filled date such as "00000000" is read as unset rather than parsed.
            bool zsOnly = true;

            foreach (char c in val)
            {
                if (c != '0')
                {
                    zsOnly = false;
                    break;
                }
            }

            if (zsOnly)
            {
                return new DateTime(0);
            }

            // "yyyy" alone is accepted, so "2001" yields the first of January of that year.
            return DateTime.ParseExact(val, dateFormats, CharacterSet.DefaultCultureInfo,
                    System.Globalization.DateTimeStyles.NoCurrentDateDefault);

        }

        /// <summary>
        /// Sets the element as a DateTime as per the dicom standard.
        /// </summary>
        /// <param name="tag">Tag to Query</param>
        /// <param name="date">Date value to set</param>
        protected void SetDate(Tags tag, DateTime date)
        {
            if (this.elist.Exists(tag))
            {
                Element e = this.elist.Get(tag);
                if (e.VM > 0)
                {
                    // Dates are written only as yyyyMMdd, even though several formats are accepted
                    // on reading.
                    e.SetValue(0, date.ToString("yyyyMMdd"));
                }
                else
                {
                    e.Add(date.ToString("yyyyMMdd"));
                }
            }
            else
            {
                this.elist.Add(new Element(tag, VR.DA, date.ToString("yyyyMMdd")));
            }
        }

        /// <summary>
        /// Gets the date from the element specified by tag as a combined DateTime value.
        /// </summary>
        /// <param name="tag">Tag to query from.</param>
        /// <returns>The combined date time</returns>
        protected DateTime GetDateTime(Tags tag)
        {
            if (dateTimeFormats == null)
            {
                dateTimeFormats = new string[] { 
                    "yyyyMMddHHmmss.ffffff",
                    "yyyyMMddHHmmss.fffff",
                    "yyyyMMddHHmmss.ffff",
                    "yyyyMMddHHmmss.fff",
                    "yyyyMMddHHmmss.ff",
                    "yyyyMMddHHmmss.f",
                    "yyyyMMddHHmmss",
                };
            }
            // Reading creates an empty DT element as a side effect; only that empty case returns
            // DateTime(0).
            if (!this.elist.Exists(tag))
            {
                this.elist.Add(new Element(tag, VR.DT));
            }

            Element e = this.elist.Get(tag);
            if (e.VM > 0)
            {
                string val = e.GetValue(0) as string;
                // Zero-filled values get no special handling here, unlike GetDate and GetTime.
                return DateTime.ParseExact(
                    val,
                    dateTimeFormats,
                    CharacterSet.DefaultCultureInfo,
                    System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            }
            return new DateTime(0);
        }

        /// <summary>
        /// Gets the combined date time by extracting the date and time specified by the tags.
        /// </summary>
        /// <param name="date">Dicom Tag that represents the date</param>
        /// <param name="time">Dicom Tag that represents the time of day</param>
        /// <returns>The combined date and time object.</returns>
        protected DateTime GetCombinedDateTime(Tags date, Tags time)
        {
            DateTime d = GetDate(date);
            DateTime t = GetTime(time);

            // A missing date has Year 1, Month 1, Day 1 from DateTime(0); sub-millisecond time is
            // dropped.
            return new DateTime(d.Year, d.Month, d.Day, t.Hour, t.Minute, t.Second, t.Millisecond);
        }

        /// <summary>
        /// Sets the element as a DateTime as per the dicom standard.
        /// </summary>
        /// <param name="tag">Tag to query</param>
        /// <param name="dt">DateTime object to store</param>
        protected void SetDateTime(Tags tag, DateTime dt)
        {
            if (!this.elist.Exists(tag))
            {
                this.elist.Add(new Element(tag, VR.DT));
            }
            Element e = this.elist.Get(tag);

            if (e.VM > 0)
            {
                // Written with six fraction digits and no offset, so the value is 21 characters
                // long.
                e.SetValue(0, dt.ToString("yyyyMMddHHmmss.ffffff"));
            }
            else
            {
                e.Add(dt.ToString("yyyyMMddHHmmss.ffffff"));
            }
        }

        /// <summary>
        /// Updates the VR of the pixel data element according to the bits allocated.
        /// </summary>
        protected void UpdatePixelDataVr()
        {
            // The VR is changed only when both elements exist; otherwise the pixel data is left as
            // is.
            if (this.BaseElementList.Exists(Tags.PixelData) && this.BaseElementList.Exists(Tags.BitsAllocated))
            {
                ushort bitsAllocated = this.GetUShort(Tags.BitsAllocated);
                Element pixelData = this.BaseElementList.Get(Tags.PixelData);
                if (bitsAllocated == 32)
                {
                    pixelData.VR = VR.OF;
                }
                else if (bitsAllocated == 16)
                {
                    pixelData.VR = VR.OW;
                }
                else
                {
                    // Every width other than 32 or 16, including 8 and 1, maps to OB.
                    pixelData.VR = VR.OB;
                }
            }
        }

        #region Private Member Variables

        /// <summary>
        /// Date formats
        /// </summary>
        [NonSerialized]
        private static string[] dateFormats;

        /// <summary>
        /// Date time formats
        /// </summary>
        [NonSerialized]
        private static string[] dateTimeFormats;

        /// <summary>
        /// Time Formats
        /// </summary>
        [NonSerialized]
        private static string[] timeFormats;

        /// <summary>
        /// Element Cache
        /// </summary>
        protected ElementList elist;

        /// <summary>
        /// Flag to turn off String length checks
        /// </summary>
        private bool checkStringLengthRequirements;

        /// <summary>
        /// Indicates whether or not the this object owns the ElementList
        /// </summary>
        protected bool owned;

        #endregion // Private Member Variables

        /// <summary>
        /// Gets or sets the current frame.
        /// </summary>
        /// <value>The current frame.</value>
        public int CurrentFrame
        {
            get
            {
                // A frame taken from the instance number overrides whatever was set here.
                if (this.SplitFrame > 0)
                {
                    return this.SplitFrame;
                }
                return currentFrame;
            }
            // Negative frames are clamped to 0.
            set { currentFrame = Math.Max(0, value); }
        }

        /// <summary>
        /// If this is a multi-frame dataset that was split up, this will point
        /// to the frame from which the dataset came.
        /// </summary>
        protected int SplitFrame
        {
            get
            {
                // The value is computed once and cached; later changes to InstanceNumber are not
                // seen.
                if (!splitFrame.HasValue && this.elist.Exists(Tags.InstanceNumber))
                {
                    Element e = this.elist.Get(Tags.InstanceNumber);
                    int  input;
                    if (e != null && e.VM > 0 && int.TryParse((string)e.GetValue(0), out input))
                    {
                        // Instance numbers count from 1 and frames from 0, so instance 3 maps to
                        // frame 2, and 0 or below maps to 0.
                        splitFrame = Math.Max(0, input - 1);
                    }
                }
                // Missing or non-numeric instance numbers are cached as 0, which makes
                // CurrentFrame use its own field.
                if (!splitFrame.HasValue) { splitFrame = 0; }
                return splitFrame.Value;
            }
        }

        /// <summary>
        /// Get the Element from a Multi-Frame Set based on the Sequence and the
        /// Element Tag
        /// </summary>
        /// <param name="frame">Frame to retrieve the Element from</param>
        /// <param name="tag">Tag to retrieve</param>
        /// <returns>Element found or null</returns>
        private Element GetMultiFrameElement(int frame, Tags tag)
        {
            Element multiFrameElement = null;
            // Check to see if this data is per frame or across all frames for an instance
            Element frameData = this.elist.Get(Tags.SharedFunctionalGroupsSequence);
            // Shared groups are checked first, so a value found there overrides the per-frame
            // value for every frame.
            if (frameData != null && frameData.SequenceItemCount > 0)
            {
                multiFrameElement = frameData.GetSequenceItem(0).Get(tag);
            }
            if (multiFrameElement == null)
            {
                Element perFrameData = this.elist.Get(Tags.PerFrameFunctionalGroupsSequence);
                // A frame index past the item count gives null rather than throwing.
                if (perFrameData != null && perFrameData.SequenceItemCount > frame)
                {
                    multiFrameElement = perFrameData.GetSequenceItem(frame).Get(tag);
                }
            }
            return multiFrameElement;
        }

        /// <summary>
        /// If there is a multi-frame element with the given tag and sequence, that, otherwise, the singleton element or null.
        /// </summary>
        /// <param name="tag">The tag of the required element, may be in a sequence.</param>
        /// <param name="sequence">The sequence tag for the element.</param>
        /// <returns>The element, or NULL if none was found.</returns>
        protected Element GetPossibleMultiFrameElement(Tags tag, Tags sequence, bool addIfNotFound = false, VR addVR = VR.UN)
        {
            Element element = this.BaseElementList.Get(tag);
            // A top-level element with values wins; an empty one falls through to the functional
            // groups.
            if (element == null || element.VM == 0)
            {
                Element multiFrameElement = this.GetMultiFrameElement(this.CurrentFrame, sequence);
                if (multiFrameElement != null)
                {
                    // Only the first item of the functional group sequence is read.
                    element = multiFrameElement.GetSequenceItem(0).Get(tag);
                }
            }
            // The added element goes to the top-level list, not into a functional group.
            if (element == null && addIfNotFound)
            {
                element = new Element(tag, addVR);
                this.BaseElementList.Add(element);
            }
            return element;
        }

        protected override void Dispose(bool disposing)
        {
            // A borrowed list is left for its owner to dispose.
            if (disposing && this.owned)
            {
                this.elist.Dispose();
            }

            base.Dispose(disposing);
        }

        private int currentFrame;

        private int? splitFrame;
    }
}
