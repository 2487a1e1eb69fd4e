/*
 * Supplies a palette as a shared IColorSet singleton, with each brush created once, during type
 * initialization, from RGB components. It keeps the same foreground, background, text and filter
 * text colors as BlueGrayColorSet and differs only in the data grid and selected-row brushes.
 */
using System.Windows.Media;

namespace Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors
{
    public class BlueWhiteColorSet : IColorSet
    {
        public static BlueWhiteColorSet Instance
        {
            get { return _Instance; }
        }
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
        private BlueWhiteColorSet()
        {
            Name = "BlueWhiteColorSet";
            ThemeForeGroundBrush = new SolidColorBrush { Color = Color.FromRgb(92, 135, 169) };
            ThemeBackGroundBrush = new SolidColorBrush { Color = Color.FromRgb(53, 99, 130) };
            ThemeTextBrush = new SolidColorBrush { Color = Color.FromRgb(255, 255, 255) };
            ThemeFilterTextBrush = new SolidColorBrush { Color = Color.FromRgb(255, 255, 255) };
            // Row brushes here use higher channel levels (221 and 236) than the other sets, and
            // they are paired with grid text of 0,0,0 instead of the 255,255,255 used elsewhere.
            ThemeDataGridRow1Brush = new SolidColorBrush { Color = Color.FromRgb(221, 221, 221) };
            ThemeDataGridRow2Brush = new SolidColorBrush { Color = Color.FromRgb(236, 236, 236) };
            ThemeDataGridTextBrush = new SolidColorBrush { Color = Color.FromRgb(0, 0, 0) };
            ThemeSelectedRowBrush = new SolidColorBrush { Color = Color.FromRgb(164, 164, 164) };
        }

        /// <summary>
        /// Because this is a static readonly initializer, Instance returns the same fully built
        /// object on every call and never sees a partly set up palette.
        /// </summary>
        private static readonly BlueWhiteColorSet _Instance = new BlueWhiteColorSet();
        #endregion

    }
}
