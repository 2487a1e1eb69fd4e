/*
 * Each of the six click handlers broadcasts ColorThemeChanged on ThemesMediator, carrying the
 * shared singleton instance of one color set. Receivers therefore all get the same object rather
 * than a fresh copy. The handler names do not always match the set names: the Blue button sends
 * BlueGrayColorSet and the White button sends BlueWhiteColorSet.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;

namespace Meltavex.Pacs.StudyBrowserView.Views.SkinningControls
{
	/// <summary>
	/// Selects the System Skin
	/// </summary>
	public partial class SkinSelectorView
	{
		public SkinSelectorView()
		{
			InitializeComponent();
		}

        private void GrayButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
			ThemesMediator.Instance.NotifyColleagues(ThemesMediatorMessages.ColorThemeChanged, GrayColorSet.Instance);
		}

		private void BlueButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
			ThemesMediator.Instance.NotifyColleagues(ThemesMediatorMessages.ColorThemeChanged, BlueGrayColorSet.Instance);
		}

		private void PinkButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
			ThemesMediator.Instance.NotifyColleagues(ThemesMediatorMessages.ColorThemeChanged, PinkColorSet.Instance);
        }

		private void WhiteButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
			ThemesMediator.Instance.NotifyColleagues(ThemesMediatorMessages.ColorThemeChanged, BlueWhiteColorSet.Instance);
        }

		private void ClassicButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
			ThemesMediator.Instance.NotifyColleagues(ThemesMediatorMessages.ColorThemeChanged, ClassicColorSet.Instance);
		}

		private void PeriwinkleButtonClick(object sender, System.Windows.RoutedEventArgs e)
		{
		    ThemesMediator.Instance.NotifyColleagues(ThemesMediatorMessages.ColorThemeChanged, PeriwinkleColorSet.Instance);
		}
	}
}
