/*
 * Sets window and level for images in a SceneModel by writing to the axial VolumeSettings of its
 * image loaders, then fires the scene's ChangeSignal. Values given in modality units are converted
 * with the first stack's rescale slope, intercept and sign shift into a fraction of 65535 before
 * being stored as a manual setting. The other methods only switch the preferred window/level
 * source, such as to the histogram.
 */
using System;
using System.Windows.Media;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Wrapper around DrawingContainer to allow easy control of window/level
    /// settings for images
    /// </summary>
    public class WindowLevelManager : IWindowLevel
    {
        #region Private Members

        SceneModel _scene;

        #endregion

        public bool UsePresetWindowLevel { get; set; }

        public int WindowPreset { get; set; }
        public int LevelPreset { get; set; }

        public WindowLevelManager(SceneModel scene)
        {
            _scene = scene;
            UsePresetWindowLevel = false;
        }

        public int Window { get; set; }

        public int Level { get; set; }

        public void InvertWindowLevel()
        {
        }

        public void SetWindowAndLevel(int window, int level, bool applyToAll)
        {
            // Every modality passes this filter, so the first loader that has a stack is the one
            // changed.
            Predicate<string> filter = new Predicate<string>(str => true);
            SetWindowAndLevelWithFilter(filter, window, level);
        }

        public void SetWindowAndLevelByModality(string modality, int window, int level)
        {
            // Matches modality names case-insensitively; a null or empty modality on either side
            // never matches.
            Predicate<string> filter = new Predicate<string>(str => !string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(modality) && str.ToUpper() == modality.ToUpper());
            SetWindowAndLevelWithFilter(filter, window, level);
        }

        private void SetWindowAndLevelWithFilter(Predicate<string> modalityFilter, int window, int level)
        {
            VolumeSettings vs = null;
            PixelInfo pixInfo = null;
            float window_rescaled = 1.0f;
            float level_rescaled = 0.0f;
            // The break means only the first matching loader with a stack is used; an exception
            // from a loader is swallowed and the search moves on to the next one.
            foreach (IImageLoader il in _scene.ImageLoaders)
            {
                if (il != null && modalityFilter != null && modalityFilter(il.Modality))
                {
                    try
                    {
                        if (il.Stacks.Count > 0)
                        {
                            pixInfo = il.Stacks[0].PixelInfo;
                            CalculateRescaledWindowAndLevel(window, level, pixInfo, out window_rescaled, out level_rescaled);
                            vs = _scene.GetVolumeSettingsByGuidAndFixedView(il.PresentationId, FixedView.Axial);
                            break;
                        }
                    }
                    catch (Exception) { }
                }
            }
            // When nothing matched, no settings change and no change signal is fired.
            if (vs != null)
            {
                SetManualWindowLevel(vs, window_rescaled, level_rescaled);
                _scene.ChangeSignal.Fire(null, false);
            }
        }

        private void CalculateRescaledWindowAndLevel(int window, int level, PixelInfo pixInfo, out float window_rescaled, out float level_rescaled)
        {
            float rescaleIntercept = pixInfo.RescaleIntercept;
            float rescaleSlope = pixInfo.RescaleSlope;
            int signShiftValue = (pixInfo.SignShifted) ? 32767 : 0;

            // Example: window 400, level 40, slope 1, intercept -1024, not sign-shifted gives
            // window 400/65535 ≈ 0.0061 and level (40 + 1024)/65535 ≈ 0.0162; sign-shifted data
            // adds 32767 to the level before dividing.
            window_rescaled = (((float)window) / rescaleSlope) / 65535.0f;
            level_rescaled = (((((float)level) - rescaleIntercept) / rescaleSlope) + (float)signShiftValue) / 65535.0f;
        }

        private void SetManualWindowLevel(VolumeSettings vs, float window_rescaled, float level_rescaled)
        {
            // The preferred source is switched to Manual as well as the manual values being
            // updated.
            vs.PreferredWLSource = WindowLevelSource.Manual;
            vs.UpdateWindowLevelSource(WindowLevelSource.Manual, window_rescaled, level_rescaled);
        }

        public void ApplyAutoWindowLevel()
        {
            SetWindowLevelPreferredSource(WindowLevelSource.Histogram);
        }

        private void SetWindowLevelPreferredSource(WindowLevelSource wls)
        {
            if (_scene.ImageLoaders != null)
            {
                foreach (IImageLoader il in _scene.ImageLoaders)
                {
                    // Loaders with an empty presentation id are skipped; the change signal fires
                    // once after all loaders, and not at all when ImageLoaders is null.
                    if (il != null && il.PresentationId != string.Empty)
                    {
                        _scene.GetVolumeSettingsByGuidAndFixedView(il.PresentationId, FixedView.Axial).PreferredWLSource = wls;
                    }
                }
                _scene.ChangeSignal.Fire(null, false);
            }
        }

        private void SetCTWindowLevelPreferredSource(WindowLevelSource wls)
        {
            Predicate<string> filter = new Predicate<string>(str => !string.IsNullOrEmpty(str) && str.ToUpper() == ("CT"));
            string guid = _scene.FindImageLoaderGUIDByModality(filter);
            // An empty GUID means no CT loader was found, so nothing is changed or signalled.
            if (guid != string.Empty)
            {
                SetWindowLevelPreferredSourceByGUID(guid, wls);
                _scene.ChangeSignal.Fire(null, false);
            }
        }

        private void SetWindowLevelPreferredSourceByGUID(string guid, WindowLevelSource wls)
        {
            _scene.GetVolumeSettingsByGuidAndFixedView(guid, FixedView.Axial).PreferredWLSource = wls;
        }
    }
}
