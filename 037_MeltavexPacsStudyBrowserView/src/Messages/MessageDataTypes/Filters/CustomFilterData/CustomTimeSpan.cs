using System;
using Meltavex.Pacs.StudyBrowserView.Resources;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomFilterData
{
    /// <summary>
    /// The custom data for a time span. This class uses reflection to get the formatting
    /// of this object back to a string. 
    /// </summary>
    [Serializable]
    public class CustomTimeSpan : ICustomFilterData
    {
        /// <summary>
        /// Gets the string value of the custom data that can be serialized
        /// </summary>
        public string CustomStringValue
        {
            // Default DateTime formatting follows the current culture, so TryParse must read it
            // back under the same culture. Dates must not contain '~'.
            get { return StartDateTime + "~" + EndDateTime; }
        }

        /// <summary>
        /// Converts between the actual object, and a string value that can be used
        /// for serialization
        /// </summary>
        /// <param name="customData">The custom data.</param>
        public string ConvertFromStringValue(string customData)
        {
            var stringDates = customData.Split('~');
            // Both halves are parsed before the check, so the fields are overwritten even when the
            // input is rejected.
            var dt1Parsed = DateTime.TryParse(stringDates[0], out StartDateTime);
            var dt2Parsed = DateTime.TryParse(stringDates[1], out EndDateTime);

            // An extra '~' part or an unparsable date throws ArgumentException, which
            // FromCustomString swallows.
            if (stringDates.Length != 2 || !(dt1Parsed && dt2Parsed))
            {
                throw new ArgumentException("Data error! The custom data passed to this class is invalid: " + customData);
            }

            return Strings.Custom;
        }

        public DateTime StartDateTime;
        public DateTime EndDateTime;

        public CustomTimeSpan()
        {

        }

        public CustomTimeSpan(DateTime startDateTime, DateTime endDateTime)
        {
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
        }

        /// <summary>
        /// EndDateTime stays DateTime.MinValue with this constructor.
        /// </summary>
        public CustomTimeSpan(DateTime startDateTime)
        {
            StartDateTime = startDateTime;
        }
    }
}
