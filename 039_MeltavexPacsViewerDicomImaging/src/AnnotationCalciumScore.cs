/*
 * Scores calcified regions. The ROI pixel filter keeps only values above 130, and Score weights
 * the filtered area by a coefficient picked from the region's maximum value and by a third of the
 * thickness. Choosing an Artery recolors the annotation through GetLesionAnnotationColor.
 */
using System;
using System.Drawing;
using Meltavex.Common.DicomImaging.Interfaces;
using System.Xml.Serialization;

namespace Meltavex.Pacs.ViewerDicomImaging
{
	/// <summary>
	/// A region of interest annotation which is a free form, modifiable blob
	/// </summary>
	[XmlType("SerializedAnnotationCalciumScore")]
	public class AnnotationCalciumScore : AnnotationROIFiltered
	{
        public const int CalciumHounsfieldThreshold = 130;

        private CoronaryArtery _artery;
        public CoronaryArtery Artery
        {
            get { return _artery;}
            set
            {
                _artery = value;
                // Keeps the drawn color in step with the chosen artery whenever it changes.
                ColorARGB = GetLesionAnnotationColor(_artery).ToArgb();
            }
        }
		public override Predicate<float> ValueFilter {
			get { return pixelValue => pixelValue > CalciumHounsfieldThreshold; }
		}

        public override string GetText()
        {
            // The text stays empty until the annotation is complete and has a positive score.
            return Complete && Score > 0 ? String.Format("score {0}", Score.ToString("F1")) : "";
        }

		public float Score
		{
			get
			{
				double lengthMM = ROICalculation.Thickness / 3f;
				int coef;
				float mmAreaA = ROICalculation.Max;
				// Coefficient bands: below 130 gives 0, up to 199 gives 1, up to 299 gives 2, up
				// to 399 gives 3, and anything higher gives 4. For example, Max 250, Area 10 and
				// Thickness 3 give 10 × 2 × 1 = 20.
				if (mmAreaA < 130)
					coef = 0;
				else if (mmAreaA <= 199)
					coef = 1;
				else if (mmAreaA <= 299)
					coef = 2;
				else if (mmAreaA <= 399)
					coef = 3;
				else
					coef = 4;

				return ROICalculation.Area * coef * (float)lengthMM;
			}
		}

		[XmlElement("roiAvgValid", IsNullable = false)]
		public override string ROIAvgValid
		{
			// The getter always returns null and the setter ignores its input, so with IsNullable
			// false these elements are left out of the serialized form.
			get { return null; }
			set {}
		}

		[XmlElement("roiStdDevValid", IsNullable = false)]
		public override string ROIStdDevValid
		{
			get { return null; }
			set {}
		}

        public static Color GetLesionAnnotationColor(CoronaryArtery artery)
        {
            switch (artery)
            {
                case CoronaryArtery.LM:
                    return Color.Lime;
                case CoronaryArtery.LCX:
                    return Color.HotPink;
                case CoronaryArtery.LAD:
                    return Color.Red;
                case CoronaryArtery.DIAG:
                    return Color.Aqua;
                case CoronaryArtery.RCA:
                    return Color.Orange;
                case CoronaryArtery.PDA:
                    return Color.DodgerBlue;
                case CoronaryArtery.Other:
                    return Color.Gold;
                case CoronaryArtery.All:
                    return Color.Black;
                // Any artery value not listed falls back to purple.
                default:
                    return Color.Purple;
            }
        }
	}
}
