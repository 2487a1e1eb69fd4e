/*
 * Holds the bindable state of a training view: a list of bit-stream histories, the selected
 * history, and a nullable output flag. Changing the selection raises notifications for both
 * SelectedHistory and CalculationOptions. Output treats null as a third state alongside true and
 * false, and notifies only on a real change.
 */
using System.Windows;
using System.Collections.ObjectModel;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
    public class NNetTraining : Wpf.ViewModelBase
    {
        public ObservableCollection<BitStreamHistory> Histories { get; set; }

        private BitStreamHistory _selectedHistory;
        public BitStreamHistory SelectedHistory 
        {
            get { return _selectedHistory; }
            set 
            { 
                if (_selectedHistory != value)
                {
                    _selectedHistory = value;
                    OnPropertyChanged( "SelectedHistory" );
                    OnPropertyChanged( "CalculationOptions" );
                } 
            }
        }

        private bool? _output;
        public bool? Output
        {
            get { return _output; }
            set { if (_output != value) { _output = value; OnPropertyChanged("Output"); } }
        }
    }
}
