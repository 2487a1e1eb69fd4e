using Meltavex.Applications.PacsViewer;
using Meltavex.Dicom;
using System;
using System.Windows.Forms;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public partial class SingleLayoutControl : UserControl
    {
        public SingleLayoutControl()
        {
            InitializeComponent();
            SetupComboBox();
        }

        public ImageBoxReformattingOperation ReformattingOperation
        {
            get
            {
                // No item is ever preselected, so reading this before a valid value is set casts
                // null and throws.
                return ((EnumComboBoxItem<ImageBoxReformattingOperation>)_singleComboBox.SelectedItem).EnumItem;
            }
            set
            {
                EnumComboBoxItem<ImageBoxReformattingOperation> item = new EnumComboBoxItem<ImageBoxReformattingOperation>(value);
                // Any operation other than MPR is ignored, since that is the only item in the
                // list.
                if (_singleComboBox.Items.Contains(item))
                {
                    _singleComboBox.SelectedItem = item;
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
        /// Sets up the combo box for the single View.
        /// </summary>
        /// <remarks>The only option for the Single View is:
        /// <list type="bullet">
        /// <item>
        /// <description>Reconstruct as 3DMPR</description>
        /// </item>
        /// </list>
        /// Although the <see cref="ImageBoxReformattingOperation"/> contains more
        /// operations this is the only operation that is valid for the single view. 
        /// </remarks>
        private void SetupComboBox()
        {
            _singleComboBox.Items.Add(new EnumComboBoxItem<ImageBoxReformattingOperation>(ImageBoxReformattingOperation.MPR));
        }
    }
}
