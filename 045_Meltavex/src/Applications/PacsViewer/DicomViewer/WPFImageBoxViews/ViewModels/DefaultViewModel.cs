/*
 * Holds the placeholder's two inputs and derives the one string the view binds to. Setting either
 * input announces a change of DisplayText, so the bound text refreshes.
 */
using System.ComponentModel;

namespace Meltavex.Pacs.WPFImageBoxViews.ViewModels
{
    /// <summary>
    /// What the placeholder view says: a message when one is set, otherwise that documents of the
    /// MIME type cannot be shown.
    /// </summary>
    public class DefaultViewModel : INotifyPropertyChanged
    {
        private string _mimeType;
        private string _message;

        public event PropertyChangedEventHandler PropertyChanged;

        public string MimeType
        {
            get { return _mimeType; }
            // Only DisplayText is announced, so a binding to MimeType or Message itself would not
            // refresh.
            set { _mimeType = value; OnPropertyChanged("DisplayText"); }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged("DisplayText"); }
        }

        public string DisplayText
        {
            get
            {
                // An empty message counts as none, so setting Message to "" falls back to the MIME
                // type text, e.g. "Documents of type video/mpeg cannot be shown."
                if (!string.IsNullOrEmpty(_message))
                    return _message;
                return string.IsNullOrEmpty(_mimeType) ? "This document cannot be shown." : string.Format("Documents of type {0} cannot be shown.", _mimeType);
            }
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
