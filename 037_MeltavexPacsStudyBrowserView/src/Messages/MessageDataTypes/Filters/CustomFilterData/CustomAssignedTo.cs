using Meltavex.Pacs.StudyBrowserView.Resources;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomFilterData
{
    /// <summary>
    /// The custom data for a "Assigned To" filter. This class uses reflection to get the formatting
    /// of this object back to a string. 
    /// </summary>
    public class CustomAssignedTo : ICustomFilterData
    {
        public string UserName { get; set; }

        /// <summary>
        /// Gets the string value of the custom data that can be serialized
        /// </summary>
        public string CustomStringValue
        {
            // The stored value is the bare user name, so a null name reads back as an empty string
            // after a round trip.
            get { return UserName; }
        }

        /// <summary>
        /// Converts between the actual object, and a string value that can be used
        /// for serialization
        /// </summary>
        /// <param name="customData">The custom data.</param>
        public string ConvertFromStringValue(string customData)
        {
            UserName = customData;
            // Returns the localized Custom label as the display value, whatever the name.
            return Strings.Custom;
        }
    }
}
