/*
 * Keeps volume settings per id in three separate stores. One serves 3D views, one is shared by
 * endoscopic and panorama views, and one serves MPR views and any other view. A lookup creates the
 * matching default settings on first request and returns the stored instance itself, so callers
 * edit it in place. The same id in different stores has unrelated settings. Each store is accessed
 * under a lock on its dictionary, except the Is*Set checks, which read without locking.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class VolumeSettingsContainer:DisposableBase
    {
        #region Instance Members

        private Dictionary<string,VolumeSettings> _MPRvolSettings = new Dictionary<string, VolumeSettings>();
        private Dictionary<string, VolumeSettings> _3DvolSettings = new Dictionary<string, VolumeSettings>();        
        private Dictionary<string, VolumeSettings> _endovolSettings = new Dictionary<string, VolumeSettings>();

        #endregion

        #region Public Methods

        public bool Is3DSet(string id)
        {
            // Reports whether settings exist without creating defaults, unlike
            // GetVolumeSettingsByGuidAndFixedView.
            return _3DvolSettings.ContainsKey(id);
        }

        public bool IsMPRSet(string id)
        {
            return _MPRvolSettings.ContainsKey(id);
        }

        public bool IsEndoSet(string id)
        {
            return _endovolSettings.ContainsKey(id);
        }

        public VolumeSettings GetVolumeSettingsByGuidAndFixedView(string id, FixedView fixedview)
        {
            switch (fixedview)
            {
                case FixedView.ThreeD:
                    // The lock covers the check, the insert and the read, so two callers asking
                    // for a new id get the same default instance.
                    lock (_3DvolSettings)
                    {
                        if (!_3DvolSettings.ContainsKey(id))
                        {
                            VolumeSettings newSetting = VolumeSettings.GetDefault3D();
                            _3DvolSettings.Add(id, newSetting);
                        }
                        return _3DvolSettings[id];
                    }
                case FixedView.Endoscopic:
                // Endoscopic and panorama views share one store, so an id gets the same settings
                // in both.
                case FixedView.Panorama:
                    lock (_endovolSettings)
                    {
                        if (!_endovolSettings.ContainsKey(id))
                        {
                            VolumeSettings newSetting = VolumeSettings.GetDefaultEndoscopic();
                            _endovolSettings.Add(id, newSetting);
                        }
                        return _endovolSettings[id];
                    }
                case FixedView.Axial:
                case FixedView.Coronal:
                case FixedView.Sagittal:
                case FixedView.ThreeDMIP:
                // Any view value not listed above falls here and uses the MPR store with MPR
                // defaults.
                default:
                    lock (_MPRvolSettings)
                    {
                        if (!_MPRvolSettings.ContainsKey(id))
                        {
                            VolumeSettings newSetting = VolumeSettings.GetDefaultMpr();
                            _MPRvolSettings.Add(id, newSetting);
                        }
                        return _MPRvolSettings[id];
                    }
            }
        }

        public void SetVolumeSettingsByGuidAndFixedView(string id, FixedView fixedview, VolumeSettings settings)
        {
            switch (fixedview)
            {
                case FixedView.ThreeD:
                    lock (_3DvolSettings)
                    {
                        // Overwrites or adds. A null settings value is stored too, and later
                        // lookups return it because the key exists.
                        _3DvolSettings[id] = settings;
                    }
                    break;
                case FixedView.Endoscopic:
                case FixedView.Panorama:
                    lock (_endovolSettings)
                    {
                        _endovolSettings[id] = settings;
                    }
                    break;
                case FixedView.Axial:
                case FixedView.Coronal:
                case FixedView.Sagittal:
                case FixedView.ThreeDMIP:
                default:
                    lock (_MPRvolSettings)
                    {
                        _MPRvolSettings[id] = settings;
                    }
                    break;
            }
        }


        #endregion
    }
}
