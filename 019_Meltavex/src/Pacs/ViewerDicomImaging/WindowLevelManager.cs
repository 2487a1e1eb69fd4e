using System;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  /// <summary>
  /// For determining the window and level settings based on various info like dicom settings, tech settings,
  /// preferred settings and pixel values.
  /// </summary>
  public class WindowLevelManager
  {
    /// <summary>
    /// Determines the appropriate window level taking into account the various settings
    /// held by the supplied criteria.
    /// </summary>
    public void DetermineWindowLevel(WindowLevelCriteria criteria, out WinLevelInfoData diagnosticInformation, out bool usingSuppliedValues, out int window, out int level)
    {
      usingSuppliedValues = true;
      Boolean performSanityCheckOnChosenSettings = true;

      window = criteria.CalculatedWindow;
      level = criteria.CalculatedLevel;

      // We may return this info to a controller for the client to show debug info when necessary
      diagnosticInformation = new WinLevelInfoData
        {
          CalculatedWindow = criteria.CalculatedWindow,
          CalculatedLevel = criteria.CalculatedLevel,
          UseDicomValuesSetting = criteria.UseDicomValues
        };


      // Tech settings always win
      if (criteria.HasTechSettings)
      {
        // Skip sanity check for this - even if the tech values are way out of bounds, we need to use them.
        performSanityCheckOnChosenSettings = false;

        window = criteria.DicomImageWindowWidth;
        level = criteria.DicomImageWindowCenter;

        diagnosticInformation.UsedTechSettings = true;
        diagnosticInformation.TechWindow = window;
        diagnosticInformation.TechLevel = level;
      }

      else if (criteria.IsKeyImage)
      {
        // Skip sanity check for this - even if the key image values are way out of bounds, we need to use them.
        performSanityCheckOnChosenSettings = false;

        window = criteria.DicomImageWindowWidth;
        level = criteria.DicomImageWindowCenter;

        diagnosticInformation.IsKeyImage = true;
        diagnosticInformation.KeyImageWindow = window;
        diagnosticInformation.KeyImageLevel = level;
      }

      // Subtracted images always 143/1 - unless it's a key image
      else if (criteria.Modality == "SUB")
      {
        window = 143;
        level = 1;

        diagnosticInformation.IsSubtracted = true;

        // Skip the sanity check test for subtracted images.  Bypassing bc these settings should be used over any anatomical settings
        performSanityCheckOnChosenSettings = false;
      }
      
      // Calculated wins if that's all they are permitted to get, or if we're supposed to
      // calculate it each time.
      else if (criteria.AlwaysUseCalculated == true || criteria.CalculateEachImage == true)
      {
        performSanityCheckOnChosenSettings = false;
        
        diagnosticInformation.CalculatedWindow = window = criteria.CalculatedWindow;
        diagnosticInformation.CalculatedLevel = level = criteria.CalculatedLevel;

        diagnosticInformation.UsedCalculatedWindowLevel = true;
        usingSuppliedValues = false;
      }

      
      // Dicom w/l values win if not never using - force to end of if/else statement
      else if (criteria.UseDicomValues == true && criteria.NeverUseDicom == false && criteria.HasDicomValues == true)
      {
        performSanityCheckOnChosenSettings = false;

        window = criteria.DicomImageWindowWidth;
        level = criteria.DicomImageWindowCenter;

        diagnosticInformation.UsedDicomValues = true;
        diagnosticInformation.DicomWindow = window;
        diagnosticInformation.DicomLevel = level;
      }
      else
      {
        // Have to do scoring algorithm if none of the options wins outright

        diagnosticInformation.FoundCloseMatch = false;


        // Look for close settings amongst previous saved settings first (close being within the calc tolerance)
        if (!diagnosticInformation.FoundCloseMatch && criteria.HasPreferredSettings)
        {
          diagnosticInformation.SavedWindow = criteria.PreferredWindow;
          diagnosticInformation.SavedLevel = criteria.PreferredLevel;

          window = criteria.PreferredWindow;
          level = criteria.PreferredLevel;

          TestForCloseMatch(criteria, diagnosticInformation, out usingSuppliedValues, ref window, ref level);

          if (diagnosticInformation.SanityCheckPassed)
          {
            performSanityCheckOnChosenSettings = false;
            diagnosticInformation.UsedSavedSettings = true;
          }
        }


        // Look for close settings amongst dicom settings (close being within the calc tolerance)
        if (!diagnosticInformation.FoundCloseMatch && criteria.HasDicomValues && !criteria.NeverUseDicom)
        {
          diagnosticInformation.TriedDicomValues = true;
          diagnosticInformation.DicomWindow = criteria.DicomImageWindowWidth;
          diagnosticInformation.DicomLevel = criteria.DicomImageWindowCenter;

          window = criteria.DicomImageWindowWidth;
          level = criteria.DicomImageWindowCenter;
          TestForCloseMatch(criteria, diagnosticInformation, out usingSuppliedValues, ref window, ref level);

          if (diagnosticInformation.SanityCheckPassed)
          {
            performSanityCheckOnChosenSettings = false;
            diagnosticInformation.UsedDicomValues = true;
          }
        }

        
        // None found within tolerance, so we find closest match amongst the sets available: iw / dicom / calculated
        if (!diagnosticInformation.FoundCloseMatch)
        {
          if (!criteria.HasPreferredSettings)
          {
            // There are no other settings left, so automatically use calculated - no tests necessary
            window = criteria.CalculatedWindow;
            level = criteria.CalculatedLevel;
            diagnosticInformation.UsedCalculatedWindowLevel = true;

            performSanityCheckOnChosenSettings = false;
            usingSuppliedValues = false;
          }
          else
          {
            diagnosticInformation.UsedValuesClosestToCalculatedValues = true;

            int distanceFromSavedToCalc = criteria.HasPreferredSettings ? Math.Abs(diagnosticInformation.SavedLevel - diagnosticInformation.CalculatedLevel) + Math.Abs(diagnosticInformation.SavedWindow - diagnosticInformation.CalculatedWindow) : Int32.MaxValue;
            int distanceFromDicomToCalc = (criteria.HasDicomValues && !criteria.NeverUseDicom) ? Math.Abs(diagnosticInformation.DicomLevel - diagnosticInformation.CalculatedLevel) + Math.Abs(diagnosticInformation.DicomWindow - diagnosticInformation.CalculatedWindow) : Int32.MaxValue;

            if (distanceFromSavedToCalc <= distanceFromDicomToCalc)
            {
              window = diagnosticInformation.SavedWindow;
              level = diagnosticInformation.SavedLevel;
              diagnosticInformation.UsedSavedSettings = true;
            }
            else
            {
              window = diagnosticInformation.DicomWindow;
              level = diagnosticInformation.DicomLevel;
              diagnosticInformation.UsedDicomValues = true;
            }
          }
        }
      }
      

      // Sanity check tests are skipped on subtracted images since they should always be displayed at 143/1.
      if (performSanityCheckOnChosenSettings)
      {
        // Must be as close as possible to the calculated settings calculated off the image
        PerformSanityCheckOnWindowLevelValues(criteria, out usingSuppliedValues, diagnosticInformation, ref window, ref level);
      }
      
      // Store the Final Values so they can be seen in diagnostic info
      diagnosticInformation.FinalWindow = window;
      diagnosticInformation.FinalLevel = level;
    }

    /// <summary>
    /// Surround a set of window and level tests with a common pattern
    /// </summary>
    private void TestForCloseMatch(WindowLevelCriteria criteria, WinLevelInfoData diagnosticInformation, out bool usingSuppliedValues, ref int window, ref int level)
    {
      PerformSanityCheckOnWindowLevelValues(criteria, out usingSuppliedValues, diagnosticInformation, ref window, ref level, criteria.PreferSettingsWithinHigherToleranceRange);
      if (diagnosticInformation.SanityCheckPassed)
      {
        diagnosticInformation.FoundCloseMatch = true;
      }
    }

    /// <summary>
    /// Performs the sanity check, by comparing the supplied settings with the calculated settings.
    /// </summary>
    public void PerformSanityCheckOnWindowLevelValues(WindowLevelCriteria criteria, out Boolean usingSuppliedValues, WinLevelInfoData info, ref int window, ref int level, Boolean useCloserTolerance = false)
    {
      info.PerformSanityCheck = true;
      usingSuppliedValues = true;

      int suppliedWindow = window;
      int suppliedLevel = level;

      int calculatedWindow = criteria.CalculatedWindow;
      int calculatedLevel = criteria.CalculatedLevel;
      
      info.CalculatedLowerWindowEdge = calculatedLevel - (calculatedWindow / 2);
      info.CalculatedUpperWindowEdge = calculatedLevel + (calculatedWindow / 2);
      info.SuppliedLowerWindowEdge = suppliedLevel - (suppliedWindow / 2);
      info.SuppliedUpperWindowEdge = suppliedLevel + (suppliedWindow / 2);


      // LEVEL LOCATION = calculated level +/- (tolerance values x 1/2 calculated window width)
      Double tolerance = useCloserTolerance ? criteria.CloserLevelLocationTolerance : criteria.LevelLocationTolerance;
      Double minmaxTolerance = calculatedWindow * (tolerance / 2);

      Double minLevelCriteria = calculatedLevel - minmaxTolerance;
      Double maxLevelCriteria = calculatedLevel + minmaxTolerance;

      Boolean performAdjustments = false;

      info.SanityCheckPassed = true;
      info.UsedClosestValuesTests = useCloserTolerance;

      // Level Location Test
      if (criteria.UseLevelLocationTolerance)
      {
        info.UsedLevelLocationTest = true;

        if (suppliedLevel > maxLevelCriteria ||
            suppliedLevel < minLevelCriteria)
        {
          performAdjustments = true;
          info.FailedOnLevelLocationTest = true;
        }
      }

      // Max Width Test
      Double maxWidthCriteria = criteria.MaxWidthTolerance * calculatedWindow;
      if (criteria.UseUpperWidthTolerance)
      {
        info.UsedMaxWidthTest = true;

        if (suppliedWindow > maxWidthCriteria)
        {
          performAdjustments = true;
          info.FailedOnMaxWidthTest = true;
        }
      }

      // Mini Width Test
      Double minWidthCriteria = criteria.MinWidthTolerance * calculatedWindow;
      if (criteria.UseLowerWidthTolerance)
      {
        info.UsedMinWidthTest = true;

        if (suppliedWindow < minWidthCriteria)
        {
          performAdjustments = true;
          info.FailedOnMinWidthTest = true;
        }
      }

      // If out of bounds, do the adjustments
      if (performAdjustments)
      {
        level = calculatedLevel;
        window = calculatedWindow;
        usingSuppliedValues = false;
        info.SanityCheckPassed = false;
        info.NewLevel = calculatedLevel;
        info.NewWindow = calculatedWindow;

        // Make sure info reflects what was actually used
        info.UsedCalculatedWindowLevel = true;
        info.UsedDicomValues = false;
        info.UsedSavedSettings = false;

        info.MadeAdjustment = false;
      }

      // Store Final Values
      info.SuppliedLevel = suppliedLevel;
      info.SuppliedWindow = suppliedWindow;
      info.SanityCheckLowerLevelCriteria = minLevelCriteria;
      info.SanityCheckUpperLevelCriteria = maxLevelCriteria;
      info.SanityCheckLowerWidthCriteria = minWidthCriteria;
      info.SanityCheckUpperWidthCriteria = (int) maxWidthCriteria;
    }


    /// <summary>
    /// Calculate the expected window and level using a median and range.  This can be used in this class or
    /// its helpers to check against dicom values, or in a future version if dicom tag values are not present.
    /// </summary>
    /// <param name="histogram"></param>
    /// <param name="rescaleSlope"></param>
    /// <param name="rescaleIntercept"></param>
    /// <param name="window"></param>
    /// <param name="level"></param>
    public static void CalculateWindowLevelFromMedianAndRange(IHistogram histogram, Single rescaleSlope, Single rescaleIntercept, out Int32 window, out Int32 level)
    {
      // Using Median / Range
      IHistogram filteredHistogram = histogram.FilterOutliers();
      level = (Int32)(filteredHistogram.Median * rescaleSlope + rescaleIntercept);
      window = (Int32)(filteredHistogram.Range * rescaleSlope);
    }
  }
}
