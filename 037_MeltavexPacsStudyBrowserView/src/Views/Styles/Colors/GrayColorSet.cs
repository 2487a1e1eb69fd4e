/*
 * Supplies a palette as a shared IColorSet singleton, built once during type initialization from
 * RGB components. Its data grid, grid text and selected-row brushes match BlueGrayColorSet. Its
 * foreground and background differ from that set and use equal red, green and blue values.
 */
using System.Windows.Media;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors
{
    public class GrayColorSet : IColorSet
    {
        public static GrayColorSet Instance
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
        private GrayColorSet()
        {
            Name = "GrayColorSet";
            // The foreground value (99) sits above the background value (75) on every channel, the
            // same ordering the other sets keep between these two brushes.
            ThemeForeGroundBrush = new SolidColorBrush {Color = Color.FromRgb(99, 99, 99)};
            ThemeBackGroundBrush = new SolidColorBrush { Color = Color.FromRgb(75, 75, 75) };
            ThemeTextBrush = new SolidColorBrush { Color = Color.FromRgb(255, 255, 255) };
            ThemeFilterTextBrush = new SolidColorBrush { Color = Color.FromRgb(255, 255, 255) };
            ThemeDataGridRow1Brush = new SolidColorBrush { Color = Color.FromRgb(104, 104, 104) };
            ThemeDataGridRow2Brush = new SolidColorBrush { Color = Color.FromRgb(123, 123, 123) };
            ThemeDataGridTextBrush = new SolidColorBrush { Color = Color.FromRgb(255, 255, 255) };
            ThemeSelectedRowBrush = new SolidColorBrush { Color = Color.FromRgb(202, 202, 202) };
        }

        /// <summary>
        /// Instance reads this field, which the runtime fills before the type is first used, so
        /// every caller gets this one object and shares its settable brushes.
        /// </summary>
        private static readonly GrayColorSet _Instance = new GrayColorSet();
        #endregion

    }
}
