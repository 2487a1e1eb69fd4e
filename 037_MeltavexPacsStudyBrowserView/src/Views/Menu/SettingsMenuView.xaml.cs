/*
 * Settings menu view that creates its own SettingsMenuViewModel as its data context when
 * constructed, so its bindings need no outside setup.
 */
using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Menu;

namespace Meltavex.Pacs.StudyBrowserView.Views.Menu
{
	/// <summary>
	/// Interaction logic for SettingsMenuView.xaml
	/// </summary>
	public partial class SettingsMenuView
	{
		public SettingsMenuView()
		{
			InitializeComponent();

			DataContext = new SettingsMenuViewModel();
		}
	}
}
