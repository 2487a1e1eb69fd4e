/*
 * Supplies a palette as a shared IColorSet singleton, built once during type initialization from
 * RGB components. It is the only set whose text and filter text brushes are 0,0,0. Its grid row
 * and grid text values match BlueGrayColorSet and GrayColorSet, and its selected-row value matches
 * BlueWhiteColorSet.
 */
using System.Windows.Media;

namespace Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors
{
    public class PinkColorSet : IColorSet
    {
        public static PinkColorSet Instance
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
        private PinkColorSet()
        {
            Name = "PinkColorSet";
            ThemeForeGroundBrush = new SolidColorBrush { Color = Color.FromRgb(236, 173, 192) };
            ThemeBackGroundBrush = new SolidColorBrush { Color = Color.FromRgb(200, 139, 157) };
            // ThemeTextBrush and ThemeFilterTextBrush are separate SolidColorBrush objects with
            // equal colors, so replacing one of them on Instance leaves the other as it was.
            ThemeTextBrush = new SolidColorBrush { Color = Color.FromRgb(0, 0, 0) };
            ThemeFilterTextBrush = new SolidColorBrush { Color = Color.FromRgb(0, 0, 0) };
            ThemeDataGridRow1Brush = new SolidColorBrush { Color = Color.FromRgb(104, 104, 104) };
            ThemeDataGridRow2Brush = new SolidColorBrush { Color = Color.FromRgb(123, 123, 123) };
            ThemeDataGridTextBrush = new SolidColorBrush { Color = Color.FromRgb(255, 255, 255) };
            ThemeSelectedRowBrush = new SolidColorBrush { Color = Color.FromRgb(164, 164, 164) };
        }

        private static readonly PinkColorSet _Instance = new PinkColorSet();
        #endregion

    }
}
