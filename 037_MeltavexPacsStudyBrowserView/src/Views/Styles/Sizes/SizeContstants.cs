/*
 * Holds integer sizing constants for grids and filters. As const values, they are copied into each
 * assembly that uses them at compile time.
 */
namespace Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes
{
    public static class SizeContstants
    {
        public const int DefaultSize = 2;

        public const int DataGridColumnWidthIncrement = 12;

        public const int FilterWidthIncrement = 31;

        public const int FilterHeightIncrement = 4;

        public const int NewFilterWidth = 30;

        public const int MinDataGridWidth = 10;
    }
}
