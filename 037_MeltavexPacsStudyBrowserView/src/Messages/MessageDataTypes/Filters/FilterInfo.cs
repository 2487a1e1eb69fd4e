/*
 * Holds one filter's settings (value, visibility, width, type, index, name) plus optional custom
 * data, and turns that custom data into a tagged string and back. ToCustomString writes the custom
 * object's full type name in brackets before its own string value. FromCustomString reads that
 * name back, creates the type and lets the new object parse the rest. The custom data lives in one
 * private field, reached only through these methods.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomFilterData;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class FilterInfo
    {
        public FilterInfo()
        {
            // Defaults are hidden, 130 wide and type None; Index starts at 0 and the strings start
            // null.
            Visible = false;
            Width = 130;
            Type = StudyFilterType.None;
        }

        ICustomFilterData _customFilterData;

        public string FilterValue { get; set; }
        public bool Visible { get; set; }
        public int Width { get; set; }
        public StudyFilterType Type { get; set; }
        public int Index { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Creates a custom serialization string
        /// </summary>
        /// <returns>The custom serialization string</returns>
        public string ToCustomString()
        {
            if (_customFilterData != null)
            {
                // The output has the form "~[" + full type name + "]" + the object's string value.
                return "~[" + _customFilterData.GetType() + "]" + _customFilterData.CustomStringValue;
            }
            // With no custom data the result is an empty string, not null.
            return string.Empty;
        }

        /// <summary>
        /// Deserializes the custom data into an object
        /// </summary>
        /// <param name="customData">The custom serialization string</param>
        public string FromCustomString(string customData)
        {
            string returnValue = string.Empty;
            // Expects the "~[Type]value" form: the type name starts at index 2 and ends before the
            // first ']'. For "~[X.Y]abc", ']' is at index 5, so the name is Substring(2, 3) =
            // "X.Y" and the value passed on below is "abc". A string with no ']' gives a negative
            // length and Substring throws here, outside the try below.
            var customType = System.Type.GetType(customData.Substring(2, customData.IndexOf(']') - 2)); 

            if (customType != null)
            {
                // The type needs a public parameterless constructor. If the created object is not
                // ICustomFilterData, the field becomes null and any earlier custom data is
                // dropped.
                object customDataObj = System.Activator.CreateInstance(customType);
                _customFilterData = customDataObj as ICustomFilterData;

                if (_customFilterData != null)
                {
                    try
                    {
                        // The object's own result, such as a display label, is returned. If
                        // parsing throws, the error is dropped, the empty string is returned, and
                        // the new, possibly half-filled object stays in the field.
                        returnValue = _customFilterData.ConvertFromStringValue(customData.Substring(customData.IndexOf(']') + 1));
                    }
                    catch (System.Exception)
                    {
                        // ignore any issue with custom filters
                    }
                }
            }

            return returnValue;
        }

        public void SetCustomFilterData(ICustomFilterData customFilterData)
        {
            _customFilterData = customFilterData;
        }

        public void RemoveCustomFilterData()
        {
            _customFilterData = null;
        }

        public ICustomFilterData GetCustomFilterData()
        {
            return _customFilterData;
        }

        public FilterInfo Clone()
        {
            // Every property is copied, but the custom data object is shared by reference, so
            // changes made to it through one instance show in the other.
            var filterInfo = new FilterInfo { FilterValue = FilterValue, Index = Index, Name = Name, Type = Type, Visible = Visible, Width = Width };
            filterInfo.SetCustomFilterData(_customFilterData);
            return filterInfo;
        }

        public override string ToString()
        {
            // Width, Index and the custom data are left out of this text.
            return string.Format("Name = {0}, Type = {1}, Value = {2}, Visible = {3}", Name, Type, FilterValue,
                                 Visible);
        }
    }
}
