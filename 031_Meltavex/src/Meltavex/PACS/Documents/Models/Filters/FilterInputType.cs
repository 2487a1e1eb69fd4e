namespace Meltavex.Pacs.Documents.Models.Filters
{
    /// <summary>
    /// Indicates the way in which a value for a filter property should be entered.
    /// </summary>
    public enum FilterInputType
    {
        /// <summary>
        /// Value should be entered via a textbox.
        /// </summary>
        Text,

        /// <summary>
        /// Value(s) should be entered via a SingleSelection listbox.
        /// </summary>
        SingleSelection,

        /// <summary>
        /// Value(s) should be entered via a MultiSelection listbox.
        /// </summary>
        MultiSelection,
    }
}
