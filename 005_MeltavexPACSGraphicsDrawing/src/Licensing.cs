using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Static class that holds information about the licensed features
    /// of the PACS software.
    /// </summary>
    public static class Licensing
    {
        /// <summary>
        /// Initializes the licensing class.
        /// Default version is release version.
        /// </summary>
        static Licensing()
        {
            //set the default quality
            AllowedQuality = CodeQuality.Release;
        }

        /// <summary>
        /// Stores all features licensed in this build.
        /// </summary>
        public static LicensedFeature LicensedFeatures { get; set; }

        /// <summary>
        /// Allowed quality for the code.
        /// </summary>
        public static CodeQuality AllowedQuality { get; set; }

        /// <summary>
        /// Gets a value indicating whether code debugging is allowed.
        /// </summary>
        public static bool IsDebug
        {
            // The quality levels are compared by their numeric order. A lower value allows more,
            // so Debug implies Beta as well.
            get { return AllowedQuality <= CodeQuality.Debug; }
        }

        /// <summary>
        /// Gets a value indicating whether code beta testing is allowed.
        /// </summary>
        public static bool IsBeta
        {
            get { return AllowedQuality <= CodeQuality.Beta; }
        }

        /// <summary>
        /// Determines whether the specified features are licensed.
        /// </summary>
        /// <param name="feature">Licensed features.</param>
        /// <returns>
        ///     <c>true</c> if the specified <see cref="Meltavex.PACS.Graphics.Drawing.LicensedFeature"/> is licensed; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsLicensed(LicensedFeature feature)
        {
            // The check succeeds if any of the flags in feature is licensed, not only when all of
            // them are. Passing a combined mask therefore acts as an OR.
            return ((LicensedFeatures & feature) != 0);
        }

        /// <summary>
        /// check if the specified fixed view is licensed.
        /// </summary>
        /// <param name="fixedView">The fixed view.</param>
        /// <returns></returns>
        internal static bool IsLicensed(FixedView fixedView)
        {
            // Reset is always allowed. LicensedFeature.All as the exact value grants every view,
            // even one not named in this check.
            bool allowed = (fixedView == FixedView.Reset) ||
                ((fixedView & FixedView.GroupMprAny) != 0 && IsLicensed(LicensedFeature.MPR)) ||
                (fixedView == FixedView.ThreeD && IsLicensed(LicensedFeature.ThreeD)) ||
                ((fixedView == FixedView.Panorama || fixedView == FixedView.Endoscopic) && IsLicensed(LicensedFeature.Endoscopic)) ||
                ((fixedView == FixedView.CrossCurve || fixedView == FixedView.CurvedMPR) && IsLicensed(LicensedFeature.Vessels)) ||
                (LicensedFeatures == LicensedFeature.All);
            return allowed;
        }

        /// <summary>
        /// Checks if the blending technique is licensed.
        /// </summary>
        /// <param name="blend">The blend.</param>
        /// <returns></returns>
        internal static bool IsLicensed(BlendingTechnique blend)
        {
            // isLicensedSlab is true if either MPR or Fusion is licensed, because IsLicensed
            // treats a combined mask as OR.
            bool isLicensedSlab = IsLicensed(LicensedFeature.MPR  | LicensedFeature.Fusion);
            bool isLicensedVol = IsLicensed(LicensedFeature.ThreeD | LicensedFeature.Endoscopic);

            if (blend == BlendingTechnique.Text
                || blend == BlendingTechnique.Average
                || blend == BlendingTechnique.Max
                || blend == BlendingTechnique.Min)
            {
                return isLicensedSlab;
            }
            if (blend == BlendingTechnique.VR)
            {
                return isLicensedVol;
            }
            // Any other blending technique is reported as unlicensed.
            return false;
        }
    }
}
