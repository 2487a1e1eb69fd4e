using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Encapsulation of parameters used for the auto-apply window and level function.
    /// </summary>
    public class AutoWinLevelParams
    {
        /// <summary>
        /// Keyed by modality string with case-sensitive default comparison, so "ct" and "CT" are
        /// separate entries; one Params per modality, the last added wins.
        /// </summary>
        private Dictionary<string, Params> modalityParams = new Dictionary<string, Params>();

        public AutoWinLevelParams()
        {
            AddDefaultParams();
        }

        public Params[] Preferences
        {
            get
            {
                // Returns a fresh array, so callers can reorder or replace it without touching the
                // dictionary; element objects are shared, though.
                Params[] keys = new Params[modalityParams.Count];
                modalityParams.Values.CopyTo(keys, 0);
                return keys;
            }
            set
            {
                // An empty array leaves the current entries untouched rather than clearing them.
                if (value.Length > 0)
                {
                    modalityParams.Clear();
                    foreach (Params param in value)
                    {
                        // Entries with a null Modality are dropped, since a null dictionary key
                        // would throw.
                        if (param.Modality != null)
                        {
                            modalityParams[param.Modality] = param;
                        }
                    }
                }

                // Guarantees at least the built-in presets after any assignment, e.g. when every
                // supplied entry had a null Modality.
                if (modalityParams.Count < 1)
                {
                    AddDefaultParams();
                }
            }
        }

        public Params LookupParamsByModality(string modality)
        {
            // Null, empty or unknown modality yields null rather than throwing; callers must
            // handle a null result.
            if (String.IsNullOrEmpty(modality) || !modalityParams.ContainsKey(modality))
                return null;

            return modalityParams[modality];
        }

        public void SetParams(Params p)
        {
            // Replaces any existing entry for the same modality; a null Modality throws
            // ArgumentNullException.
            modalityParams[p.Modality] = p;
        }

        private void AddDefaultParams()
        {
            // These calls leave alwaysUseCalculated at its constructor default of true, unlike the
            // field initializer of false.
            modalityParams["MR"] = new Params("MR", 3.0f, 1.0f, Int32.MinValue, Int32.MaxValue, false);
            // CT is the only preset that narrows the pixel range, here to -300..300; the others
            // accept the whole int range.
            modalityParams["CT"] = new Params("CT", 1.0f, 1.0f, -300, 300, true);
            modalityParams["CR"] = new Params("CR", 1.0f, 1.0f, Int32.MinValue, Int32.MaxValue, true);
            modalityParams["DX"] = new Params("DX", 1.0f, 1.0f, Int32.MinValue, Int32.MaxValue, true);
            modalityParams["US"] = new Params("US", 1.0f, 1.0f, Int32.MinValue, Int32.MaxValue, true);
            modalityParams["SC"] = new Params("SC", 1.0f, 1.5f, Int32.MinValue, Int32.MaxValue, false);
            modalityParams["NM"] = new Params("NM", 1.0f, 1.5f, Int32.MinValue, Int32.MaxValue, false);
            // SUB scales window down to 0.7 and level up by 12.
            modalityParams["SUB"] = new Params("SUB", 0.7f, 12.0f, Int32.MinValue, Int32.MaxValue, false);
        }

        // Class to encapsulate parameters used for the auto-apply window and level function.
        public class Params
        {
            public String Modality = "";

            // Multipliers
            public float WindowMultiplier = 1.0f;
            public float LevelMultiplier = 1.0f;

            // Valid pixel range
            public int MinPixel = Int32.MinValue;
            public int MaxPixel = Int32.MaxValue;

            // How to decide window/level
            public bool UseDICOMValues = true;      // Always use embedded values if available
            public bool NeverUseDICOMValues = false;// Never use embedded values
            public bool AlwaysUseCalculated = false;// Always use calculated, regardless of embedded

            // Decision logic
            public bool PerImage = false;           // Use different values for each image
            public double LevelTolerance = 0.85;    // Percent of study images that must agree
            public double CloserLevelTolerance = 0.5; // Percent of images (closer than LevelTolerance) sufficient to force agreement
            /// <summary>
            /// Example per the formula here: with max 1000 and user 820, (1000 - 820) / 90 = 2.0,
            /// equal to the default.
            /// </summary>
            public double MaxWidthTolerance = 2.0;  // Inverse of percent of max image width ((max - user)/90) that determines lower level tolerance
            public double MinWidthTolerance = 0.5;  // Percent of min image width ((user - min)/10) required to force agreement
            public bool UseLocationTest = true;     // Treat similar location the same
            public bool UseMaxWidthTest = true;     // Treat similar max width the same
            public bool UseMinWidthTest = false;    // Treat similar min width the same
            public bool PreferCloserValues = false; // Prefer more representative values over a minority vote
            public bool CalculateEachImage = false; // Calculate window and level for every image if all tests fail

            public Params() { }

            /// <summary>
            /// Optional arguments mirror the field initializers except alwaysUseCalculated, which
            /// defaults to true here.
            /// </summary>
            public Params(String modality, float windowMultiplier, float levelMultiplier, int minPixel, int maxPixel, bool useDicomValues,
                bool perImage = false, double levelTolerance = 0.85, double closeLevelTolerance = 0.50, double maxWidthTolerance = 2.0, double minWidthTolerance = 0.50,
                bool useLocationTest = true, bool useMaxWidthTest = true, bool useMinWidthTest = false, bool preferCloserValues = false, bool calculateEachImage = false,
                bool neverUseDicom = false, bool alwaysUseCalculated = true)
            {
                Modality = modality;
                WindowMultiplier = windowMultiplier;
                LevelMultiplier = levelMultiplier;
                MinPixel = minPixel;
                MaxPixel = maxPixel;
                UseDICOMValues = useDicomValues;
                PerImage = perImage;
                LevelTolerance = levelTolerance;
                CloserLevelTolerance = closeLevelTolerance;
                MaxWidthTolerance = maxWidthTolerance;
                MinWidthTolerance = minWidthTolerance;
                UseLocationTest = useLocationTest;
                UseMaxWidthTest = useMaxWidthTest;
                UseMinWidthTest = useMinWidthTest;
                PreferCloserValues = preferCloserValues;
                CalculateEachImage = calculateEachImage;
                NeverUseDICOMValues = neverUseDicom;
                AlwaysUseCalculated = alwaysUseCalculated;
            }
        }
    }
}
