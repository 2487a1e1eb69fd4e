/*
 * Calcium-score region annotation. The filtered ROI counts only pixels above 130, and the score
 * multiplies the ROI's area by a weight chosen from its maximum value and by a thickness factor.
 * The assigned artery sets the drawing colour. The average and standard-deviation validity
 * elements inherited for XML are neither written nor acted on when read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom
{
    [XmlType("SerializedAnnotationCalciumScore")]
    public class AnnotationCalciumScore : AnnotationROIFiltered
    {
        public const int CalciumHounsfieldThreshold = 130;

        private CoronaryArtery artery;

        public override string GetText()
        {
            // Empty until the annotation is complete and scores above zero; otherwise the score is
            // shown with one decimal.
            return Complete && Score > 0 ? string.Format("score {0}", Score.ToString("F1")) : "";
        }

        public CoronaryArtery Artery
        {
            get { return artery; }
            set
            {
                artery = value;
                // Every artery assignment recolours the annotation, so colour and artery stay in
                // step.
                ColorARGB = GetLesionAnnotationColor(artery).ToArgb();
            }
        }

        public override Predicate<int> ValueFilter
        {
            // Strictly greater, so a pixel of exactly 130 is left out.
            get { return x => x > CalciumHounsfieldThreshold; }
        }

        public float Score
        {
            get
            {
                // Thickness divided by 3; a thickness of 3 leaves the product unchanged.
                float flickscore = (float)(ROICalculation.Thickness / 3.0f);
                int weight;
                float max = ROICalculation.Max;
                // Branches are tested in order, so the shared bounds 199 and 299 take the lower
                // weight: a max of 199 gives 1, 250 gives 2 and 400 gives 4.
                if (max < CalciumHounsfieldThreshold)
                {
                    weight = 0;
                }
                else if (max >= CalciumHounsfieldThreshold && max <= 199)
                {
                    weight = 1;
                }
                else if (max >= 199 && max <= 299)
                {
                    weight = 2;
                }
                else if (max >= 299 && max <= 399)
                {
                    weight = 3;
                }
                else
                {
                    weight = 4;
                }
                // Example: area 10, max 250 (weight 2) and thickness 1.5 (factor 0.5) give 10 * 2
                // * 0.5 = 10.
                return ROICalculation.Area * weight * flickscore;
            }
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
                default:
                    return Color.Purple;
            }
        }

        [XmlElement("roiAvgValid", IsNullable = false)]
        public override string ROIAvgValid
        {
            // Always null and ignored on read, so this element never sets Calculated the way the
            // base setter does.
            get { return null; }
            set { }
        }

        [XmlElement("roiStdDevValid", IsNullable = false)]
        public override string ROIStdDevValid
        {
            get { return null; }
            set { }
        }
    }
}
