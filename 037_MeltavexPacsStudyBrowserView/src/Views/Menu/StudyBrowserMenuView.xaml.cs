/*
 * Study browser menu view that builds a StudyBrowserMenuViewModel as its data context when
 * constructed, so its bindings work without outside setup.
 */
using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Menu;

namespace Meltavex.Pacs.StudyBrowserView.Views.Menu
{
	/// <summary>
	/// Interaction logic for StudyBrowserMenuView.xaml
	/// </summary>
	public partial class StudyBrowserMenuView
	{
		public StudyBrowserMenuView()
		{
			InitializeComponent();

			DataContext = new StudyBrowserMenuViewModel();
		}
	}
}
