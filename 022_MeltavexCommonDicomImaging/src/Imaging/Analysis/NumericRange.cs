/*
 * Describes an inclusive integer interval whose constructor and setters keep Minimum no larger
 * than Maximum, and derives its width and center from the two ends.
 */
using System;

namespace Meltavex.Common.DicomImaging.Imaging.Analysis
{
    public class NumericRange
    {
        public NumericRange()
        {
        }

        /// <summary>
        /// Throws ArgumentException when minimum exceeds maximum; equal ends form a one-value
        /// range.
        /// </summary>
        public NumericRange(int minimum, int maximum)
        {
            if (minimum > maximum)
            {
                throw new ArgumentException("minimum can not be larger than maximum and maximum can not be smaller than minimum values.");
            }
            _minimum = minimum;
            _maximum = maximum;
        }

        public int Center
        {
            get
            {
                int center = 0;
                if (_minimum == _maximum)
                {
                    center = _minimum;
                }
                else
                {
                    // Adds half of Width plus one and truncates: for 0..255 the width is 256,
                    // giving 0 + 128.5, so 128.
                    center = (int)(_minimum + ((this.Width + 1) / 2.0));
                }
                return center;
            }
        }
        private int _minimum;
        private int _maximum;
        public int Maximum
        {
            get
            {
                return _maximum;
            }
            // Each setter checks against the other end, so moving a range upward needs Maximum set
            // before Minimum, and moving it downward needs the reverse.
            set
            {
                if (value < _minimum)
                {
                    throw new ArgumentException("value must be >= Minimum.");
                }
                _maximum = value;
            }
        }

        public int Minimum
        {
            get
            {
                return _minimum;
            }
            set
            {
                if (value > _maximum)
                {
                    throw new ArgumentException("value must be <= Maximum.");
                }
                _minimum = value;
            }
        }

        public int Width
        {
            get
            {
                // Counts both ends, so 0..255 gives 256.
                return _maximum - _minimum + 1;
            }
        }

        public bool Contains(int value)
        {
            return value >= _minimum && !(value > _maximum);
        }
    }
}
