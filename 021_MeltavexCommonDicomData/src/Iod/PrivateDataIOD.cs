using System;
using System.IO;
using System.Collections.Generic;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// IOD for representing private tags.  Derived classes must specify the IODName
    /// that will be used in accessing and creating the private tags.    
    /// /// </summary>
    public class PrivateDataIOD : IODLegacy
    {
        /// <summary>
        /// Cached element byte (0x10-0xFF) of the reservation block this instance writes into. Zero
        /// means no block has been chosen yet, and the first fixTag call triggers the search.
        /// </summary>
        private string _iodName;
        private uint _startingByte;
        /// <summary>
        /// iodName must be specified and cannot be null or empty string.
        /// </summary>
        /// <param name="iodName"></param>
        public PrivateDataIOD(string iodName)
            : base()
        {
            // Every constructor goes through setIodName, so IDCode is never null or empty after
            // construction.
            setIodName(iodName);
        }

        /// <summary>
        /// iodName must be specified and cannot be null or empty string.
        /// </summary>
        /// <param name="iodName"></param>
        /// <param name="elist"></param>
        public PrivateDataIOD(string iodName, ElementList elist)
            : base(elist)
        {
            setIodName(iodName);
        }

        /// <summary>
        /// iodName must be specified and cannot be null or empty string.
        /// </summary>
        /// <param name="iodName"></param>
        /// <param name="elist"></param>
        /// <param name="owned"></param>
        public PrivateDataIOD(string iodName, ElementList elist, bool owned)
            : base(elist, owned)
        {
            setIodName(iodName);
        }

        /// <summary>
        /// idcode that will be prepended to the reservation block
        /// </summary>
        public string IDCode
        {
            // Holds the prefixed form "<ImplementationUID>_<name>", not the bare name given to the
            // constructor. This is the exact string written to and matched against the reservation
            // element.
            get { return _iodName; }
        }

        /// <summary>
        /// removes the indicated tag
        /// </summary>
        /// <param name="tag"></param>
        protected void RemoveTag(uint tag)
        {
            // Takes the raw tag as given: no checkTag or fixTag. Callers must pass the
            // already-translated private tag.
            if (BaseElementList.Exists(tag))
                BaseElementList.Remove(tag);
        }

        private void setIodName(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new System.ArgumentNullException("iodName", "A name must be provided for this iod");

            // The implementation UID prefix keeps blocks from different implementations that use
            // the same short name from matching each other.
            _iodName = string.Format("{0}_{1}", Dicom.ImplementationUID, name);
        }

        /// <summary>
        /// returns an ASN that was converted into a putative private tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new AbstractSyntax GetASN(VrDictionary.Tags tag)
        {
            // Every typed accessor below follows the same order: validate the caller's tag, then
            // map it into the reserved block. Only after that does it touch the base list.
            // Skipping fixTag would read or write the unreserved placeholder tag.
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetASN(tag);
        }

        /// <summary>
        /// Adds a putative private tag using as its value provided uid
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="value"></param>
        protected new void SetUid(VrDictionary.Tags tag, Uid uid)
        {
            checkTag(tag);
            tag = fixTag(tag);
            base.SetUid(tag, uid);
        }

        /// <summary>
        /// Returns the uid at the indicated tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new Uid GetUid(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetUid(tag);
        }

        /// <summary>
        /// returns the ushort from a private tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new ushort GetUShort(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetUShort(tag);
        }


        /// <summary>
        /// returns an unsigned long from a private tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new long GetULong(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetULong(tag);
        }

        /// <summary>
        /// sets a private tag as a putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="val"></param>
        protected new void SetULong(VrDictionary.Tags tag, long val)
        {
            checkTag(tag);
            tag = fixTag(tag);
            base.SetULong(tag, val);
        }

        /// <summary>
        /// Sets a putative private tag using the value provided
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="val"></param>
        protected new void SetUShort(VrDictionary.Tags tag, int val)
        {
            checkTag(tag);
            tag = fixTag(tag);
            base.SetUShort(tag, val);
        }

        /// <summary>
        /// returns the double at the indicates tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new double GetDouble(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetDouble(tag);
        }

        /// <summary>
        ///  Sets a putative private tag using the provided value
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="val"></param>
        protected new void SetDouble(VrDictionary.Tags tag, double val)
        {
            checkTag(tag);
            tag = fixTag(tag);
            base.SetDouble(tag, val);
        }

        /// <summary>
        /// returns a float from a putative private tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new float GetFloat(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetFloat(tag);
        }

        /// <summary>
        /// sets a putative tag using the supplied float value
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="val"></param>
        protected new void SetFloat(VrDictionary.Tags tag, float val)
        {
            checkTag(tag);
            tag = fixTag(tag);
            base.SetFloat(tag, val);
        }

        /// <summary>
        /// gets a signed long from a putative private tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new int GetSignedLong(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetSignedLong(tag);
        }

        /// <summary>
        /// sets a putative tag using the supplied signed long
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="val"></param>
        protected new void SetSignedLong(VrDictionary.Tags tag, int val)
        {
            checkTag(tag);
            tag = fixTag(tag);
            base.SetSignedLong(tag, val);
        }

        /// <summary>
        /// returns an integer from the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new int GetInteger(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetInteger(tag);
        }

        /// <summary>
        /// sets a putative tag using the supplied integer value
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="val"></param>
        protected new void SetInteger(VrDictionary.Tags tag, int val)
        {
            checkTag(tag);
            tag = fixTag(tag);
            base.SetInteger(tag, val);
        }

        /// <summary>
        /// Returns the attribute tag at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new VrDictionary.Tags GetAttributeTag(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetAttributeTag(tag);
        }

        /// <summary>
        /// Sets a putative tag to use the supplied attribute tag
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="value"></param>
        protected new void SetAttributeTag(VrDictionary.Tags tag, VrDictionary.Tags value)
        {
            checkTag(tag);
            tag = fixTag(tag);
            base.SetAttributeTag(tag, value);
        }

        /// <summary>
        /// returns the string at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new string GetString(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetString(tag);
        }

        /// <summary>
        /// Sets a putative tag to the supplied string
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="vr"></param>
        /// <param name="val"></param>
        protected new void SetString(VrDictionary.Tags tag, VR vr, string val)
        {
            checkTag(tag);
            tag = fixTag(tag);
            base.SetString(tag, vr, val);
        }

        /// <summary>
        /// gets a person name at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new PersonName GetPersonName(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetPersonName(tag);
        }

        /// <summary>
        /// gets a person name list at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new PersonNameList GetPersonNameList(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetPersonNameList(tag);
        }

        /// <summary>
        /// gets a referenced instance iod at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new ReferencedInstanceIOD GetReferencedInstanceIOD(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetReferencedInstanceIOD(tag);
        }

        /// <summary>
        /// gets a procedure code sequence iod at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new ProcedureCodeSequenceIOD GetProcedureCodeSequence(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetProcedureCodeSequence(tag);
        }

        /// <summary>
        /// Returns the value at the putative tag as a decimal
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new decimal GetDecimal(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetDecimal(tag);
        }

        /// <summary>
        /// returns the float array at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected float[] GetFloats(VrDictionary.Tags tag)
        {
            // Missing element or zero values both give an empty array, never null.
            checkTag(tag);
            tag = fixTag(tag);

            if (!elist.Exists(tag))
                return new float[0];

            Element e = elist.Get(tag);
            if (e.VM == 0)
                return new float[0];

            float[] result = new float[e.VM];

            for (int i = 0; i < e.VM; ++i)
                result[i] = (float)e.GetValue(i);

            return result;
        }

        /// <summary>
        /// sets the decimal value at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="val"></param>
        protected new void SetDecimal(VrDictionary.Tags tag, decimal val)
        {
            checkTag(tag);
            tag = fixTag(tag);
            base.SetDecimal(tag, val);
        }

        /// <summary>
        /// gets the age at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new PatientAge GetAge(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetAge(tag);
        }

        /// <summary>
        /// gets the time at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new DateTime GetTime(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetTime(tag);
        }

        /// <summary>
        /// sets the time value at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="time"></param>
        protected new void SetTime(VrDictionary.Tags tag, DateTime time)
        {
            checkTag(tag);
            tag = fixTag(tag);
            base.SetTime(tag, time);
        }

        /// <summary>
        /// gets the date value at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new DateTime GetDate(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetDate(tag);
        }

        /// <summary>
        /// sets the date value at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="date"></param>
        protected new void SetDate(VrDictionary.Tags tag, DateTime date)
        {
            checkTag(tag);
            tag = fixTag(tag);
            base.SetDate(tag, date);
        }

        /// <summary>
        /// gets the datetime value at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected new DateTime GetDateTime(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            return base.GetDateTime(tag);
        }

        /// <summary>
        /// gets the combined date and time from the supplied date and time tags
        /// </summary>
        /// <param name="date"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        protected DateTime GetCombinedDateTime(VrDictionary.Tags date, VrDictionary.Tags time)
        {
            checkTag(date);
            checkTag(time);
            date = fixTag(date);
            time = fixTag(time);
            return base.GetCombinedDateTime(date, time);
        }

        /// <summary>
        /// sets the datetime value at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="dt"></param>
        protected new void SetDateTime(VrDictionary.Tags tag, DateTime dt)
        {
            checkTag(tag);
            tag = fixTag(tag);
            base.SetDateTime(tag, dt);
        }

        /// <summary>
        /// gets the stream value at the putative tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected Stream GetStream(VrDictionary.Tags tag)
        {
            checkTag(tag);
            tag = fixTag(tag);
            // Unlike GetFloats, a missing or empty element gives null here. Callers must check for
            // null.
            if (!elist.Exists(tag))
                return null;

            Element elem = elist.Get(tag);
            if (elem.VM == 0)
                return null;

            // A value that is not a Stream also gives null, because of the "as" cast.
            return elem.GetValue(0) as Stream;
        }

        /// <summary>
        /// sets the stream value at the putative tag
        /// tracks the disposable reference
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="stream"></param>
        protected void SetStream(VrDictionary.Tags tag, Stream stream)
        {
            checkTag(tag);
            tag = fixTag(tag);
            if (stream == null)
                throw new ArgumentNullException("stream");

            // Stream values are always stored with VR OB. An existing element keeps whatever VR it
            // already has.
            VR vr = VR.OB;

            if (!elist.Exists(tag))
              elist.Add(new Element(tag, vr));

            Element elem = elist.Get(tag);
            // Only the first value is set. It is appended if the element has no values yet, and
            // otherwise overwritten.
            if (elem.VM == 0)
                elem.Add(stream);
            else
                elem.SetValue(0, stream);
        }

        /// <summary>
        /// accepts DICOM tags and translates from an input group 8 bit
        /// sequentially to a group that can use the selected iodname as 
        /// a target for use in private tag processing.
        /// DICOM specifies group numbers with a maximum of 8 bits (256 elements)
        /// for each Private_Creator_Data_Element
        /// ARRAYS ARE CURRENTLY NOT SUPPORTED
        /// </summary>
        private VrDictionary.Tags fixTag(VrDictionary.Tags tag)
        {
            VrDictionary.Tags inputTag = tag;

            // Only the group and the low byte are kept. The caller's XX byte is thrown away and
            // replaced by the reserved block byte.
            uint group = (((uint)inputTag) & 0xFFFF0000) >> 16;
            uint attribute = ((uint)inputTag & 0x000000FF);

            // clear lower 16 bits to form base
            uint groupTemplate = group << 16;

            string existingIodName = null;
            bool found = false;

            // If we don't already know where to store tags, go find a location
            if (_startingByte == 0)
            {
                // we cannot go beyond the highest 16-bit group, this is a hard
                // limitation
                while (!found && group <= 0xFFFF)
                {
                    // there can only beat most 256 elements in a DICOM tag
                    for (uint elem = 0x10; elem <= 0xFF; ++elem)
                    {
                        // Each (group, 0x00XX) element is a reservation slot whose LO value names
                        // the owner of block XX in that group.
                        existingIodName = base.GetString((VrDictionary.Tags)(groupTemplate + elem));

                        // if the existing block name is ours, we can store our
                        // data there
                        if (existingIodName == _iodName)
                        {
                            // A slot already owned by this IDCode is reused, so reopening a list
                            // that was written earlier finds its own data again.
                            _startingByte = elem;
                            found = true;
                            break;
                        }

                        // if the existing block name is empty, we can store 
                        // our data there
                        if (string.IsNullOrEmpty(existingIodName) && !Exists((VrDictionary.Tags)(groupTemplate + elem)))
                        {
                            // A slot counts as free only if it has no name and no element at all.
                            // An element that exists with an empty value is skipped.
                            _startingByte = elem;
                            found = true;
                            break;
                        }
                    }
                    // try the next group if we didn't find a location
                    if (!found)
                    {
                        // Stepping by 2 keeps the group odd, which is what private groups require.
                        group += 2;
                        groupTemplate = group << 16;
                    }
                }

                // if we didn't find any locations, we reached the 65535 limit and
                // cannot store tags here.   Should never happen unless the
                // application model is broken
                if (!found)
                    throw new NoAvailablePrivateDataException();

                // save the existing location
                if (string.IsNullOrEmpty(existingIodName))
                    base.SetString((VrDictionary.Tags)(groupTemplate + _startingByte), VR.LO, _iodName);
            }

            // Shift binds looser than +, so this evaluates to (group << 16) | (_startingByte << 8)
            // | attribute. Example: input (0029,xx30) with block 0x10 gives (0029,1030).
            VrDictionary.Tags tag2 = (VrDictionary.Tags)(((group << 8) + _startingByte << 8) + attribute);
            return tag2;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException unless the group is odd and not 0001/0003/0005/0007,
        /// and the element's high byte is 0x10-0xFF. The high byte is checked here even though
        /// fixTag then replaces it.
        /// </summary>
        private void checkTag(VrDictionary.Tags tag)
        {
            VrDictionary.Tags inputTag = (VrDictionary.Tags)tag;
            uint group = (((uint)inputTag) & 0xFFFF0000) >> 16;
            uint byte1 = (((uint)inputTag) & 0x0000FF00) >> 8;
            uint byte2 = ((uint)inputTag & 0x000000FF);

            switch (group)
            {
                case 0x0001:
                case 0x0003:
                case 0x0005:
                case 0x0007:
                    throw new System.ArgumentOutOfRangeException("tag", "Private DICOM Tags must be of the format (GGGG, XXYY), wheree GGGG is any odd group that is not 0001, 0003, 0005, or 0007 and XX is between 10 and FF and YY is between 00 and FF");
            }

            // Odd group numbers are private (Table 7-1)
            if (group % 2 == 0 || byte1 < 0x10 || byte1 > 0xFF || byte2 > 0xFF)
                throw new System.ArgumentOutOfRangeException("tag", "Private DICOM Tags must be of the format (GGGG, XXYY), wheree GGGG is any odd group that is not 0001, 0003, 0005, or 0007 and XX is between 10 and FF and YY is between 00 and FF");
        }

        /// <summary>
        /// returns the putative value at the puative tag
        /// null is returned if not appropriate value exists
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        protected object GetTag(uint tag, int index)
        {
            // Raw uint entry point. It gets the same validation and block mapping as the typed
            // accessors.
            checkTag((VrDictionary.Tags)tag);
            tag = (uint)fixTag((VrDictionary.Tags)tag);
            // Convert input tag to private tag
            Element e = BaseElementList.Get(tag);
            // A negative index is not rejected here. It is left to Element.GetValue.
            if (index >= e.VM)
                throw new IndexOutOfRangeException();

            return e.GetValue(index);
        }

        /// <summary>
        /// sets the putative tag base on the given parameters
        /// if the element already exists and is of a different
        /// type, it is replaced.  if the element is sequence type
        /// it is replaced
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="vr"></param>
        /// <param name="newvals"></param>
        protected void SetTag(uint tag, VR vr, params object[] newvals)
        {
            // Each value in newvals goes to the position equal to its index in the array. Existing
            // values beyond newvals.Length are left untouched.
            checkTag((VrDictionary.Tags)tag);
            tag = (uint)fixTag((VrDictionary.Tags)tag);
            for (int i = 0; i < newvals.Length; ++i)
                setTag(tag, vr, newvals[i], i);
        }

        /// <summary>
        /// offset is the value position inside the element. A VR mismatch replaces the element only
        /// at offset 0, so later values of the same call never discard the ones just written.
        /// </summary>
        private void setTag(uint tag, VR vr, object newval, int offset)
        {
            // Convert input tag to private tag
            Element e = BaseElementList.Get(tag);

            // Remove any existing element that isn't the same VR, or sequence
            if (vr == VR.SQ || e != null && e.VR != vr && offset == 0)
            {
                BaseElementList.Remove(tag);
                e = null;
            }

            // Add new sequence elements
            if (vr == VR.SQ)
            {
                // For SQ the given object must itself be the whole Element. It replaces whatever
                // was stored, and no value-level writes follow.
                e = newval as Element;
                BaseElementList.Add(e);
                return;
            }

            // Create a new element if it doesn't exist
            if (e == null)
            {
                e = new Element((VrDictionary.Tags)tag, vr);
                BaseElementList.Add(e);
            }

            // Set/Create the value
            if (offset >= e.VM)
                e.Add(newval);
            else
                e.SetValue(offset, newval);
        }
    }

    /// <summary>
    /// Thrown by fixTag when no odd group up to 0xFFFF has a reservation slot that is free or
    /// already owned.
    /// </summary>
    public class NoAvailablePrivateDataException : Exception
    {
        public NoAvailablePrivateDataException()
            : base()
        {
        }
    }
}
