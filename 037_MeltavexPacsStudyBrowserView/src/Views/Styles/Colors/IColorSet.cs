/*
 * Describes a named color theme as a set of WPF Brush properties for foreground, background, text,
 * two data grid row brushes, grid text, the selected row and filter text. Name is read-only, while
 * each brush has a setter and can be replaced.
 */
using System.Windows.Media;

namespace Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors
{
    public interface IColorSet
    {
        string Name
        {
            get;
        }

        Brush ThemeForeGroundBrush
        {
            get;
            set;
        }

        Brush ThemeBackGroundBrush
        {
            get;
            set;
        }

        Brush ThemeTextBrush
        {
            get;
            set;
        }

        Brush ThemeDataGridRow1Brush
        {
            get;
            set;
        }

        Brush ThemeDataGridRow2Brush
        {
            get;
            set;
        }

        Brush ThemeDataGridTextBrush
        {
            get;
            set;
        }

        Brush ThemeSelectedRowBrush
        {
            get;
            set;
        }

        Brush ThemeFilterTextBrush
        {
            get;
            set;
        }
    }
}
