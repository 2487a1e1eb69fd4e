/*
 * Keeps a size slider in step with saved preferences and broadcasts the user's slider moves as
 * ThemesMediator SizeChanged messages. When preferences load, the slider is set inside a guard
 * flag, so moving it to the stored value does not send a message back out.
 */
using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Views.SkinningControls
{
	/// <summary>
	/// Selects the system font size
	/// </summary>
    public partial class FontSelectorView : UserControl
    {
        /// <summary>
        /// True only while OnPreferencesLoaded is assigning the slider value.
        /// </summary>
        private bool _loadingPreferences;

	    public FontSelectorView()
	    {
		    InitializeComponent();

	        StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StudyBrowserPreferencesLoaded, OnPreferencesLoaded);
	    }

        private void SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // No messages while file is loading preferences, we don't want to trigger a save while loading.
            if (_loadingPreferences)
            {
                return;
            }
            
            // The slider's double value is truncated to an int, so 2.7 is sent as 2. Receivers of
            // SizeChanged expect a boxed int.
            var newvalue = (int) e.NewValue;
            ThemesMediator.Instance.NotifyColleagues(ThemesMediatorMessages.SizeChanged, newvalue);
        }

        private void OnPreferencesLoaded(object obj)
        {
            var prefs = obj as StudyBrowserViewPreferences;
            if (prefs != null)
            {
                // Setting Value raises ValueChanged, and SliderValueChanged sees the flag as true
                // and returns early. If the stored size equals the current value, no event is
                // raised at all.
                _loadingPreferences = true;
                SizeSlider.Value = prefs.UISize;
                _loadingPreferences = false;
            }
        }
    }
}
