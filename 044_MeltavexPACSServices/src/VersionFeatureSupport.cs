/*
 * Maps each known feature to the lowest server version that offers it, and answers whether a given
 * version supports a feature. The table is filled once in the static constructor and only read
 * afterwards. Features absent from the table are always reported as unsupported.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Services
{
    public static class VersionFeatureSupport
    {

        private static readonly Dictionary<FeatureListEnum, Version> _FeatureVersionDictionary;

        static VersionFeatureSupport()
        {
            _FeatureVersionDictionary = new Dictionary<FeatureListEnum, Version>();

            _FeatureVersionDictionary[FeatureListEnum.UpdateDicomDetailsInStudyTable] = new Version(8, 1, 9);

            _FeatureVersionDictionary[FeatureListEnum.RemoveDicomLabel] = new Version(8, 1, 9);

            _FeatureVersionDictionary[FeatureListEnum.GetPartialPreferences] = new Version(8, 1, 9);

            _FeatureVersionDictionary[FeatureListEnum.InprogressTeachingFiles] = new Version(8, 2, 1);

            _FeatureVersionDictionary[FeatureListEnum.LimitedPatientGroups] = new Version(8, 2, 1);

            _FeatureVersionDictionary[FeatureListEnum.SimplifiedFacilitiesInterface] = new Version(8, 2, 1);
            _FeatureVersionDictionary[FeatureListEnum.SavePreferencePermission] = new Version(8, 2, 1);
            _FeatureVersionDictionary[FeatureListEnum.AnonymizationServices] = new Version(8, 2, 1);

            _FeatureVersionDictionary[FeatureListEnum.PreferenceBackup] = new Version(8, 2, 2);
            
            _FeatureVersionDictionary[FeatureListEnum.PreferenceSaveAllAtOnce] = new Version(8, 2, 4);
            _FeatureVersionDictionary[FeatureListEnum.PreferenceGetLastUpdate] = new Version(8, 2, 4);
            _FeatureVersionDictionary[FeatureListEnum.PreliminaryReports] = new Version(8, 2, 7);
            _FeatureVersionDictionary[FeatureListEnum.CustomPreliminaryResults] = new Version(8, 2, 8);
            _FeatureVersionDictionary[FeatureListEnum.CalibrationOverride] = new Version(8, 2, 8);
        }

        /// <summary>
        /// Compares the major, then the minor, then the build number of version against the table
        /// entry; the revision is ignored. A null version throws when the feature is listed.
        /// </summary>
        public static bool SupportsFeature(FeatureListEnum featureType, Version version)
        {
            if (_FeatureVersionDictionary.ContainsKey(featureType))
            {
                Version v1 = _FeatureVersionDictionary[featureType];
                // Build 0 counts as any build. For a feature listed at 8.2.4, version 8.2.0
                // passes, 8.2.3 fails, 8.2.5 passes, and 8.3 passes through the minor check. A
                // two-part version such as 8.2 has Build -1 and fails the same-minor test.
                if (version.Major > v1.Major || ((version.Major == v1.Major) && version.Minor > v1.Minor) || ((version.Major == v1.Major) && (version.Minor == v1.Minor) && (version.Build >= v1.Build || version.Build == 0)))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
