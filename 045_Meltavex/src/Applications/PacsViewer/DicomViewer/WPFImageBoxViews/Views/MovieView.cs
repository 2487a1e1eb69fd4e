using System;
using System.IO;
using System.Windows.Controls;
using Meltavex.Pacs.WPFImageBoxViews.Interfaces;

namespace Meltavex.Pacs.WPFImageBoxViews.Views
{
    /// <summary>
    /// Plays a video. The media player reads files, so the video is written to a temporary file
    /// first, which is deleted when the view is cleared.
    /// </summary>
    public class MovieView : UserControl, IEncapsulatedDocumentViewer
    {
        private readonly MediaElement _media = new MediaElement { LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Stop };
        private string _tempFile;

        public MovieView()
        {
            Content = _media;
        }

        public Stream DocumentStream
        {
            set
            {
                ClearData();
                _tempFile = Path.GetTempFileName();
                using (var file = File.Create(_tempFile))
                    value.CopyTo(file);
                _media.Source = new Uri(_tempFile);
                _media.Play();
            }
        }

        public void ClearData()
        {
            _media.Stop();
            _media.Source = null;
            if (_tempFile != null)
            {
                File.Delete(_tempFile);
                _tempFile = null;
            }
        }
    }
}
