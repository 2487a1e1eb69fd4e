/*
 * Wraps one US or SS element that holds up to three values and exposes them as NumberOfEntries
 * (index 0), FirstInputValueMapped (index 1) and NumberOfBits (index 2). Each getter reads its
 * slot as Int16 or UInt16, chosen by the element's VR, and returns 0 when the element has too few
 * values. A setter overwrites its slot if the slot exists. Otherwise it first puts zeros in the
 * lower slots, so the new value lands at its own index. The element is disposed only when Owned is
 * set.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;


namespace Meltavex.Common.DicomData.Iod
{
    public sealed class LUTDescriptorIOD : IDisposable
    {
        private Element _element;
        /// <summary>
        /// False by default, so Dispose leaves a caller's element alone unless the caller hands
        /// over ownership.
        /// </summary>
        private bool _owned = false;

        public Element BaseElement
        {
            get { return _element; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                _element = value;
            }
        }

        public bool Owned
        {
            get { return _owned; }
            set { _owned = value; }
        }

        public LUTDescriptorIOD(Element e)
        {
            if (e == null) throw new ArgumentNullException("e");
            // Only US and SS are accepted, because every accessor below reads and writes 16-bit
            // values by these two VRs.
            if ((e.VR != VR.US) && (e.VR != VR.SS)) throw new IncompatibleTypeException();
            _element = e;
        }

        public void Dispose()
        {
            // Only an owned element is cast to Model and disposed; otherwise Dispose does nothing.
            if (_owned)
            {
                ((Model)_element).Dispose();
            }
        }

        public int NumberOfEntries
        {
            get
            {
                if (_element.VM == 0) return 0;
                // SS values come back signed, so a stored -1 reads as -1, while a US slot gives 0
                // to 65535.
                if (_element.VR == VR.SS) return (Int16)_element.GetValue(0);
                else                      return (UInt16)_element.GetValue(0);
            }

            set
            {
                if (_element.VM > 0)
                {
                    if (_element.VR == VR.SS) _element.SetValue(0, (Int16)value);
                    else _element.SetValue(0, (UInt16)value);
                }
                else
                {
                    // An empty element gets its first value appended, which makes VM 1.
                    if (_element.VR == VR.SS) _element.Add((Int16)value);
                    else _element.Add((UInt16)value);
                }
            }
        }

        public int FirstInputValueMapped
        {
            get
            {
                if (_element.VM < 2) return 0;
                if (_element.VR == VR.SS) return (Int16)_element.GetValue(1);
                else                      return (UInt16)_element.GetValue(1);
            }

            set
            {
                if (_element.VM > 1)
                {
                    if (_element.VR == VR.SS) _element.SetValue(1, (Int16)value);
                    else _element.SetValue(1, (UInt16)value);
                }
                else
                {
                    // On an empty element this writes 0 at index 0, so the Add below puts value at
                    // index 1.
                    NumberOfEntries = 0;

                    if (_element.VR == VR.SS) _element.Add((Int16)value);
                    else _element.Add((UInt16)value);
                }
            }
        }

        public int NumberOfBits
        {
            get
            {
                if (_element.VM < 3) return 0;
                if (_element.VR == VR.SS) return (Int16)_element.GetValue(2);
                else                      return (UInt16)_element.GetValue(2);
            }

            set
            {
                if (_element.VM > 2)
                {
                    if (_element.VR == VR.SS) _element.SetValue(2, (Int16)value);
                    else _element.SetValue(2, (UInt16)value);
                }
                else
                {
                    // These two checks run in sequence. On an empty element the first makes VM 1,
                    // which then triggers the second, so setting 16 leaves the values 0, 0, 16.
                    if (_element.VM == 0) NumberOfEntries = 0;
                    if (_element.VM == 1) FirstInputValueMapped = 0;

                    if (_element.VR == VR.SS) _element.Add((Int16)value);
                    else _element.Add((UInt16)value);
                }
            }
        }

    }
}
