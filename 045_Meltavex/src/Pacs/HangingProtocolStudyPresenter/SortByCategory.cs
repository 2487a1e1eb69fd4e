using System.Linq;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    /// <summary>
    /// Enumeration of the types of sorting operations that are valid for a display
    /// set presentation group. Aside from "None" only simple sorts are acceptable.
    /// </summary>
    public enum SortByCategory
    {
        /// <summary>
        /// No sorting operation should be applied. 
        /// </summary>
        None,

        /// <summary>
        /// Sorting should be applied to images along their implicit axis section axis
        /// direction (e.g. sort images along the Z (head to toe) axis starting from the
        /// most superior or "Top" image. Sorts this way for Sagittal, and Coronal images
        /// should sort this way as well.
        /// </summary>
        AlongAxis,

        /// <summary>
        /// Provides a simple sort by counting up the time component of the acquisition
        /// timestamp that was encoded with the image.
        /// </summary>
        ByAcqTime
    }
}
