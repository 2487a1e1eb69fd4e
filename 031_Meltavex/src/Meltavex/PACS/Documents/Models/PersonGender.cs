namespace Meltavex.Pacs.Documents.Models
{
    /// <summary>
    /// Gender of a patient (as meaningful for our use).
    /// </summary>
    public enum PersonGender
    {
        /// <summary>
        /// (Default) Problem detecting.
        /// </summary>
        Unknown,

        /// <summary>
        /// Male.
        /// </summary>
        Male,

        /// <summary>
        /// Female.
        /// </summary>
        Female,
    };
}
