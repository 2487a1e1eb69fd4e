/*
 * Code-behind for a WPF window whose layout and bindings come from its XAML; the constructor only
 * loads that markup.
 */
using System.Windows;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Atlas
{
    /// <summary>
    /// TalairachAtlasView
    /// </summary>
    public partial class TalairachAtlasView : Window
    {
        /// <summary>
        /// TalairachAtlasView
        /// </summary>
        public TalairachAtlasView()
        {
            InitializeComponent();
        }
    }
}
