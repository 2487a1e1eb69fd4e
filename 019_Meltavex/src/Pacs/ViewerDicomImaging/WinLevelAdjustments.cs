using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  /// <summary>
  /// A collection of known adjustments made for an image.
  /// </summary>
  public class WinLevelAdjustments
  {
    // Holds a list of all adjustments made for this image
    private List<WinLevelAdjustment> _adjustments = new List<WinLevelAdjustment>();
    public List<WinLevelAdjustment> Adjustments 
    {
      get { return this._adjustments; }
      set { this._adjustments = value; }
    }

    /// <summary>
    /// Null constructor
    /// </summary>
    public WinLevelAdjustments()
    { }

    /// <summary>
    /// Adds an adjustment, which is created to capture the reference values and adjusted values
    /// </summary>
    public void Add(String modality,
                    Int32 refWindow, Int32 refLevel,
                    Int32 adjustedWindow, Int32 adjustedLevel)
    {
      // 1. First remove any entries that are too similar
      RemoveAllSimilarAdjustments(modality, refWindow, refLevel);

      // 2. Then add a new one
      _adjustments.Add(new WinLevelAdjustment(modality, refWindow, refLevel, adjustedWindow, adjustedLevel));
    }

    /// <summary>
    /// If there was a previous similar setting we store for this image, retrieves it, so that
    /// if there is no other candidate we can use this setting as closest match.
    /// </summary>
    public WinLevelAdjustment FindClosestAdjustment(String modality, Int32 window, Int32 level)
    {
      return _adjustments.FirstOrDefault(adjustment => adjustment.IsSimilar(modality, window, level));
    }

    /// <summary>
    /// Removes all adjustments that were similar to a specific setting, so that
    /// the latest adjustment will override all previous ones, since they may
    /// have been incorrect.
    /// </summary>
    public void RemoveAllSimilarAdjustments(String modality, Int32 window, Int32 level)
    {
      // Remove all that are similar
      _adjustments.RemoveAll(adjustment => adjustment.IsSimilar(modality, window, level));
    }
  }
}
