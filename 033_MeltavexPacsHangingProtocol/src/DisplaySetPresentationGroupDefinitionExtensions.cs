/*
 * Derives a narrower copy of a presentation group by keeping roughly the left half of its columns
 * of image boxes and stretching them across the full width. A first pass checks that every image
 * box in every display set has exactly the same width. Only then does a second pass rescale the
 * kept boxes into new display sets; otherwise the whole group is cloned unchanged.
 */
using System;
using System.Drawing;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol
{
    public static class DisplaySetPresentationGroupDefinitionExtensions
    {
        public static DisplaySetPresentationGroupDefinition SplitDisplayLayout(this DisplaySetPresentationGroupDefinition lhs)
        {
            DisplaySetPresentationGroupDefinition newDisplaySetPresentationGroupDefinition = null;
            Boolean refactorLayout = true;
            float existingWidth = -1f;
            int imageBoxesPerWidth = 0;
            foreach (DisplaySetDefinition displaySetDef in lhs.DisplaySetsSequence)
            {
                foreach (ImageBoxDefinition imageDefinition in displaySetDef.ImageBoxesSequence)
                {
                    if (existingWidth < 0)
                    {
                        existingWidth = imageDefinition.SpatialPosition.Width;
                        // Widths are treated as fractions of the full width: 0.25 gives 4 columns,
                        // and 0.3 gives 3.33, rounded to 3.
                        imageBoxesPerWidth = (int)System.Math.Round(1.0f / existingWidth , 0, MidpointRounding.AwayFromZero);
                    }
                    // This is an exact float comparison, so any difference in width sends the
                    // method to the plain clone branch.
                    if (imageDefinition.SpatialPosition.Width != existingWidth)
                    {
                        refactorLayout = false;
                        break;
                    }
                }
                if (refactorLayout == false)
                {
                    break;
                }
            }
            if (refactorLayout == true)
            {
                // Half the columns, rounded up, are kept. For width 0.25 that is 4 columns with 2
                // kept, so boxes with X below 0.5 survive and each new column is 0.5 wide. With no
                // image boxes at all the counts are 0 and nothing is kept.
                int imageBoxesIncluded = (int)System.Math.Ceiling(((float)imageBoxesPerWidth / 2.0f));
                float imageBoxesSize = existingWidth * (float)imageBoxesIncluded;
                float imageBoxesSpace = 1.0f / (float)(imageBoxesIncluded);

                // Only Number is carried over; every other group setting comes from the
                // constructor defaults.
                newDisplaySetPresentationGroupDefinition = new DisplaySetPresentationGroupDefinition
                {
                    Number = lhs.Number,
                };
                foreach (DisplaySetDefinition displaySetDef in lhs.DisplaySetsSequence)
                {
                    DisplaySetDefinition newDisplaySetDefinition = null;

                    foreach (ImageBoxDefinition imageDefinition in displaySetDef.ImageBoxesSequence)
                    {
                        if (imageDefinition.SpatialPosition.X < imageBoxesSize)
                        {
                            ImageBoxDefinition newImageDefinition = imageDefinition.Clone();
                            // Maps the old column index onto the new spacing: X 0.25 with width
                            // 0.25 becomes 1 × 0.5 = 0.5. Y and Height stay as they were.
                            float newX = imageDefinition.SpatialPosition.X / existingWidth * imageBoxesSpace;
                            newImageDefinition.SpatialPosition = new RectangleF(newX, imageDefinition.SpatialPosition.Y, imageBoxesSpace, imageDefinition.SpatialPosition.Height);
                            // With width exactly 1.0 there is one column, kept at full width, so
                            // the halving happens in the tile grid instead: 3 tile columns become
                            // 2.
                            if (existingWidth == 1.0)
                            {
                                Size tileDimensions = newImageDefinition.TileDimensions;
                                tileDimensions.Width = (int)System.Math.Ceiling(((float)tileDimensions.Width / 2.0f)); ;
                                newImageDefinition.TileDimensions = tileDimensions;
                            }
                            // A display set is copied, with its boxes cleared, only once it has a
                            // kept box. Sets whose boxes all lie further right are dropped.
                            if (newDisplaySetDefinition == null)
                            {
                                newDisplaySetDefinition = displaySetDef.Clone();
                                newDisplaySetDefinition.ImageBoxesSequence.Clear();
                                newDisplaySetPresentationGroupDefinition.DisplaySetsSequence.Add(newDisplaySetDefinition);
                            }
                            newDisplaySetDefinition.ImageBoxesSequence.Add(newImageDefinition);
                        }
                    }
                }

            }
            else
            {
                newDisplaySetPresentationGroupDefinition = lhs.Clone();
            }
            return newDisplaySetPresentationGroupDefinition;
        }


    }
}
