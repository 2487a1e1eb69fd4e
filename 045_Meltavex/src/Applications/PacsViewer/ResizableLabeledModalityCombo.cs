using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Modality picker with no extra entry. Its item list is filled by the caller.
    /// </summary>
    public class ResizableLabeledModalityCombo : ResizableLabeledMultiCombo<ControlItem> 
    {
        private System.ComponentModel.IContainer components;

        #region Public Methods

        public ResizableLabeledModalityCombo()
        {
            InitializeComponent();
            // Calls the empty method below, so no entry is appended here.
            AddCustomItem();
        }

        public void AddCustomItem()
        {
            //we don't add the custom item for modality combos, we leave it up to the handler to just reload the modality combo every time a study comes in.
        }

        /// <summary>
        /// Reads or replaces the combo's whole selection as an array.
        /// </summary>
        public ControlItem[] CustomItemSelectedModalities
        {
            get
            {
                return ComboBox.SelectedItems;
            }
            set
            {
                ComboBox.SelectedItems = value;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResizableLabeledModalityCombo));
            this.SuspendLayout();
            // 
            // ResizableLabeledModalityCombo
            // 
            this.Name = "ResizableLabeledModalityCombo";
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
