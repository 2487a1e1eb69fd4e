using System;
using System.Linq;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  /// <summary>
  /// Captures info about an adjustment made by a user to a specific image.
  /// Used to see if further adjustments need to be made.
  /// </summary>
  public class WinLevelAdjustment
  {
    /// <summary>
    /// The modality, ie: CT, CR, etc
    /// </summary>
    public String Modality { get; set; }

    /// <summary>
    /// The window value that determines a match (used with min / max)
    /// </summary>
    public Int32 ReferenceWindowMin { get; set; }

    /// <summary>
    /// The max window value that determines a match (given from original image's values)
    /// </summary>
    public Int32 ReferenceWindowMax { get; set; }
    
    /// <summary>
    /// The level value that determines a match (used with min / max)
    /// </summary>
    public Int32 ReferenceLevelMin { get; set; }
    
    /// <summary>
    /// Max level value that determines a match (given from original image's values)
    /// </summary>
    public Int32 ReferenceLevelMax { get; set; }
    
    /// <summary>
    /// The window value the user chose for this image
    /// </summary>
    public Int32 AdjustedWindow { get; set; }
    
    /// <summary>
    /// The level value the user chose for this image
    /// </summary>
    public Int32 AdjustedLevel { get; set; }


    /// <summary>
    /// Null object they must set properties on (for serialization)
    /// </summary>
    public WinLevelAdjustment()
    { }

    /// <summary>
    /// Creates a new one of these objects, setting reference values.
    /// </summary>
    public WinLevelAdjustment(String modality, Int32 referenceWindow, Int32 referenceLevel, Int32 adjustedWindow, Int32 adjustedLevel)
    {
      this.Modality = modality;

      this.ReferenceWindowMin = referenceWindow - 10;
      this.ReferenceWindowMax = referenceWindow + 10;
      this.ReferenceLevelMin = referenceLevel - 10;
      this.ReferenceLevelMax = referenceLevel + 10;

      this.AdjustedWindow = adjustedWindow;
      this.AdjustedLevel = adjustedLevel;
    }

    /// <summary>
    /// Test to see if this adjustment is similar to the given modality, window and level
    /// so we know when we can reapply
    /// </summary>
    public Boolean IsSimilar(String modality, Int32 window, Int32 level)
    {
      if (modality != this.Modality) return false;

      Boolean leveLWithin = level > this.ReferenceLevelMin && level < this.ReferenceLevelMax;
      Boolean widthWithin = window > this.ReferenceWindowMin && window < this.ReferenceWindowMax;
      
      return (leveLWithin && widthWithin);
    }

  }
}
