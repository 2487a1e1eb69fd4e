using System;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This exception is thrown when a feature is restricted due to some reason
    /// </summary>
    public class FeatureRestrictedException : Exception
    {
        /// <summary>
        /// Gets or sets the required feature.
        /// </summary>
        /// <value>The required feature.</value>
        public string RequiredFeature { get; set; }

        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>The action.</value>
        public string Action { get; set; }

        /// <summary>
        /// Gets or sets the license.
        /// </summary>
        /// <value>The license.</value>
        public string License { get; set; }

        /// <summary>
        /// Gets or sets the referring action.
        /// </summary>
        /// <value>The referring action.</value>
        public string ReferringAction { get; set; }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName { get; set; }
    }
}
