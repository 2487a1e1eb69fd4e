/*
 * Holds one histogram bucket: a fixed sample value and a count of how many samples had it. Reset,
 * Increment and SetCount each change the count and then raise CountChanged, which lets an owning
 * collection know its cached statistics are stale.
 */
using System;

namespace Meltavex.Common.DicomImaging.Imaging.Analysis
{
    public class HistogramBin
    {
        private int _value;
        private uint _count;

        public HistogramBin(int value)
        {
            this._value = value;
        }

        public uint Count
        {
            get
            {
                return _count;
            }
        }

        public int Value
        {
            get
            {
                return _value;
            }
        }

        public void Reset()
        {
            _count = 0;
            OnCountChanged();
        }

        public void Increment()
        {
            _count++;
            OnCountChanged();
        }

        public void SetCount(uint count)
        {
            _count = count;
            OnCountChanged();
        }

        /// <summary>
        /// Raised after every count change, even when SetCount stores the same value.
        /// </summary>
        public event EventHandler CountChanged;
        
        private void OnCountChanged()
        {
            if (CountChanged != null)
            {
                CountChanged(this, EventArgs.Empty);
            }
        }
    }
}
