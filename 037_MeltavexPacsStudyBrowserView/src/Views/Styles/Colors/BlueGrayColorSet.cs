/*
 * Supplies one fixed palette as a single shared IColorSet instance whose brushes are built once,
 * when the type is first used, from RGB components passed to Color.FromRgb. CurrentColors copies
 * this palette in its constructor, so it is the starting theme before any theme change message
 * arrives.
 */
using System.Windows.Media;

namespace Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors
{
    public class BlueGrayColorSet : IColorSet
    {
        public static BlueGrayColorSet Instance
        {
            get { return _Instance; }
        }
        /// <summary>
        /// Name can only be set by the private constructor, but the brush properties have public
        /// setters, so assigning one on Instance changes it for every caller that holds this shared
        /// object.
        /// </summary>
        public string Name { get; private set; }
        public Brush ThemeForeGroundBrush { get; set; }
        public Brush ThemeBackGroundBrush { get; set; }
        public Brush ThemeTextBrush { get; set; }
        public Brush ThemeDataGridRow1Brush { get; set; }
        public Brush ThemeDataGridRow2Brush { get; set; }
        public Brush ThemeDataGridTextBrush { get; set; }
        public Brush ThemeSelectedRowBrush { get; set; }
        public Brush ThemeFilterTextBrush { get; set; }

        #region Singleton Construction

        // This class implements the thread safe singleton pattern as recommended in:
        //     http://msdn.microsoft.com/en-us/library/ff650316.aspx
        // It is designed such that the main singleton instance of the class can 
        // only be accessed after it has been fully initialized.
        private BlueGrayColorSet()
        {
            Name = "BlueGrayColorSet";
            ThemeForeGroundBrush = new SolidColorBrush {Color = Color.FromRgb(92, 135, 169)};
            ThemeBackGroundBrush = new SolidColorBrush { Color = Color.FromRgb(53, 99, 130) };
            ThemeTextBrush = new SolidColorBrush { Color = Color.FromRgb(255, 255, 255) };
            ThemeFilterTextBrush = new SolidColorBrush { Color = Color.FromRgb(255, 255, 255) };
            // The two row brushes get different levels, 104 and 123 on each channel. GrayColorSet
            // uses the same row, grid text and selected-row values as this set.
            ThemeDataGridRow1Brush = new SolidColorBrush { Color = Color.FromRgb(104, 104, 104) };
            ThemeDataGridRow2Brush = new SolidColorBrush { Color = Color.FromRgb(123, 123, 123) };
            ThemeDataGridTextBrush = new SolidColorBrush { Color = Color.FromRgb(255, 255, 255) };
            ThemeSelectedRowBrush = new SolidColorBrush { Color = Color.FromRgb(202, 202, 202) };
        }

        private static readonly BlueGrayColorSet _Instance = new BlueGrayColorSet();
        #endregion

    }
}
