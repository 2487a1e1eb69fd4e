/*
 * Exposes the latest status text sent over the study browser mediator as the bindable Status
 * property, alongside the current color and size sets.
 */
using Meltavex.Pacs.StudyBrowserView.Messages;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.StatusBar
{
    public class StatusBarViewModel : NotifyPropertyObject
    {
        private string _status;
        #region ctor
        public StatusBarViewModel()
        {
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StatusBarUpdated, OnStatusBarUpdated);
        }
        #endregion

        #region properties

        public CurrentColors CurrentColors { get; set; }
        public CurrentSizes CurrentSizes { get; set; }

        public string Status
        {
            get { return _status; }
            set
            {
                // Change notification fires only when the text differs.
                if (_status != value)
                {
                    _status = value;
                    RaisePropertyChanged(() => Status);
                }
            }
        }

        private void OnStatusBarUpdated(object obj)
        {
            // Non-string payloads, including null, are ignored and leave the current text in
            // place.
            if (obj is string)
            {
                Status = obj as string;
            }
        }
        #endregion
    }
}
