/*
 * Code-behind that loads the XAML-defined comments view and gives it a new
 * PreliminaryImpressionCommentsViewModel as its data context.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.PreliminaryImpressions;

namespace Meltavex.Pacs.StudyBrowserView.Views.PreliminaryImpressions {
	/// <summary>
	/// Preliminary Report Comments View
	/// </summary>
	public partial class PreliminaryReportCommentsView
	{
		public PreliminaryReportCommentsView()
		{
			InitializeComponent();

		    DataContext = new PreliminaryImpressionCommentsViewModel();
		}
	}
}
