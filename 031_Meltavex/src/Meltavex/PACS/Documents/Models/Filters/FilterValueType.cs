namespace Meltavex.Pacs.Documents.Models.Filters
{
    /// <summary>
    /// Indicates the location where the values for a filter property should
    /// be loaded.
    /// </summary>
    public enum FilterValueType
    {
        /// <summary>
        /// Values for the filter property cannot be determined.
        /// </summary>
        Unknown,

        /// <summary>
        /// Values for the filter property are dynamically determined from the
        /// datasource.
        /// </summary>
        Dynamic,

        /// <summary>
        /// Values for the filter properties are statically defined.
        /// </summary>
        Static,

        /// <summary>
        /// Values for the filter property are collected from the user.
        /// </summary>
        User,
    }
}
