/*
 * Tool window that hosts the highlighting UI. Both constructors only build the XAML content, and
 * the button handler closes the window.
 */
using Hl = Meltavex.PACS.Graphics.Drawing.Modules.Highlighting;
using pdt = Meltavex.PACS.Graphics.Drawing.Wpf;
using pd = Meltavex.PACS.Graphics.Drawing.Modules;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Wpf;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting.Views
{
    public partial class HighlightView : pdt.ToolWindowWpf
    {
        public HighlightView(SceneModel scene)
        {
            this.InitializeComponent();

        }

        public HighlightView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Closes the tool window when the button is clicked.
        /// </summary>
        void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
