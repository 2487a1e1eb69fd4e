using System;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// This attribute describes the min and max values for an integer
    /// </summary>
    class IntegerRangeAttribute:Attribute
    {
        public int Min { get; private set; }
        public int Max { get; private set; }
        public IntegerRangeAttribute(int min, int max)
        {
            Min = min;
            Max = max;
        }
    }
    /// <summary>
    /// This attribute describes the min and max values and the step for a value on a linear scale
    /// </summary>
    class LinearRangeAttribute : Attribute,IRangeAttribute
    {
        public double Min;
        public double Max;
        public double Step;
        public LinearRangeAttribute(double min, double max, double step)
        {
            Min = min;
            Max = max;
            Step = step;
        }
        /// <summary>
        /// Bounds are inclusive.
        /// </summary>
        private bool OutOfRange(double f)
        {
            return f < Min || f > Max;
        }
        /// <summary>
        /// A step that would leave [Min, Max] returns the current value unchanged, with no clamping
        /// to the bound.
        /// </summary>
        public double GoUp(double current)
        {
            double v = current + Step;
            return OutOfRange(v) ? current : v;
        }
        public double GoDown(double current)
        {
            double v = current - Step;
            return OutOfRange(v) ? current : v;
        }

        public double GetPercent(double current)
        {
            // Range 0..1 maps 0.25 to 0.25; Max equal to Min divides by zero.
            return (current - Min) / (Max - Min);   
        }
    }
    /// <summary>
    /// This attribute describes the min and max values and the factor for a value on a logarithmic scale
    /// </summary>
    class LogRangeAttribute : Attribute,IRangeAttribute
    {
        public double Min;
        public double Max;
        public double Factor;
        public LogRangeAttribute(double min, double max,double factor)
        {
            Min = min;
            Max = max;
            Factor = factor;
        }
        private bool OutOfRange(double f)
        {
            return f < Min || f > Max;
        }
        /// <summary>
        /// For example, 1.0 with factor 1.1 gives 1.1; the value changes by multiplication, so it
        /// never crosses zero.
        /// </summary>
        public double GoUp(double current)
        {
            double v = current * Factor;
            return OutOfRange(v) ? current : v;
        }
        public double GoDown(double current)
        {
            double v = current / Factor;
            return OutOfRange(v) ? current : v;
        }

        /// <summary>
        /// Log base Factor; values and bounds must be positive and Factor must not be 1.
        /// </summary>
        public double GetPercent(double current)
        {
            double logMin = Math.Log(Min, Factor);
            double logMax = Math.Log(Max, Factor);
            double logCurrent = Math.Log(current, Factor);
            return (logCurrent - logMin) / (logMax - logMin);
        }
    }
    /// <summary>
    /// This attribute determines the visibility of a given setting
    /// </summary>
    class VisibilityAttribute : Attribute
    {
        public bool Visible { get; private set; }
        public VisibilityAttribute(bool visible)
        {
            Visible = visible;
        }
    }
}
