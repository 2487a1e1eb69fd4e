/*
 * A singleton IColorSet whose brushes are created once in the private constructor and reached only
 * through Instance. The foreground and background brushes are a pair of related colors: foreground
 * (116, 127, 176) has lower values on every channel than background (147, 159, 218). The text and
 * filter text brushes are both 0, 0, 0.
 */
using System.Windows.Media;

namespace Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors
{
	/// <summary>
	/// Defines the Periwinkle Color Set
	/// </summary>
	public class PeriwinkleColorSet : IColorSet
	{
		public static PeriwinkleColorSet Instance
		{
			get { return _Instance; }
		}

		public string Name {get; private set;}

		public Brush ThemeForeGroundBrush { get; set; }
		public Brush ThemeBackGroundBrush { get; set; }

		public Brush ThemeTextBrush { get; set; }


		public Brush ThemeDataGridRow1Brush { get; set; }
		public Brush ThemeDataGridRow2Brush { get; set; }
		public Brush ThemeDataGridTextBrush { get; set; }
		public Brush ThemeSelectedRowBrush { get; set; }
		public Brush ThemeFilterTextBrush { get; set; }

        /// <summary>
        /// The data grid brushes (rows 104 and 123, text 255, selection 202) repeat the
        /// FileExplorerColorSet values exactly. Changing them here does not change that class.
        /// </summary>
        private PeriwinkleColorSet() 
        {
			Name = "PeriwinkleColorSet";

			ThemeForeGroundBrush= new SolidColorBrush
			{
				Color = Color.FromRgb(116, 127, 176)
			}; 
			ThemeBackGroundBrush= new SolidColorBrush
			{
				Color = Color.FromRgb(147, 159, 218)
			};

			ThemeTextBrush= new SolidColorBrush
			{
				Color = Color.FromRgb(0, 0, 0)
			};
			ThemeFilterTextBrush= new SolidColorBrush
			{
				Color = Color.FromRgb(0, 0, 0)
			};


			ThemeDataGridRow1Brush= new SolidColorBrush
			{
				Color = Color.FromRgb(104, 104, 104)
			}; 
			ThemeDataGridRow2Brush= new SolidColorBrush
			{
				Color = Color.FromRgb(123, 123, 123)
			}; 
			ThemeDataGridTextBrush= new SolidColorBrush
			{
				Color = Color.FromRgb(255, 255, 255)
			}; 
			ThemeSelectedRowBrush= new SolidColorBrush
			{
				Color = Color.FromRgb(202, 202, 202)
			}; 
		}

		/// <summary>
		/// Built by the static initializer and shared by every caller of Instance.
		/// </summary>
		private static readonly PeriwinkleColorSet _Instance = new PeriwinkleColorSet();
	}
}
