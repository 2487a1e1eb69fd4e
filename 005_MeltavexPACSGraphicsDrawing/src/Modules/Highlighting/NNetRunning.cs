/*
 * View model for running a trained network: it holds the available networks and the run operation,
 * and raises a change notification when the selected network changes.
 */
using System.IO.Compression;
using Microsoft.Win32;
using Meltavex.PACS.Graphics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;

using Hl = Meltavex.PACS.Graphics.Drawing.Modules.Highlighting;
using pdt = Meltavex.PACS.Graphics.Drawing.Wpf;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
    public class NNetRunning : pdt.ViewModelBase
    {
        public ObservableCollection<BitStreamNNet> Networks { get; set; }
        public NNRunOperation RunOperation { get; set; }

        public BitStreamNNet _selectedNetwork;
        public BitStreamNNet SelectedNetwork
        {
            get { return _selectedNetwork; }
            set
            {
                // Assigning the same network again raises no notification.
                if (_selectedNetwork != value)
                {
                    _selectedNetwork = value;
                    OnPropertyChanged("SelectedNetwork");
                }
            }
        }
    }
}
