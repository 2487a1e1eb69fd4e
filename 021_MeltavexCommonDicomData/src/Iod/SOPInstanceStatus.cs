/*
 * Wraps a single SOP Instance Status element and maps its first value to and from the nested
 * SopInstanceStatus enum. The element is either created empty with the CS VR or supplied by the
 * caller, in which case its tag is checked. Status reads value 0 and reports EMPTY when the
 * element holds no values; it writes by appending a first value or replacing the existing one.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    //PS 3.3 A.33.5 SOP Instance Status Macro
    public sealed class SOPInstanceStatusIOD
    {
        private Element baseElement;
        private bool owned;
        public enum SopInstanceStatus { EMPTY, NS, OR, AO, AC };

        public Element BaseElement
        {
            get
            {
                return baseElement;
            }
            set
            {
                baseElement = value;
            }
        }
        public bool Owned
        {
            get
            {
                return owned;
            }
            set
            {
                owned = value;
            }
        }

        public SOPInstanceStatusIOD()
        {
            baseElement = new Element(VrDictionary.Tags.SopInstanceStatus, VR.CS);
        }
        public SOPInstanceStatusIOD(Element e)
        {
            // Rejects null and any element whose tag is not SOP Instance Status, so Status always
            // works on that attribute.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (e.Tag != VrDictionary.Tags.SopInstanceStatus)
            {
                throw new ApplicationException("Invalid Element for SOP Instance Status");
            }
            baseElement = e;
        }
        public SopInstanceStatus Status
        {
            get
            {
                // VM 0 means no value yet, which is reported as EMPTY rather than reading index 0.
                if (baseElement.VM == 0)
                {
                    return SopInstanceStatus.EMPTY;
                }
                else
                {
                    string temp = baseElement.GetValue(0) as string;
                    // Trimming and upper-casing let padded or lower-case codes such as "ns " still
                    // match; unmatched text falls through to the exception.
                    temp = temp.Trim().ToUpper();
                    if (temp == "NS")
                    {
                        return SopInstanceStatus.NS;
                    }
                    if (temp == "OR")
                    {
                        return SopInstanceStatus.OR;
                    }
                    if (temp == "AO")
                    {
                        return SopInstanceStatus.AO;
                    }
                    if (temp == "AC")
                    {
                        return SopInstanceStatus.AC;
                    }
                    throw new ApplicationException("Invalid Status for SOP Instance Status");
                }
            }
            set
            {
                // Appends when the element is empty; otherwise only value 0 is replaced, through
                // SetValue.
                if (baseElement.VM == 0)
                {
                    baseElement.Add(value.ToString());
                }
                else
                {
                    baseElement.SetValue(0, value.ToString());
                }
            }
        }
    }
}
