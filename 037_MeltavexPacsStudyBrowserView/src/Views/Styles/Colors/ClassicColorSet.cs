/*
 * A single shared IColorSet that fills every theme brush with a fixed solid color when the type is
 * first used. Code gets it only through Instance, because the constructor is private. The brushes
 * have public setters, so a brush assigned on the shared instance is seen by every user of
 * Instance.
 */
using System.Windows.Media;

namespace Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors
{
	/// <summary>
	/// Defines the Classic color set
	/// </summary>
	public class ClassicColorSet : IColorSet
	{
		public static ClassicColorSet Instance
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
        /// The two data grid row colors differ by 20 per channel (245 and 225), so the rows can be
        /// told apart. The text and filter text brushes are both 255, 255, 255.
        /// </summary>
        private ClassicColorSet() 
        {
			Name = "ClassicColorSet";

			ThemeForeGroundBrush = new SolidColorBrush
			{
			    Color = Color.FromRgb(108, 108, 108)	
			}; 

			ThemeBackGroundBrush = new SolidColorBrush
			{
			    Color = Color.FromRgb(148, 148, 148)
			};

			ThemeTextBrush = new SolidColorBrush{ Color = Color.FromRgb(255, 255, 255)}; 
			ThemeFilterTextBrush = new SolidColorBrush{ Color = Color.FromRgb(255, 255, 255)}; 


			ThemeDataGridRow1Brush = new SolidColorBrush
			{
				Color = Color.FromRgb(245, 245, 245)
			}; 
			ThemeDataGridRow2Brush = new SolidColorBrush
			{
				Color = Color.FromRgb(225, 225, 225)
			}; 
			ThemeDataGridTextBrush = new SolidColorBrush
			{
				Color = Color.FromRgb(0, 0, 0)
			};
			ThemeSelectedRowBrush = new SolidColorBrush
			{
				Color = Color.FromRgb(200, 213, 226)
			}; 
		}

		/// <summary>
		/// Created once by the static initializer before Instance is first read. Every call to
		/// Instance returns this object.
		/// </summary>
		private static readonly ClassicColorSet _Instance = new ClassicColorSet();
	}
}
