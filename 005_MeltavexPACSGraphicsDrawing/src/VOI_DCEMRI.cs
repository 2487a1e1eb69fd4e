/*
 * Holds running voxel statistics and the label attached to a Sphere_DCEMRI. VOICalculation adds up
 * values, squares, count, minimum and maximum, which is enough for mean and sample standard
 * deviation, and merges two sets of results without keeping the values. FMRI_VOI_Stat can also
 * keep each value. VOI_DCEMRI picks its presentation and trigger time on its first Draw, and has
 * menu toggles that rebuild its text from the sphere's volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class VOICalculation
    {
        double _sum = 0;
        double _sumsq = 0;
        long _count = 0;
        double _max = 0;
        double _min = 0;
        /// <summary>
        /// Each read returns a new instance, so callers never share one accumulator.
        /// </summary>
        public static VOICalculation Empty
        {
            get
            {
                return new VOICalculation();
            }
        }
        public static VOICalculation Copy(VOICalculation a)
        {
            VOICalculation ret = new VOICalculation();
            ret._sum = a._sum;
            ret._sumsq = a._sumsq;
            ret._count = a._count;
            ret._max = a._max;
            ret._min = a._min;
            return ret;
        }
        /// <summary>
        /// If either side is empty the other is copied, so an empty side's placeholder min and max
        /// of 0 cannot win. Otherwise the sums and counts add, and the min and max combine.
        /// </summary>
        public static VOICalculation Merge(VOICalculation a, VOICalculation b)
        {
            VOICalculation ret = new VOICalculation();
            if (a.IsEmpty)
            {
                return VOICalculation.Copy(b);
            }
            if (b.IsEmpty)
            {
                return VOICalculation.Copy(a);
            }
            ret._sum = a._sum + b._sum;
            ret._sumsq = a._sumsq + b._sumsq;
            ret._count = a._count + b._count;
            ret._max = Math.Max(a._max, b._max);
            ret._min = Math.Min(a._min, b._min);
            return ret;
        }
        public bool IsEmpty
        {
            get { return _count == 0; }
        }
        public virtual void Add(double value)
        {
            // The first value sets both min and max, so a set that holds only negative values
            // still reports the right maximum.
            if (_count == 0 || value > _max)
            {
                _max = value;
            }
            if (_count == 0 || value < _min)
            {
                _min = value;
            }
            _sum += value;
            _sumsq += value * value;
            _count++;
        }
        public long Count
        {
            get { return _count; }
        }
        public double Min
        {
            get { return _min; }
        }
        public double Max
        {
            get { return _max; }
        }
        public double Average
        {
            get
            {
                if (_count == 0)
                {
                    return 0;
                }
                else
                {
                    return _sum / _count;
                }
            }
        }
        /// <summary>
        /// This is the sample deviation with n−1, from the running sums. For example, the values 2,
        /// 4 and 6 give (56 − 144/3)/2 = 4, whose square root is 2. With fewer than two values it
        /// returns 0.
        /// </summary>
        public double StDev
        {
            get
            {
                if (_count > 1)
                {
                    return Math.Sqrt((_sumsq - _sum * _sum / _count) / (_count - 1));
                }
                else
                {
                    return 0;
                }
            }
        }
    }

    public class FMRI_VOI_Stat : VOICalculation
    {
        List<double> _values;
        /// <summary>
        /// The Empty property is the only place the values list is created. An instance made with
        /// the plain constructor and ShouldStoreValues set would reach a null list in Add.
        /// </summary>
        public static new FMRI_VOI_Stat Empty
        {
            get
            {
                return new FMRI_VOI_Stat()
                {
                    _values = new List<double>()
                };
            }
        }
        public bool ShouldStoreValues
        { get; set; }
        public List<double> Values
        {
            get
            {
                return _values;
            }
        }
        public override void Add(double value)
        {
            base.Add(value);
            if (ShouldStoreValues)
            {
                _values.Add(value);
            }
        }
    }

    public class VOI_DCEMRI : LabelModel
    {
        /// <summary>
        /// The label keeps a reference to its sphere and reads the sphere's images and volume when
        /// it builds text.
        /// </summary>
        public VOI_DCEMRI(Sphere_DCEMRI model)
        {
            _model = model;
        }
        Sphere_DCEMRI _model;

        string _presentationId;
        decimal _time;
        bool _calculated = false;
        bool _showAverage = true;
        bool _showMax = false;
        bool _showMin = false;
        bool _showStdev = false;
        bool _showVolume = true;
        /// <summary>
        /// Turns a normalized sample back into a raw value. Sign-shifted data is first moved down
        /// by 0.5 and then multiplied by the pixel type's full scale, while unlisted types are left
        /// unscaled. Rescale slope and intercept come next, then the SUV factor if it is positive.
        /// For example, an UnsignedByte value of 0.5 with slope 2 and intercept −10 gives 127.5 × 2
        /// − 10 = 245.
        /// </summary>
        private double PixelIntensity(double d, PixelInfo i)
        {
            if (i.SignShifted)
            {
                d -= 0.5;
            }
            switch (i.PixelType)
            {
                case PixelType.UnsignedByte:
                case PixelType.RGB:
                    d *= 255;
                    break;
                case PixelType.ABGR10:
                    d *= 1024;
                    break;
                case PixelType.UnsignedShort:
                case PixelType.ABGR16:
                    d *= 65535;
                    break;
            }
            double ret = (d * i.RescaleSlope) + i.RescaleIntercept;
            if (i.SuvScaleFactor > 0.00000001f)
            {
                ret *= i.SuvScaleFactor;
            }
            return ret;
        }
       private string BuildText()
        {
            // At least one image must match the stored presentation id and time, or indexing the
            // result throws.
            PixelInfo pi = _model.GetImages(_presentationId, _time)[0].PixelRegion.PixelInfo;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (_showVolume)
            {
                // The world volume is divided by 1000 to give the figure shown in cc, with one
                // decimal place.
                sb.AppendFormat("\nVol: {0:0.0} cc.", (_model.WorldVolume/1000));
            }
            return sb.ToString();
        }
    
        public override void Draw(ImageDrawingArgs e)
        {
            // This runs only on the first Draw. If the scene has no Image3DModel, the presentation
            // id stays unset.
            if (!_calculated)
            {
                IDrawingContainer container = e.Container;
                Image3DModel image = container.Scene.GetFirstDecendantOfType<Image3DModel>();
                if (image != null)
                {
                    _presentationId = image.PresentationId;
                }
                // The time is taken from the scene's trigger-time list at the volume's current
                // index for that presentation.
                _time = container.Scene.TriggerTimes[(int)container.GetVolumeSettings(_presentationId).TriggerTimeCurrentIdx];
                CalculateStats();
                _calculated = true;
            }
        }
        public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container)
        {
            base.AddToolStripItems(menu, container);

            // Each toggle flips its flag and rebuilds Text. The Checked state is read when the
            // menu is built, so it shows the flag's value at that moment.
            var item = new ToolStripMenuItem(Strings.ShowAverge);
            item.Enabled = false;
            item.Checked = _showAverage;
            item.Click += (a, b) =>
            {
                _showAverage = !_showAverage;
                Text = BuildText();
            };
            menu.Add(item);

            item = new ToolStripMenuItem(Strings.ShowMinimum);
            item.Checked = _showMin;
            item.Click += (a, b) =>
            {
                _showMin = !_showMin;
                Text = BuildText();
            };
            menu.Add(item);

            item = new ToolStripMenuItem(Strings.ShowMaximum);
            item.Checked = _showMax;
            item.Click += (a, b) =>
            {
                _showMax = !_showMax;
                Text = BuildText();
            };
            menu.Add(item);

            item = new ToolStripMenuItem(Strings.ShowStdev);
            item.Checked = _showStdev;
            item.Click += (a, b) =>
            {
                _showStdev = !_showStdev;
                Text = BuildText();
            };
            menu.Add(item);

            item = new ToolStripMenuItem(Strings.ShowVolume);
            item.Checked = _showVolume;
            item.Click += (a, b) =>
            {
                _showVolume = !_showVolume;
                Text = BuildText();
            };
            menu.Add(item);
        }

		private void CalculateStats()
		{
        }
    }
}
