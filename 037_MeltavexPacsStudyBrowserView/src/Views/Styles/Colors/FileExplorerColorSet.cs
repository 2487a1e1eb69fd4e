/*
 * A single shared IColorSet whose brushes are built once in the private constructor and exposed
 * through Instance. Its data grid row, data grid text and selected row colors are the same values
 * PeriwinkleColorSet uses. Its text brush (0, 0, 0) and filter text brush (255, 255, 255) use
 * opposite extremes.
 */
using System.Windows.Media;

namespace Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors
{
	/// <summary>
	/// Defines the File Explorer Color Set
	/// </summary>
	public class FileExplorerColorSet : IColorSet
	{
		public static FileExplorerColorSet Instance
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
		/// Row1 (104) and Row2 (123) differ by 19 per channel. Data grid text is set to 255, 255,
		/// 255, which keeps its channels well above both row values.
		/// </summary>
		private FileExplorerColorSet()
        {
			Name = "FileExplorerColorSet";

			ThemeForeGroundBrush = new SolidColorBrush
			{
			    Color = Color.FromRgb(208, 210, 211)	
			}; 

			ThemeBackGroundBrush = new SolidColorBrush
			{
			    Color = Color.FromRgb(123, 105, 204)
			};

			ThemeTextBrush = new SolidColorBrush{ Color = Color.FromRgb(0, 0, 0)}; 
			ThemeFilterTextBrush = new SolidColorBrush{ Color = Color.FromRgb(255, 255, 255)};

			ThemeDataGridRow1Brush = new SolidColorBrush
			{
				Color = Color.FromRgb(104, 104, 104)
			}; 
			ThemeDataGridRow2Brush = new SolidColorBrush
			{
				Color = Color.FromRgb(123, 123, 123)
			}; 
			ThemeDataGridTextBrush = new SolidColorBrush
			{
				Color = Color.FromRgb(255, 255, 255)
			};
			ThemeSelectedRowBrush = new SolidColorBrush
			{
				Color = Color.FromRgb(202, 202, 202)

			}; 
		}

		/// <summary>
		/// Initialized by the static initializer before the first read of Instance. All callers
		/// share this one object and its brushes.
		/// </summary>
		private static readonly FileExplorerColorSet _Instance = new FileExplorerColorSet();
	}
}
