/*
 * Switches between the series/study and mammography hanging-protocol previews. Each incoming
 * visibility message shows one panel and hides the other. It then forwards its payload unchanged
 * on the internal mediator as the matching activation message. For mammography,
 * HpMammoLayoutPanelViewModel uses that payload as the hash under which it re-registers its
 * context handlers. Both panels start hidden.
 */
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts
{
    public class HpPreviewControllerViewModel : Shared.Messaging.NotifyPropertyObject
    {
        private Visibility _hpSeriesStudyVisibility;
        private Visibility _hpMammographyVisibility;

        public HpPreviewControllerViewModel()
        {
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();

            HangingProtocolViewIncomingMediator.Instance.Register(HangingProtocolViewIncomingMessages.HpSeriesStudyVisible, OnHpSeriesStudyVisible);
            HangingProtocolViewIncomingMediator.Instance.Register(HangingProtocolViewIncomingMessages.HpMammographyVisible, OnHpMammographyVisible);

            // Visibility's default value is Visible, so both fields start Visible. These
            // assignments therefore change the fields and raise notifications for Hidden.
            HpSeriesStudyVisibility = Visibility.Hidden;
            HpMammographyVisibility = Visibility.Hidden;
        }

        public Visibility HpSeriesStudyVisibility
        {
            get { return _hpSeriesStudyVisibility; }
            set
            {
                if (_hpSeriesStudyVisibility == value) return;
                _hpSeriesStudyVisibility = value;
                RaisePropertyChanged(() => HpSeriesStudyVisibility);
            }
        }
        public Visibility HpMammographyVisibility
        {
            get { return _hpMammographyVisibility; }
            set
            {
                if (_hpMammographyVisibility == value) return;
                _hpMammographyVisibility = value;
                RaisePropertyChanged(() => HpMammographyVisibility);
            }
        }

        private void OnHpSeriesStudyVisible(object obj)
        {
            // The other panel is hidden first, so the two panels are never Visible at the same
            // time, even between the two notifications.
            HpMammographyVisibility = Visibility.Hidden;
            HpSeriesStudyVisibility = Visibility.Visible;
            // The payload is forwarded unchanged. Any receiver must check its type, as the
            // mammography panel does with its int check.
            InternalMediator.Instance.NotifyColleagues(InternalMessages.HpSeriesStudyActivated,obj);
        }
        private void OnHpMammographyVisible(object obj)
        {
            HpSeriesStudyVisibility = Visibility.Hidden;
            HpMammographyVisibility = Visibility.Visible;
            // The mammography panel ignores this message unless obj is a boxed int.
            InternalMediator.Instance.NotifyColleagues(InternalMessages.HpMammoStudyActivated, obj);
        }

        public CurrentColors CurrentColors { get; set; }

        public CurrentSizes CurrentSizes { get; set; }
    }
}
