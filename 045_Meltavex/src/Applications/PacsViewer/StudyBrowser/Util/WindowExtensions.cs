using System.Windows;
using IWin32Window = System.Windows.Forms.IWin32Window;
using System.Windows.Interop;
using Meltavex.PACS.Common;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Util
{
    /// <summary>
    /// Lets a WPF window (the study browser) own Windows Forms dialogs.
    /// </summary>
    public static class WindowExtensions
    {
        public static IWin32Window GetWin32Window(this Window window)
        {
            return new WindowWrapper(new WindowInteropHelper(window).Handle);
        }
    }
}
