using Meltavex.Applications.PacsViewer;
using Meltavex.Dicom;
using System;
using System.Windows.Forms;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public partial class ProcessedLayoutControl : UserControl
    {
        public ProcessedLayoutControl()
        {
            InitializeComponent();
            SetupComboBox();
        }

        public ImageBoxReformattingOperation ReformattingOperation
        {
            get
            {
                // The constructor always preselects Rendering_3D, so the cast sees an item unless
                // the selection is cleared elsewhere.
                return ((EnumComboBoxItem<ImageBoxReformattingOperation>)_processedComboBox.SelectedItem).EnumItem;
            }
            set
            {
                // Values not offered in this combo are ignored and the current selection stays,
                // instead of leaving nothing selected.
                EnumComboBoxItem<ImageBoxReformattingOperation> item = new EnumComboBoxItem<ImageBoxReformattingOperation>(value);
                if (_processedComboBox.Items.Contains(item))
                {
                    _processedComboBox.SelectedItem = item;
                }
            }
        }

        public event EventHandler PropertyChanged;

        private void OnPropertyChanged(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Sets up the combo box for the processed View The
        /// </summary>
        /// <remarks>The only options for the Processed View are:
        /// <list type="bullet">
        /// <item>
        /// <description>Reconstruct</description>
        /// </item>
        /// <item>
        /// <description>Reconstruct as 3DMPR</description>
        /// </item>
        /// </list>
        /// Although the <see cref="ImageBoxReformattingOperation"/> contains more
        /// operations these are the only operations that are valid for the procssed view. 
        /// </remarks>
        private void SetupComboBox()
        {
            // Only these two operations are offered; the order here is the order shown in the
            // drop-down.
            _processedComboBox.Items.Add(new EnumComboBoxItem<ImageBoxReformattingOperation>(ImageBoxReformattingOperation.Rendering_3D));
            _processedComboBox.Items.Add(new EnumComboBoxItem<ImageBoxReformattingOperation>(ImageBoxReformattingOperation.MPR));
            // The default is selected after both items are added, which fires SelectedIndexChanged
            // and so PropertyChanged, though no one can have subscribed yet.
            _processedComboBox.SelectedItem = new EnumComboBoxItem<ImageBoxReformattingOperation>(ImageBoxReformattingOperation.Rendering_3D);
        }
    }
}
