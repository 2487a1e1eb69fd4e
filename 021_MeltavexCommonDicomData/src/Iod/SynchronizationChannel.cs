/*
 * Wraps a synchronization channel element, a US element whose value 0 is the multiplex group and
 * value 1 the waveform channel number, and exposes the pair as int properties. The wrapper changes
 * the element in place, so edits reach whatever list holds it. Dispose releases the element only
 * when Owned has been set to true, and Owned starts false for both constructors.
 */
namespace Meltavex.Common.DicomData.Iod
{
    using System;
    using Meltavex.Common.ComponentModel;

    public sealed class SynchronizationChannel: IDisposable
    {
        private Element e;
        private bool owned=false;

        public bool Owned
        {
            get { return owned; }
            set { owned = value; }
        }
        /// <summary>
        /// Refuses null and any element under another tag, so the wrapper always points at a
        /// synchronization channel element.
        /// </summary>
        public SynchronizationChannel(Element e)
        {
            if (e == null)
                throw new ArgumentNullException("e");
            if (e.Tag != VrDictionary.Tags.SynchronizationChannel)
                throw new ApplicationException("Invalid Element for SYNCHRONIZATION CHANNEL");
            this.e = e;
        }
        /// <summary>
        /// Builds a new element that isn't added to any list. The ints are cast to ushort, so in
        /// the default unchecked context values outside 0 to 65535 wrap; for example, 65536 becomes
        /// 0 and -1 becomes 65535.
        /// </summary>
        public SynchronizationChannel(int multiplexGroup, int waveformChannelNumber)
        {
            e = new Element(VrDictionary.Tags.SynchronizationChannel, VR.US);
            e.Add((ushort)multiplexGroup);
            e.Add((ushort)waveformChannelNumber);
        }
        /// <summary>
        /// Reads 0 when the element is empty. The setter appends to an empty element and otherwise
        /// replaces value 0.
        /// </summary>
        public int MultiplexGroup
        {
            get
            {
                if (e.VM == 0)
                    return 0;
                return (ushort)e.GetValue(0);
            }
            set
            {
                if (e.VM == 0)
                    e.Add((ushort)value);
                else
                    e.SetValue(0, (ushort)value);
            }
        }
        public int WaveformChannelNumber
        {
            // Returns 0 unless both values are present.
            get
            {
                if (e.VM == 0)
                    return 0;
                if (e.VM < 2)
                    return 0;
                return (ushort)e.GetValue(1);
            }
            // When the element is empty, a 0 placeholder for the group is added first so that the
            // channel number lands at index 1. With exactly two values, index 1 is replaced. With
            // only the group present, the append also lands at index 1.
            set
            {
                if (e.VM == 0)
                {
                    e.Add((ushort)0);
                    e.Add((ushort)value);
                }
                else if (e.VM == 2)
                    e.SetValue(1, (ushort)value);
                else
                    e.Add((ushort)value);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Does nothing unless Owned is true, so a wrapper around an element held by a list leaves
        /// that element in place.
        /// </summary>
        public void Dispose()
        {
            if (owned)
                ((Model)e).Dispose();
        }

        #endregion
    }
}
