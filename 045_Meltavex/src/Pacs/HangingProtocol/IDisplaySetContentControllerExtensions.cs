using System;

namespace Meltavex.Pacs.HangingProtocol
{
    /// <summary>
    /// Represents a set of extension methods for the IDisplaySetContentController.
    /// </summary>
    internal static class IDisplaySetContentControllerExtensions
    {
        /// <summary>
        /// Whether the <see cref="DisplaySet.Model"/> is a series display set.
        /// </summary>
        /// <param name="obj">The IDisplaySetContentController extending this method.</param>
        /// <returns>Whether the <see cref="DisplaySet.Model"/> is a series display set.</returns>
        public static bool IsSeries(this IDisplaySetContentController obj)
        {
            var result = false;

            // True only when the display set filters on exactly one attribute and that attribute
            // is SeriesInstanceUID; any null along the chain gives false.
            if (null != obj && null != obj.DisplaySet && null != obj.DisplaySet.Model
                && null != obj.DisplaySet.Model.FilterOperationsSequence && obj.DisplaySet.Model.FilterOperationsSequence.Count == 1)
            {
                var filterOperation = obj.DisplaySet.Model.FilterOperationsSequence[0];

                if (null != filterOperation.SelectorAttribute
                    && filterOperation.SelectorAttribute.Attribute == (uint)Common.DicomData.VrDictionary.Tags.SeriesInstanceUid)
                    result = true;
            }

            return result;
        }

        /// <summary>
        /// Gets the SeriesInstanceUID from the <see cref="DisplaySet.Model"/>, if it is a series.
        /// </summary>
        /// <param name="obj">The IDisplaySetContentController extending this method.</param>
        /// <returns>The SeriesInstanceUID from the <see cref="DisplaySet.Model"/>, or null.</returns>
        public static Common.DicomData.Uid GetSeriesInstanceUID(this IDisplaySetContentController obj)
        {
            Common.DicomData.Uid result = null;

            if (obj.IsSeries())
            {
                // Takes the first filter value only; it assumes the filter holds at least one
                // value, otherwise indexing throws.
                result = new Common.DicomData.Uid(obj.DisplaySet.Model.FilterOperationsSequence[0].SelectorAttribute.AttributeValues[0].ToString());
            }

            return result;
        }

        /// <summary>
        /// Whether the <see cref="DisplaySet.Model"/> will generate content when the OpenStudies function is called.
        /// </summary>
        /// <param name="obj">The IDisplaySetContentController extending this method.</param>
        /// <returns>Whether the <see cref="DisplaySet.Model"/> will generate content when the OpenStudies function is called.</returns>
        public static bool DisplaySetDefinitionWillGenerateContent(this IDisplaySetContentController obj)
        {
            // Content is generated when unfiltered content is not allowed or when any filter
            // exists; null checks are not made here, so a missing DisplaySet or Model throws.
            return !obj.DisplaySet.Model.AllowNonFilteredContent || obj.DisplaySet.Model.FilterOperationsSequence.Count != 0;
        }
    }
}
