/*
 * Holds a record of how a window and level pair was picked for one image, then renders that record
 * as a readable text report. The caller sets the flags and values on a fresh instance as it goes
 * through each choice and check, then calls ToString once the work is done. The constructor sets
 * every member to a known starting state. ToString reads that state and builds two parts: a short
 * summary of the winning source and final values, then a longer breakdown of each input, any
 * adjustment and any sanity check. Nothing is computed here; the report shows only what the caller
 * stored.
 */
using System;
using System.Text;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class WinLevelInfoData
    {
        #region Properties - Public

        /// <summary>
        /// The Used, Is, Tried and Failed flags each gate a section or line of the report, so a
        /// value stored while its flag stays false is never printed.
        /// </summary>
        public bool UsedTechSettings { get; set; }
        public bool IsKeyImage { get; set; }
        public bool UsedDicomValues { get; set; }
        public bool UseDicomValuesSetting { get; set; }
        public bool TriedDicomValues { get; set; }
        public bool UsedSavedSettings { get; set; }
        public bool IsSubtracted { get; set; }
        public bool Is8Bit { get; set; }
        public bool IsColor { get; set; }
        public bool PerformSanityCheck { get; set; }
        public bool AppliedMultipliers { get; set; }
        /// <summary>
        /// Each source keeps its own window and level pair, so one report can show all the sources
        /// that were looked at, not just the one that was used.
        /// </summary>
        public int TechWindow { get; set; }
        public int TechLevel { get; set; }
        public int KeyImageWindow { get; set; }
        public int KeyImageLevel { get; set; }
        public int DicomWindow { get; set; }
        public int DicomLevel { get; set; }
        public int SavedWindow { get; set; }
        public int SavedLevel { get; set; }
        public int CalculatedWindow { get; set; }
        public int CalculatedLevel { get; set; }
        public bool MadeAdjustment { get; set; }
        /// <summary>
        /// Starts null and is read by ToString only when MadeAdjustment is true, so the caller must
        /// set both together.
        /// </summary>
        public WinLevelAdjustment Adjustment { get; set; }
        public int AdjustmentReferenceWindow { get; set; }
        public int AdjustmentReferenceLevel { get; set; }
        public bool SanityCheckPassed { get; set; }
        public int SuppliedLowerWindowEdge { get; set; }
        public int SuppliedUpperWindowEdge { get; set; }
        public int CalculatedLowerWindowEdge { get; set; }
        public int CalculatedUpperWindowEdge { get; set; }
        public int SuppliedLevel { get; set; }
        public int NewLevel { get; set; }
        public int SuppliedWindow { get; set; }
        public int NewWindow { get; set; }
        /// <summary>
        /// Three of the four criteria are doubles while the upper width bound is an int, and
        /// ToString prints each as given by that type.
        /// </summary>
        public double SanityCheckLowerLevelCriteria { get; set; }
        public double SanityCheckUpperLevelCriteria { get; set; }
        public double SanityCheckLowerWidthCriteria { get; set; }
        public int SanityCheckUpperWidthCriteria { get; set; }
        public int FinalWindow { get; set; }
        public int FinalLevel { get; set; }
        public bool UsedCalculatedWindowLevel { get; set; }
        public bool FoundCloseMatch { get; set; }
        public bool UsedValuesClosestToCalculatedValues { get; set; }
        public bool FailedOnLevelLocationTest { get; set; }
        public bool FailedOnMaxWidthTest { get; set; }
        public bool FailedOnMinWidthTest { get; set; }
        public bool UsedLevelLocationTest { get; set; }
        public bool UsedMaxWidthTest { get; set; }
        public bool UsedMinWidthTest { get; set; }
        public bool UsedClosestValuesTests { get; set; }
        /// <summary>
        /// Printed only when UsedClosestValuesTests is set, and then only inside the sanity check
        /// section.
        /// </summary>
        public double CloserToleranceValue { get; set; }
        #endregion
      
        #region Constructor

        /// <summary>
        /// Every assignment matches the C# default for its type, with Adjustment null, so a new
        /// instance reports false for every flag and 0 for every value.
        /// </summary>
        public WinLevelInfoData()
        {
            this.UsedTechSettings = false;
            this.IsKeyImage = false;
            this.UsedDicomValues = false;
            this.UseDicomValuesSetting = false;
            this.TriedDicomValues = false;
            this.UsedSavedSettings = false;
            this.IsSubtracted = false;
            this.Is8Bit = false;
            this.IsColor = false;
            this.PerformSanityCheck = false;
            this.AppliedMultipliers = false;
            this.TechWindow = 0;
            this.TechLevel = 0;
            this.KeyImageWindow = 0;
            this.KeyImageLevel = 0;
            this.DicomWindow = 0;
            this.DicomLevel = 0;
            this.SavedWindow = 0;
            this.SavedLevel = 0;
            this.CalculatedWindow = 0;
            this.CalculatedLevel = 0;
            this.MadeAdjustment = false;
            this.Adjustment = null;
            this.AdjustmentReferenceLevel = 0;
            this.AdjustmentReferenceWindow = 0;
            this.SanityCheckPassed = false;
            this.SuppliedLowerWindowEdge = 0;
            this.SuppliedUpperWindowEdge = 0;
            this.CalculatedLowerWindowEdge = 0;
            this.CalculatedUpperWindowEdge = 0;
            this.SuppliedLevel = 0;
            this.NewLevel = 0;
            this.SuppliedWindow = 0;
            this.NewWindow = 0;
            this.SanityCheckLowerLevelCriteria = 0;
            this.SanityCheckUpperLevelCriteria = 0;
            this.SanityCheckLowerWidthCriteria = 0.0;
            this.SanityCheckUpperWidthCriteria = 0;
            this.FinalWindow = 0;
            this.FinalLevel = 0;
            this.UsedCalculatedWindowLevel = false;
            this.FoundCloseMatch = false;
            this.UsedValuesClosestToCalculatedValues = false;
            this.FailedOnLevelLocationTest = false;
            this.FailedOnMaxWidthTest = false;
            this.FailedOnMinWidthTest = false;
            this.UsedLevelLocationTest = false;
            this.UsedMaxWidthTest = false;
            this.UsedMinWidthTest = false;
            this.UsedClosestValuesTests = false;
            this.CloserToleranceValue = 0;
        }
        #endregion

        #region Methods - Public

        /// <summary>
        /// Builds the detail body first and picks the summary line along the way, then puts the
        /// summary in front, so the winning source appears before the details.
        /// </summary>
        public string ToString()
        {
            StringBuilder buff = new StringBuilder();
            // Stays empty if no source flag is set, which leaves a blank line in the summary where
            // the source name would be.
            string secondLine = "";
            
            buff.Append(string.Format("Window Level Calculation Details\r\n"));
            buff.Append(string.Format("------------------------------------\r\n"));
            buff.Append(string.Format("\r\nIs 8-bit image: {0}\r\n", this.Is8Bit));
            buff.Append(string.Format("Is color image: {0}\r\n", this.IsColor));

            buff.Append(string.Format("\r\nUsed Tech Settings:  {0}\r\n", this.UsedTechSettings));
            // Source branches run in a fixed order and each one overwrites secondLine, so the last
            // true flag names the source. With UsedTechSettings and UsedSavedSettings both true,
            // the summary reads "Used Saved Database Settings".
            if (this.UsedTechSettings)
            {
                secondLine = "Used Tech Settings";
                buff.Append(string.Format("Tech Window:  {0}   Tech Level: {1}\r\n",
                    this.TechWindow, this.TechLevel));
            }

            buff.Append(string.Format("Is Key Image:  {0}\r\n", this.IsKeyImage));
            if (this.IsKeyImage)
            {
                secondLine = "Used Key Image Settings";
                buff.Append(string.Format("Key Image Window:  {0}   Key Image Level: {1}\r\n",
                    this.KeyImageWindow, this.KeyImageLevel));
            }

            buff.Append(string.Format("Used Subtracted Window Level:  {0}\r\n", this.IsSubtracted));
            if (this.IsSubtracted)
            {
                secondLine = "Used Subtracted Image Settings";
                buff.Append(string.Format("Subtracted Window:  143   Subtracted Level: 1\r\n"));
            }

            buff.Append(string.Format("Use Dicom Values Setting:  {0}\r\n", this.UseDicomValuesSetting));
            buff.Append(string.Format("Used Dicom Values:  {0}\r\n", this.UsedDicomValues));
            // UseDicomValuesSetting above is only printed, while this flag both adds the DICOM
            // pair and claims the summary line.
            if (this.UsedDicomValues)
            {
                secondLine = "Used DICOM Window Level Settings";
                buff.Append(string.Format("Dicom Window:  {0}   Dicom Level: {1}\r\n",
                    this.DicomWindow, this.DicomLevel));
            }

            // Printed whatever the flags are, so the calculated pair can appear twice when
            // UsedCalculatedWindowLevel is also true.
            buff.Append(string.Format("Calculated Window:  {0}   Calculated Level: {1}\r\n",
                this.CalculatedWindow, this.CalculatedLevel));

            buff.Append(string.Format("\r\nMade Saved Adjustment: {0}\r\n", this.MadeAdjustment));
            // Adjustment is read here with no null check, so setting MadeAdjustment without first
            // assigning Adjustment throws a NullReferenceException at this point.
            if (this.MadeAdjustment)
            {
                secondLine = "Used Adjustment Setting";
                buff.Append(string.Format("Adjustment Criteria:\r\n"));
                buff.Append(string.Format("Level Range:  Lower {0}, Upper {1}\r\n",
                    this.Adjustment.ReferenceLevelMin, this.Adjustment.ReferenceLevelMax));
                buff.Append(string.Format("Window Range:  Lower {0}, Upper {1}\r\n",
                    this.Adjustment.ReferenceWindowMin, this.Adjustment.ReferenceWindowMax));
                // The reference pair comes from this object's own properties, while the ranges and
                // adjusted pair come from the Adjustment instance.
                buff.Append(string.Format("Adjustment Reference Values:  Window {0}, Level {1}\r\n",
                    this.AdjustmentReferenceWindow, this.AdjustmentReferenceLevel));
                buff.Append(string.Format("New Values After Adjustment:  Window {0}, Level {1}\r\n",
                    this.Adjustment.AdjustedWindow, this.Adjustment.AdjustedLevel));
            }

            buff.Append(string.Format("Used Saved Settings:  {0}\r\n", this.UsedSavedSettings));
            if (this.UsedSavedSettings)
            {
                secondLine = "Used Saved Database Settings";
                buff.Append(string.Format("Saved Window:  {0}   Saved Level: {1}\r\n",
                    this.SavedWindow, this.SavedLevel));
            }

            buff.Append(string.Format("Tried Dicom Values:  {0}\r\n", this.TriedDicomValues));
            // Unlike the other source branches, this one leaves secondLine alone, so trying DICOM
            // values never changes the summary; it repeats the DICOM pair when UsedDicomValues is
            // also true.
            if (this.TriedDicomValues)
            {
                buff.Append(string.Format("Dicom Window:  {0}   Dicom Level: {1}\r\n",
                    this.DicomWindow, this.DicomLevel));
            }

            buff.Append(string.Format("Used Calculated Window Level:  {0}\r\n", this.UsedCalculatedWindowLevel));
            if (this.UsedCalculatedWindowLevel)
            {
                secondLine = "Used Calculated Values";
                buff.Append(string.Format("Calculated Window:  {0}   Calculated Level: {1}\r\n",
                    this.CalculatedWindow, this.CalculatedLevel));
            }

            // Both match flags are always printed and neither sets the summary line.
            buff.Append(string.Format("Found Close Match in Inner Calculated Range:  {0}\r\n", this.FoundCloseMatch));
            buff.Append(string.Format("Used Closest Match From Outer Calculated Range:  {0}\r\n",
                this.UsedValuesClosestToCalculatedValues));

            buff.Append(string.Format("\r\nPerformed Sanity Check:  {0}\r\n", this.PerformSanityCheck));
            // The whole sanity check section, including the pass or fail line, is skipped unless
            // PerformSanityCheck is true, even if the result and test flags were set.
            if (this.PerformSanityCheck)
            {
                if (this.SanityCheckPassed)
                {
                    buff.Append("Sanity Check Passed.\r\n");
                }
                else
                {
                    buff.Append("Sanity Check Failed.\r\n");
                }
                // The failure lines are separate ifs, so more than one test can be listed as
                // failed under a single pass or fail line.
                if (this.FailedOnLevelLocationTest)
                {
                    buff.Append("Level Test Failed\r\n");
                }
                if (this.FailedOnMaxWidthTest)
                {
                    buff.Append("Max Width Test Failed\r\n");
                }
                if (this.FailedOnMinWidthTest)
                {
                    buff.Append("Min Width Test Failed\r\n");
                }


                // Edge and level details depend on the Used flag for each test, not on its Failed
                // flag, so a test that passed still shows its numbers.
                if (this.UsedLevelLocationTest)
                {
                    buff.Append(string.Format("Supplied Lower Edge: {0}, Supplied Upper Edge: {1}\r\n", this.SuppliedLowerWindowEdge, this.SuppliedUpperWindowEdge));
                    buff.Append(string.Format("Calculated Lower Edge: {0}, Calculated Upper Edge: {1}\r\n",
                        this.CalculatedLowerWindowEdge, this.CalculatedUpperWindowEdge));
                    buff.Append(string.Format("Supplied Level: {0}\r\n", this.SuppliedLevel));
                    // The double criteria are cast to int, which cuts toward zero, so a range of
                    // 99.7 to 1200.4 prints as 99 - 1200 and -3.5 prints as -3.
                    buff.Append(string.Format("Acceptable Level Range:  {0} - {1}\r\n",
                        (int) this.SanityCheckLowerLevelCriteria, (int) this.SanityCheckUpperLevelCriteria));
                }

                // One width block covers both width tests, so using either one prints the supplied
                // window and both bounds.
                if (this.UsedMaxWidthTest || this.UsedMinWidthTest)
                {
                    buff.Append(string.Format("Supplied Window: {0}\r\n", this.SuppliedWindow));
                    // Only the lower bound is cast; the upper bound is already an int and is
                    // printed as it is.
                    buff.Append(string.Format("Acceptable Width Range:  {0} - {1}\r\n",
                        (int) this.SanityCheckLowerWidthCriteria, this.SanityCheckUpperWidthCriteria));
                }

                if (this.UsedClosestValuesTests)
                {
                    buff.Append(string.Format("Tested for closest values using tolerance: {0}\r\n",
                        this.CloserToleranceValue));
                }
            }

            // Ends without a line break, so the returned report ends on the final values line.
            buff.Append(string.Format("\r\nFinal Values:  Window {0}, Level {1}",
                this.FinalWindow, this.FinalLevel));

            // The final pair appears twice in the result, once in the summary and once at the end
            // of the body, and both copies read the same two properties.
            return string.Format("Summary:\r\n-------------------\r\n\r\n{0}\r\n\r\nWindow = {1} Level = {2}\r\n\r\n\r\n\r\n{3}",
                secondLine, FinalWindow, FinalLevel, buff.ToString());

        }
        #endregion
    }

}
