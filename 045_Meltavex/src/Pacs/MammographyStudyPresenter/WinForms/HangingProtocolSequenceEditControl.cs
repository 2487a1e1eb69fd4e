using System;
using System.Linq;
using System.Collections.Specialized;
using System.Windows.Forms;

using Meltavex.Pacs.MammographyStudyPresenter.ViewModels;

namespace Meltavex.Pacs.MammographyStudyPresenter.WinForms
{
    /// <summary>
    /// Summary description for HangingProtocolSequenceEditControl.
    /// </summary>
    internal class HangingProtocolSequenceEditControl : UserControl
	{
        /// <summary>
        /// The data context this control uses to edit a hanging protocol sequence.
        /// </summary>
        private HangingProtocolSequenceViewModel _dataContext;

        /// <summary>
        /// The table holding one edit control per hanging protocol.
        /// </summary>
        private TableLayoutPanel _ctrlHangingProtocols;

		/// <summary>
		/// Default constructor
		/// </summary>
		public HangingProtocolSequenceEditControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        /// <summary>
        /// Finalizes and cleans up any and all resources used by this control.
        /// </summary>
        /// <param name="disposing">A value inidcating whether unmanaged or managed resources are being cleaned up.</param>
        protected override void Dispose(bool disposing)
        {
            // Clearing the DataContext on dispose unhooks the collection-changed handler from the
            // view model, which can outlive this control.
            if (disposing)
            {
                DataContext = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets and sets the DataContext property.
        /// </summary>
        public HangingProtocolSequenceViewModel DataContext
        {
            get { return _dataContext; }
            set
            {
                // Reassigning the same sequence does nothing, so no duplicate edit controls or
                // handlers are created.
                if (value == _dataContext)
                    return;

                if (_dataContext != null)
                {
                    DeinitializeDataContext(_dataContext);
                }

                if ((_dataContext = value) != null)
                {
                    InitializeDataContext(_dataContext);
                }
            }
        }

        /// <summary>
        /// Event called when the collection of enabled hanging protocols changes.
        /// </summary>
        /// <param name="sender">The HangingProtocolSequenceVIewModel.</param>
        /// <param name="e">The EventArgs parameter.</param>
        private void OnDataContextEnabledHangingProtocolsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DataContextEnabledHangingProtocolsCountChanged();
        }

        /// <summary>
        /// Performs initializing tasks when the data context is being set.
        /// </summary>
        /// <param name="dataContext">The data context being initialized.</param>
        private void InitializeDataContext(HangingProtocolSequenceViewModel dataContext)
        {
            // The enabled count is taken once, before the loop, so every edit control starts with
            // the same value. Later changes come through the CollectionChanged handler.
            int enabledHangingProtocolCount = dataContext.EnabledHangingProtocols.Count();

            foreach (var hp in dataContext.HangingProtocols)
            {
                // NumberOfEnabledHangingProtocols is set before DataContext in the initializer, so
                // it is already correct when the DataContext setter runs.
                var ctrl = new HangingProtocolEditControl()
                {
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                    NumberOfEnabledHangingProtocols = (uint)enabledHangingProtocolCount,
                    DataContext = hp,
                };

                // One control is added per hanging protocol, enabled or not, in the order of
                // HangingProtocols.
                _ctrlHangingProtocols.Controls.Add(ctrl);
            }

            ((INotifyCollectionChanged)dataContext.EnabledHangingProtocols).CollectionChanged += OnDataContextEnabledHangingProtocolsCollectionChanged;
        }

        /// <summary>
        /// Performs deinitializing tasks when the data context is being removed.
        /// </summary>
        /// <param name="dataContext">The data context being deinitialized.</param>
        private void DeinitializeDataContext(HangingProtocolSequenceViewModel dataContext)
        {
            ((INotifyCollectionChanged)dataContext.EnabledHangingProtocols).CollectionChanged -= OnDataContextEnabledHangingProtocolsCollectionChanged;

            // Each edit control is detached from its view model before Clear, which removes the
            // controls without disposing them.
            foreach (HangingProtocolEditControl control in _ctrlHangingProtocols.Controls)
            {
                control.DataContext = null;
            }

            _ctrlHangingProtocols.Controls.Clear();
        }

        /// <summary>
        /// Called when the count of the number of enabled hanging protocols has changed.
        /// </summary>
        private void DataContextEnabledHangingProtocolsCountChanged()
        {
            // Every edit control gets the new enabled count, because each one depends on the total
            // and not only on its own protocol.
            uint enabledHangingProtocolCount = (uint)DataContext.EnabledHangingProtocols.Count();

            foreach (HangingProtocolEditControl ctrl in _ctrlHangingProtocols.Controls)
            {
                ctrl.NumberOfEnabledHangingProtocols = enabledHangingProtocolCount;
            }
        }

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this._ctrlHangingProtocols = new System.Windows.Forms.TableLayoutPanel();
            this.SuspendLayout();
            // 
            // _ctrlHangingProtocols
            // 
            this._ctrlHangingProtocols.AutoScroll = true;
            this._ctrlHangingProtocols.AutoSize = true;
            this._ctrlHangingProtocols.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ctrlHangingProtocols.BackColor = System.Drawing.Color.Black;
            this._ctrlHangingProtocols.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.OutsetDouble;
            this._ctrlHangingProtocols.ColumnCount = 1;
            this._ctrlHangingProtocols.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._ctrlHangingProtocols.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ctrlHangingProtocols.Location = new System.Drawing.Point(3, 3);
            this._ctrlHangingProtocols.Name = "_ctrlHangingProtocols";
            this._ctrlHangingProtocols.RowCount = 1;
            this._ctrlHangingProtocols.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._ctrlHangingProtocols.Size = new System.Drawing.Size(144, 144);
            this._ctrlHangingProtocols.TabIndex = 0;
            // 
            // HangingProtocolSequenceEditControl
            // 
            this.Controls.Add(this._ctrlHangingProtocols);
            this.Name = "HangingProtocolSequenceEditControl";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
