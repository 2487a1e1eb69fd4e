using System.Collections.Generic;
using System.Linq;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  /// <summary>
  /// Container for the values used to determine the window and level setting of the image when the image
  /// is first displayed.
  /// </summary>
  public class WindowLevelCriteria
  {
    /// <summary>
    /// Creates a basic window level criteria object that holds values for DicomWindow and Level settings.
    /// The object can have other values such as min and max or modality information set as well.
    /// This information must be set before we can determine the window or level.
    /// </summary>
    public WindowLevelCriteria()
    {
      this.HasTechSettings = false;
      this.Modality = "CT";
      this.UseDicomValues = true;
      this.NeverUseDicom = false;
      this.AlwaysUseCalculated = false;
      this.CalculateEachImage = false;
      this.HasDicomValues = false;
      this.IsKeyImage = false;
      this.HasPreferredSettings = false;
      this.PreferredLevel = 0;
      this.PreferredWindow = 100;
      this.Adjustments = null;
      this.DicomImageWindowCenter = 0;
      this.DicomImageWindowWidth = 100;
      this.MaxPixel = int.MaxValue;
      this.MinPixel = int.MinValue;
      this.UseLevelLocationTolerance = true;
      this.LevelLocationTolerance = 0.85;
      this.CloserLevelLocationTolerance = 0.50;
      this.PreferSettingsWithinHigherToleranceRange = false;
      this.UseUpperWidthTolerance = true;
      this.MaxWidthTolerance = 2; // 2x
      this.UseLowerWidthTolerance = false;
      this.MinWidthTolerance = 0.5; // half size
    }

    /// <summary>
    /// True if we have tech settings that we should use for window and level if available
    /// </summary>
    private bool _hasTechSettings;
    public bool HasTechSettings
    {
      get { return this._hasTechSettings; }
      set { this._hasTechSettings = value; }
    }

    /// <summary>
    /// Modality type, ie: CT, SUB, CR, etc
    /// </summary>
    private string _modality;
    public string Modality 
    {
      get { return this._modality; }
      set { this._modality = value; }
    }

    /// <summary>
    /// True if we can use dicom values if image has them.
    /// </summary>
    private bool _useDicomValues;
    public bool UseDicomValues 
    {
      get { return this._useDicomValues; }
      set { this._useDicomValues = value; } 
    }

    /// <summary>
    /// True if we can never use dicom values, even if image has them.
    /// </summary>
    private bool _neverUseDicom;
    public bool NeverUseDicom 
    {
      get { return this._neverUseDicom; }
      set { this._neverUseDicom = value; }
    }

    /// <summary>
    /// True if we always use the calculated settings
    /// </summary>
    private bool _alwaysUseCalculated;
    public bool AlwaysUseCalculated 
    {
      get { return this._alwaysUseCalculated; }
      set { this._alwaysUseCalculated = value; }
    }

    /// <summary>
    /// True if the image has dicom values for window level, false otherwise.
    /// </summary>
    private bool _hasDicomValues;
    public bool HasDicomValues 
    {
      get { return this._hasDicomValues; }
      set { this._hasDicomValues = value; }
    }

    /// <summary>
    /// True if this is a KeyImage and we want to use keyimages w/l
    /// </summary>
    private bool _isKeyImage;
    public bool IsKeyImage 
    {
      get { return this._isKeyImage; }
      set { this._isKeyImage = value; }
    }

    /// <summary>
    /// True if we want to only use calculated values on each image viewed (dynamic recalculation)
    /// </summary>
    private bool _calculateEachImage;
    public bool CalculateEachImage
    {
      get { return this._calculateEachImage; }
      set { this._calculateEachImage = value; }
    }

    /// <summary>
    /// True if there is a preferred setting for window and level, false otherwise.
    /// </summary>
    public bool HasPreferredSettings { get; set; }
    
    /// <summary>
    /// The preferred window value.
    /// </summary>
    private int _preferredWindow;
    public int PreferredWindow 
    {
      get { return this._preferredWindow; }
      set { this._preferredWindow = value; }
    }

    /// <summary>
    /// The preferred level value.
    /// </summary>
    private int _preferredLevel;
    public int PreferredLevel 
    {
      get { return this._preferredLevel; }
      set { this._preferredLevel = value; }
    }

    /// <summary>
    /// List of window/level adjustments made to this image.
    /// </summary>
    private WinLevelAdjustments _adjustments;
    public WinLevelAdjustments Adjustments
    {
      get { return this._adjustments; }
      set { this._adjustments = value; }
    }

    /// <summary>
    /// The dicom window center (level) value read from the dicom image's tag 0028:1050
    /// </summary>
    private int _dicomImageWindowCenter;
    public int DicomImageWindowCenter 
    {
      get { return this._dicomImageWindowCenter; }
      set { this._dicomImageWindowCenter = value; }
    }
    
    /// <summary>
    /// The dicom window width value read from the dicom image's tag 0028:1051
    /// </summary>
    private int _dicomImageWindowWidth;
    public int DicomImageWindowWidth 
    {
      get { return this._dicomImageWindowWidth; }
      set { this._dicomImageWindowWidth = value; }
    }

    /// <summary>
    /// The calculated window value.
    /// </summary>
    private int _calculatedWindow;
    public int CalculatedWindow 
    {
      get { return this._calculatedWindow; }
      set { this._calculatedWindow = value; }
    }
    
    /// <summary>
    /// The calculated level value.
    /// </summary>
    private int _calculatedLevel;
    public int CalculatedLevel 
    {
      get { return this._calculatedLevel; }
      set { this._calculatedLevel = value; }
    }
    
    /// <summary>
    /// The min value of the pixel data
    /// </summary>
    private int _minPixel;
    public int MinPixel 
    {
      get { return this._minPixel; }
      set { this._minPixel = value; }
    }

    /// <summary>
    /// The max value of the pixel data
    /// </summary>
    private int _maxPixel;
    public int MaxPixel 
    {
      get { return this._maxPixel; }
      set { this._maxPixel = value; }
    }

    /// <summary>
    /// The tolerance used when checking if the level is within half the window width from the
    /// calculated value.  Higher values mean greater tolerance, so that more settings would pass the
    /// within tolerance test.  Default 0.85
    /// </summary>
    private double _levelLocationTolerance;
    public double LevelLocationTolerance 
    {
      get { return this._levelLocationTolerance; }
      set { this._levelLocationTolerance = value; }
    }

    /// <summary>
    /// The tolerance used to decide which setting is closer when there is no perfect match
    /// between calculated values and available settings. 
    /// </summary>
    private double _closerLevelLocationTolerance;
    public double CloserLevelLocationTolerance 
    {
      get { return this._closerLevelLocationTolerance; }
      set { this._closerLevelLocationTolerance = value; }
    }

    /// <summary>
    /// When finding a match for the supplied settings in the calculated settings, used to first look
    /// for a match within the LevelLocationTolerance.  This bool decides what to do if there's not
    /// a perfect match and the match by closest value being used is above the LevelLocationTolerance.
    /// If this is true, we will prefer the supplied settings even if they are above the LevelLocationTolerance,
    /// provided they are within half a width to either side of the calculated settings.
    /// </summary>
    public bool PreferSettingsWithinHigherToleranceRange { get; set; }

    /// <summary>
    /// True if we want to check the level lies within the level location tolerance.
    /// </summary>
    private bool _useLevelLocationTolerance;
    public bool UseLevelLocationTolerance 
    {
      get { return this._useLevelLocationTolerance; }
      set { this._useLevelLocationTolerance = value; }
    }

    /// <summary>
    /// True if we want to check we have a nice short window.
    /// </summary>
    private bool _useUpperWidthTolerance;
    public bool UseUpperWidthTolerance 
    {
      get { return this._useUpperWidthTolerance; }
      set { this._useUpperWidthTolerance = value; }
    }
    
    /// <summary>
    /// The multiple of the calculated width that the reference width can't be bigger than.
    /// </summary>
    private double _maxWidthTolerance;
    public double MaxWidthTolerance 
    {
      get { return this._maxWidthTolerance; }
      set { this._maxWidthTolerance = value; }
    }

    /// <summary>
    /// True if we want to check we don't have too small of a window
    /// </summary>
    private bool _useLowerWidthTolerance;
    public bool UseLowerWidthTolerance 
    {
      get { return this._useLowerWidthTolerance; }
      set { this._useLowerWidthTolerance = value; }
    }
    
    /// <summary>
    /// The multiple of the calculated width that the reference width can't be smaller than.
    /// </summary>
    private double _minWidthTolerance;
    public double MinWidthTolerance 
    {
      get { return this._minWidthTolerance; }
      set { this._minWidthTolerance = value; }
    }

  }
}
