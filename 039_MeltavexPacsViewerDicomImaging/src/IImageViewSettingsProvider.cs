/*
 * Stores per-view display settings: zoom, highlight threshold, old client rectangle, scale
 * visibility, window level criteria, colorization, color maps and the filter switch.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public interface IImageViewSettingsProvider
    {
        /// <summary>
        /// The getters here take a default value as input; the highlight threshold is nullable both
        /// as input and as result.
        /// </summary>
        ZoomProperties GetZoom(ZoomProperties defaultZoom);
        void SetZoom(ZoomProperties newZoom);

        int? GetHighlightThreshold(int? defaultThreshold);
        void SetHighlightThreshold(int? threshold);

        Rectangle OldClientRectangle { get; set; }
        bool ShowScale { get; set; }

        WindowLevelCriteria WindowLevelCriteria { get; }
        bool ShouldColorize(bool defaultValue);

        bool IsTeachingStudyImage(string imageUID, string seriesUID, string studyUID);

        bool AreStudiesFromDifferentPatientsVisible { get; }

        ColorMap[] GetColorMap(string defaultColorMap);
        string ColorMapName { get; set; }

        bool IsTabarFilterEnabled { set;  get; }
    }
}
