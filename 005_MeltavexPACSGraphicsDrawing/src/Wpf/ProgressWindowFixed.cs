using System.Windows;

namespace Meltavex.PACS.Graphics.Drawing.Wpf
{
    /// <summary>
    /// A fixed-size tool window holding a ProgressControlWPF; ChildDataContext is the
    /// ProgressViewModel it shows.
    /// </summary>
    public class ProgressWindowFixed : ToolWindowWpf
    {
        private readonly ProgressControlWPF _progress = new ProgressControlWPF();

        public ProgressWindowFixed()
        {
            Width = 360;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            Content = _progress;
        }

        public object ChildDataContext
        {
            get { return _progress.DataContext; }
            set { _progress.DataContext = value; }
        }
    }
}
