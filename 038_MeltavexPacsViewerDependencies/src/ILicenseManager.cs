namespace Meltavex.Pacs.ViewerDependencies
{
    public interface ILicenseManager
    {
        /// <summary>
        /// Edition and Name describe the license, not the product.
        /// </summary>
        string Edition { get; }

        string Name { get; }

        /// <summary>
        /// Verify the existence and validity of a license.
        /// </summary>
        void ValidateLicense();

        /// <summary>
        /// Verify if the specified feature is licensed.
        /// </summary>
        /// <param name="feature">The feature to check in the license.</param>
        bool IsAuthorized<T>(T feature);
    }
}
