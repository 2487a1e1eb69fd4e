/*
 * Code-behind for a test window whose constructor only loads the XAML-defined content; nothing
 * else happens here.
 */
using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.OrbitalMenu.DrawElements;

namespace Meltavex.Pacs.OrbitalMenu.Views
{
    /// <summary>
    /// Interaction logic for ButtonTest.xaml
    /// </summary>
    public partial class ButtonTest : Window
    {
        public ButtonTest()
        {
            InitializeComponent();
            
        }
    }
}
