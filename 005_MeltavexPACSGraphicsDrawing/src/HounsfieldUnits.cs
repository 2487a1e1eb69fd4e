/*
 * Holds Hounsfield-unit ranges for named tissue presets and converts between Hounsfield values,
 * normalized display floats and physical density. GetHounsfieldRange maps a preset string to one
 * of the MIN/MAX constant pairs, and a caller can pass those bounds through HounsfieldToFloat to
 * get positions in [0..1] on a 65535-step scale. FloatToHounsfield runs that scaling the other
 * way. HounsfieldToDensity looks up a piecewise-linear segment in one of two private calibration
 * tables. All state is constants or static tables, so no call order is required.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing
{
    public static class HounsfieldUnits
    {
        public const int BODY_MIN = -900;
        public const int BODY_MAX = 3000;

        public const int BONE_MIN = 220;
        public const int BONE_MAX = 3000;

        public const int CALCULUS_MIN = 100;
        public const int CALCULUS_MAX = 400;

        public const int CONTRAST_MIN = 129;
        public const int CONTRAST_MAX = 131;

        public const int LIVER_MIN = 40;
        public const int LIVER_MAX = 60;

        public const int LUNG_MIN = -899;
        public const int LUNG_MAX = -350;

        public const int WHITE_MATTER_MIN = 20;
        public const int WHITE_MATTER_MAX = 30;

        public const int GREY_MATTER_MIN = 37;
        public const int GREY_MATTER_MAX = 45;

        public const int BLOOD_MIN = 39;
        public const int BLOOD_MAX = 41;

        public const int MUSCLE_MIN = 10;
        public const int MUSCLE_MAX = 40;

        public const int KIDNEY_MIN = 29;
        public const int KIDNEY_MAX = 31;

        public const int SPINAL_FLUID_MIN = 14;
        public const int SPINAL_FLUID_MAX = 16;

        public const int WATER_MIN = -1;
        public const int WATER_MAX = 1;

        public const int FAT_MIN = -190;
        public const int FAT_MAX = -30;

        public const int AIR_MIN = -1000;
        public const int AIR_MAX = -901;

        public const int PADDING_MIN = -2000;
        public const int PADDING_MAX = -1000;

        /// <summary>
        /// Overall limits of the supported scale: MIN equals PADDING_MIN, and MAX equals BODY_MAX
        /// and BONE_MAX.
        /// </summary>
        public const int MAX = 3000;
        public const int MIN = -2000;

        /// <summary>
        /// Strings are compared with ==, which is ordinal and case-sensitive, so the text must
        /// match a Strings preset exactly. Text that matches no branch, including null, keeps the
        /// defaults set below.
        /// </summary>
        public static void GetHounsfieldRange(string text, out int min, out int max)
        {
            // The default is the padding band -2000..-1000, returned for unmatched text.
            min = MIN;
            max = PADDING_MAX;
            if(text == Strings.Bone)
            {
                min = BONE_MIN;
                max = BONE_MAX;
            } else if(text == Strings.Calculus)
            {
                min = CALCULUS_MIN;
                max = CALCULUS_MAX;
            } else if(text == Strings.Contrast)
            {
                min = CONTRAST_MIN;
                max = CONTRAST_MAX;
            } else if(text == Strings.Liver)
            {
                min = LIVER_MIN;
                max = LIVER_MAX;
            } else if(text == Strings.WhiteMatter)
            {
                min = WHITE_MATTER_MIN;
                max = WHITE_MATTER_MAX;
            } else if(text == Strings.GreyMatter)
            {
                min = GREY_MATTER_MIN;
                max = GREY_MATTER_MAX;
            } else if(text == Strings.Blood)
            {
                min = BLOOD_MIN;
                max = BLOOD_MAX;
            } else if(text == Strings.Muscle)
            {
                min = MUSCLE_MIN;
                max = MUSCLE_MAX;
            } else if(text == Strings.Kidney)
            {
                min = KIDNEY_MIN;
                max = KIDNEY_MAX;
            } else if(text == Strings.Spinalfluid)
            {
                min = SPINAL_FLUID_MIN;
                max = SPINAL_FLUID_MAX;
            } else if(text == Strings.Water)
            {
                min = WATER_MIN;
                max = WATER_MAX;
            } else if(text == Strings.Fat)
            {
                min = FAT_MIN;
                max = FAT_MAX;
            } else if(text == Strings.Padding)
            {
                // Padding reaches from -2000 up to the top of the air band, -901, which is wider
                // than the default.
                min = MIN;
                max = AIR_MAX;
            }
        }

        /// <summary>
        /// Converts Hounsfield units to a float value.
        /// </summary>
        /// <param name="h">If 'isSigned' is true, this is a signed value (use Short.MinValue to Short.MaxValue). If 
        /// 'isSigned' is false, this is an unsigned value (Use UShort.MinValue to Ushort.MaxValue). </param>
        /// <param name="isSigned"></param>
        /// <param name="rescaleSlope"></param>
        /// <param name="rescaleIntercept"></param>
        /// <returns>The closest equilevent value, 0 = min value on the display, 1 = max value on the display.</returns>
        public static float HounsfieldToFloat(int h, bool isSigned, float rescaleSlope, float rescaleIntercept)
        {
            // unsigned to sign conversion factor
            float c = isSigned ? short.MaxValue : 0;
            // do rescale to normalize to SUV GSPS tags
            float hRescaled = rescaleSlope == 0 ? h : (h - rescaleIntercept) / rescaleSlope;
            // With isSigned, the value is shifted by 32767 so that a signed short lands in
            // 0..65535 before the division. Example: signed, slope 1, intercept 0 and h 220 give
            // (220 + 32767) / 65535 ≈ 0.5034. Unsigned, slope 1, intercept -1024 and h 220 give
            // (220 + 1024) / 65535 ≈ 0.0190. A slope of 0 skips the rescale and so avoids dividing
            // by zero.
            return ((hRescaled + c) / ushort.MaxValue);
        }

        /// <summary>
        /// Converts float value back to whatever the input was to HounsfieldToFloat
        /// </summary>
        /// <param name="f"></param>
        /// <param name="isSigned"></param>
        /// <returns></returns>
        public static float FloatToHounsfield(float f, bool isSigned, float rescaleSlope, float rescaleIntercept)
        {
            // unsigned to sign conversion factor
            float c = isSigned ? -0.5f - 0.5f / ushort.MaxValue : 0;
            // For signed input c is -0.5 - 0.5/65535, so after the multiply below the net offset
            // is -32768. For example, f = 0.5 becomes -0.5 before the rescale.
            f += c;
            f *= ushort.MaxValue;

            // Applies the rescale as value * slope + intercept; a slope of 0 yields the intercept
            // alone.
            return f * rescaleSlope + rescaleIntercept;
        }

        /// <summary>
        /// Preset names in display order. Air matches no branch in GetHounsfieldRange, so it
        /// receives that method's default range of -2000..-1000.
        /// </summary>
        public static string[] TissuePresets = new string[]
        {
            Strings.Bone,
            Strings.Calculus,
            Strings.Contrast,
            Strings.Liver,
            Strings.WhiteMatter,
            Strings.GreyMatter,
            Strings.Blood,
            Strings.Muscle,
            Strings.Kidney,
            Strings.Spinalfluid,
            Strings.Water,
            Strings.Fat,
            Strings.Air
        };

        /// <summary>
        /// Takes the first segment, in table order, whose UpperLimit is at least hu and returns hu
        /// * Slope + Intercept. Beam example: hu 0 falls in the third segment and gives 0.9799; hu
        /// -950 uses the first segment and gives -950 * 0.00086 + 0.861 = 0.044. Schneider example:
        /// hu 20 gives the flat 1.03146, and hu 200 gives 200 * 0.000592 + 1.017 = 1.1354.
        /// </summary>
        public static float HounsfieldToDensity(float hu, HU2DensityConversionMethod method)
        {
            switch (method)
            {
                case HU2DensityConversionMethod.None:
                    // None is rejected with an exception rather than mapped to a default density.
                    throw new ArgumentException("No Conversion Method Selected");
                case HU2DensityConversionMethod.Beam:
                    for (int i = 0; i < _beam.Length; ++i)
                    {
                        BeamRange beam = _beam[i];
                        if (hu <= beam.UpperLimit)
                        {
                            return (float)(hu * beam.Slope + beam.Intercept);
                        }
                    }
                    // The last segment's UpperLimit is Double.MaxValue, so this line is reached
                    // only when every comparison fails, as happens for NaN.
                    return 0;
                case HU2DensityConversionMethod.Schneider:
                    for (int i = 0; i < _schneider.Length; ++i)
                    {
                        SchneiderRange schneider = _schneider[i];
                        if (hu <= schneider.UpperLimit)
                        {
                            return (float)(hu * schneider.Slope + schneider.Intercept);
                        }
                    }
                    return 0;
            }
            // Enum values with no case here return 0.
            return 0;
        }

        private struct BeamRange
        {
            public double LowerLimit;
            public double UpperLimit;
            public double Slope;
            public double Intercept;
        }

        /// <summary>
        /// Segments must stay sorted by UpperLimit, because the lookup returns the first match.
        /// </summary>
        private static BeamRange[] _beam = new BeamRange[]
        {
            new BeamRange { LowerLimit = Double.MinValue, UpperLimit = -950, Slope = 0.00086, Intercept = 0.861},
            new BeamRange { LowerLimit = -950, UpperLimit = -700, Slope = 0.001032, Intercept = 1.0244},
            new BeamRange { LowerLimit = -700, UpperLimit = 125, Slope = 0.000968485, Intercept = 0.979939394},
            new BeamRange { LowerLimit = 125, UpperLimit = Double.MaxValue, Slope = 0.0005264, Intercept = 1.0352}
        };

        private struct SchneiderRange
        {
            public double LowerLimit;
            public double UpperLimit;
            public double Slope;
            public double Intercept;
        }

        /// <summary>
        /// The third segment has slope 0, so any hu above 14 and up to 23 maps to the constant
        /// 1.03146.
        /// </summary>
        private static SchneiderRange[] _schneider = new SchneiderRange[]
        {
            new SchneiderRange { LowerLimit = Double.MinValue, UpperLimit = -98, Slope = 0.00103166, Intercept = 1.03166},
            new SchneiderRange { LowerLimit = -98, UpperLimit = 14, Slope = 0.000893, Intercept = 1.018},
            new SchneiderRange { LowerLimit = 14, UpperLimit = 23, Slope = 0, Intercept = 1.03146},
            new SchneiderRange { LowerLimit = 23, UpperLimit = 100, Slope = 0.001169, Intercept = 1.003},
            new SchneiderRange { LowerLimit = 100, UpperLimit = Double.MaxValue, Slope = 0.000592, Intercept = 1.017}
        };
    }
}
