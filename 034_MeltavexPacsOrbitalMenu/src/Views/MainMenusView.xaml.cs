/*
 * Code-behind for the main menus control. It listens on the internal orbital mediator for
 * Searching messages and switches the tab control back to its first tab whenever one arrives.
 */
using System.Windows;
using System.Windows.Controls;
using Meltavex.OrbitalMenuMessaging;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.OrbitalMenu.Views
{
    /// <summary>
    /// Interaction logic for MainMenusView.xaml
    /// </summary>
    public partial class MainMenusView : UserControl
    {
        public MainMenusView()
        {
            InitializeComponent();

            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.Searching, OnSearch, typeof(MainMenusView));
        }

        private void OnSearch(object obj)
        {
            if (tabControl.SelectedIndex != 0)
                tabControl.SelectedIndex = 0;
        }
    }
}
