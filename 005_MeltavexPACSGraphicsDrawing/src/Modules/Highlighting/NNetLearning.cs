/*
 * View model for training neural networks on recorded bit-stream histories. It holds the
 * histories, the networks and the training parameters, and tracks which history and network the
 * user has picked. Changing either pick raises change notifications for InputItems and CanRun,
 * because both are computed from the two picks and bound controls would otherwise keep stale
 * values. InputItems then marks each input of the picked network as usable or not, according to
 * what the picked history provides.
 */
using System.IO.Compression;
using System.Collections.Generic;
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
    public class NNetLearning : pdt.ViewModelBase
    {
        public ObservableCollection<BitStreamHistory> Histories { get; set; }
        public ObservableCollection<BitStreamNNet> Networks { get; set; }
        public NNetwork.TrainingParams Params { get; set; }

        BitStreamHistory _selectedHistory;
        public BitStreamHistory SelectedHistory
        {
            get { return _selectedHistory; }
            set
            {
                // The equality guard keeps notifications from firing, and bindings from
                // refreshing, when the same object is assigned again.
                if (_selectedHistory != value)
                {
                    _selectedHistory = value;
                    OnPropertyChanged("SelectedHistory");
                    OnPropertyChanged("InputItems");
                    OnPropertyChanged("CanRun");
                }
            }
        }

        BitStreamNNet _selectedNetwork;
        public BitStreamNNet SelectedNetwork
        {
            get { return _selectedNetwork; }
            set
            {
                if (_selectedNetwork != value)
                {
                    _selectedNetwork = value;
                    OnPropertyChanged("SelectedNetwork");
                    OnPropertyChanged("InputItems");
                    OnPropertyChanged("CanRun");
                }
            }
        }

        /// <summary>
        /// Training is possible only when both a history and a network are selected.
        /// </summary>
        public bool CanRun { get { return SelectedHistory != null && SelectedNetwork != null; } }

        public IEnumerable<CheckBoxItem<BitStreamInput>> InputItems
        {
            get
            {
                // With no history selected, nothing counts as available. HasFlag still passes an
                // input whose required set is None, because every value contains the empty flag
                // set.
                BitStreamAlgorithm available = SelectedHistory == null ? BitStreamAlgorithm.None : SelectedHistory.Algorithms;

                // With no network selected, the sequence is empty.
                if (SelectedNetwork != null)
                {
                    foreach (var item in SelectedNetwork.InputItems)
                    {
                        // An input is enabled only when every bit it requires is present. For
                        // example, if the history provides A|B, an input needing A is enabled, but
                        // one needing A|C is disabled.
                        BitStreamAlgorithm required = item.Value.GetRequiredAlgorithms();
                        item.IsEnabled = available.HasFlag(required);
                        yield return item;
                    }
                }
            }
        }
    }
}
