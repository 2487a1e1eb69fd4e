using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.MammographyStudyPresenter.ViewModels;

namespace Meltavex.Pacs.MammographyStudyPresenter.WinForms
{
    /// <summary>
    /// Summary description for HangingProtocolPreviewControl.
    /// </summary>
    internal class HangingProtocolPreviewControl : UserControl
	{
        /// <summary>
        /// The data context this control uses to display in the WinForms.
        /// </summary>
        private HangingProtocolViewModel _dataContext;

        /// <summary>
        /// The label showing the hanging protocol's name.
        /// </summary>
        private Label _lblCaption;

        /// <summary>
        /// The panel holding the caption label.
        /// </summary>
        private Panel _captionPanel;

        /// <summary>
        /// The panel holding the presentation group previews.
        /// </summary>
        private FlowLayoutPanel _previewPanel;

		/// <summary>
		/// Default constructor
		/// </summary>
		public HangingProtocolPreviewControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        /// <summary>
        /// Gets and sets the DataContext property.
        /// </summary>
        public HangingProtocolViewModel DataContext
        {
            get { return _dataContext; }
            set 
            {
                // Setting the same instance again is a no-op, so handlers are never attached twice
                // to one view model.
                if (value == _dataContext)
                    return;

                // The old context is unhooked before the new one is stored, so events from the
                // previous protocol can no longer add or remove previews.
                if (_dataContext != null)
                {
                    DeinitializeDataContext(_dataContext);
                }

                // The field is assigned before initialization, and a null value simply leaves the
                // control empty after deinitialization.
                if ((_dataContext = value) != null)
                {
                    InitializeDataContext(_dataContext);
                }
            }
        }

        /// <summary>
        /// Event called when a property on a Presentation Group Definition has changed.
        /// </summary>
        /// <param name="sender">The DisplaySetPresentationGroupDefinitionViewModel that was changes.</param>
        /// <param name="e">The EventArgs parameter.</param>
        private void OnDisplaySetPresentationGroupDefinitionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only "Enabled" and "Number" change the preview panel; notifications for any other
            // property are ignored.
            switch(e.PropertyName)
            {
                case "Enabled":
                {
                    PresentationGroupEnabledChanged(sender as DisplaySetPresentationGroupDefinitionViewModel);
                    break;
                }

                case "Number":
                {
                    PresentationGroupNumberChanged(sender as DisplaySetPresentationGroupDefinitionViewModel);
                    break;
                }
            }
        }

        /// <summary>
        /// Performs initializing tasks when the data context is being set.
        /// </summary>
        /// <param name="dataContext">The data context being initialized.</param>
        private void InitializeDataContext(HangingProtocolViewModel dataContext)
        {
            _lblCaption.Text = dataContext.Name;

            // Every group gets a handler, disabled ones included, so enabling a group later still
            // adds its preview.
            foreach (var pgvm in dataContext.PresentationGroupsSequence)
            {
                pgvm.PropertyChanged += OnDisplaySetPresentationGroupDefinitionPropertyChanged;
            }

            // Previews are added in ascending Number order, so each insertion lands at the end and
            // the panel starts out sorted.
            var enabledGroups = from pgvm in dataContext.PresentationGroupsSequence
                                where pgvm.Enabled
                                orderby pgvm.Number
                                select pgvm;

            foreach (var pgvm in enabledGroups)
            {
                PresentationGroupEnabled(pgvm);
            }
        }

        /// <summary>
        /// Performs deinitializing tasks when the data context is being removed.
        /// </summary>
        /// <param name="dataContext">The data context being deinitialized.</param>
        private void DeinitializeDataContext(HangingProtocolViewModel dataContext)
        {
            foreach (var pgvm in dataContext.PresentationGroupsSequence)
            {
                pgvm.PropertyChanged -= OnDisplaySetPresentationGroupDefinitionPropertyChanged;
            }

            _lblCaption.Text = string.Empty;
            // Clearing removes the previews from the panel without disposing them, and their
            // DataContext is left set.
            _previewPanel.Controls.Clear();
        }

        /// <summary>
        /// Event called when a presentation group is either enabled or disabled.
        /// </summary>
        /// <param name="pgvm">The PresentationGroupDefinitionViewModel that was either enabled or disabled.</param>
        private void PresentationGroupEnabledChanged(DisplaySetPresentationGroupDefinitionViewModel pgvm)
        {
            if (pgvm.Enabled)
            {
                PresentationGroupEnabled(pgvm);
                return;
            }

            PresentationGroupDisabled(pgvm);
        }
        
        /// <summary>
        /// Event called when a presentation group is enabled.
        /// </summary>
        /// <param name="pgvm">The PresentationGroupDefinitionViewModel that was enabled.</param>
        private void PresentationGroupEnabled(DisplaySetPresentationGroupDefinitionViewModel pgvm)
        {
            // The default index is the end of the panel, used when no existing preview has a
            // larger Number.
            int insertIndex = _previewPanel.Controls.Count;

            // Find the insertion index based on the new presentation group's number
            for (int i = 0; i < _previewPanel.Controls.Count; i++)
            {
                var pgCtrl = _previewPanel.Controls[i] as PresentationGroupPreviewControl;
                // The cast assumes every child of the panel is a PresentationGroupPreviewControl.
                // On equal Numbers the new preview goes after the existing ones, because only a
                // strictly greater Number stops the search.
                if (pgCtrl.DataContext.Number > pgvm.Number)
                {
                    insertIndex = i;
                    break;
                }
            }

            // Create and add the new control
            var newCtrl = new PresentationGroupPreviewControl()
            {
                DataContext = pgvm,
            };

            // Add always appends, so SetChildIndex then moves the new control into its sorted
            // slot. For example, with Numbers 1, 3 and 4 present, a new group numbered 2 gets
            // index 1.
            _previewPanel.Controls.Add(newCtrl);
            _previewPanel.Controls.SetChildIndex(newCtrl, insertIndex);
            _previewPanel.PerformLayout();
        }
        
        /// <summary>
        /// Event called when a presentation group is disabled.
        /// </summary>
        /// <param name="pgvm">The PresentationGroupDefinitionViewModel that was disabled.</param>
        private void PresentationGroupDisabled(DisplaySetPresentationGroupDefinitionViewModel pgvm)
        {
            // SingleOrDefault throws if two previews share one view model. A missing preview, such
            // as one for a group that was never enabled, is skipped.
            var ctrlToRemove = _previewPanel.Controls.Cast<PresentationGroupPreviewControl>().SingleOrDefault(o => o.DataContext == pgvm);
            if (ctrlToRemove != null)
            {
                _previewPanel.Controls.Remove(ctrlToRemove);
                // The DataContext is cleared before Dispose so the child can release its own hold
                // on the view model.
                ctrlToRemove.DataContext = null;
                ctrlToRemove.Dispose();
            }
        }

        /// <summary>
        /// Event called when a Presentation Group's number has changed.
        /// </summary>
        /// <param name="pgvm">The DisplaySetPresentationGroupDefinitionViewModel whose number was changed.</param>
        private void PresentationGroupNumberChanged(DisplaySetPresentationGroupDefinitionViewModel pgvm)
        {
            var ctrlToUpdate = _previewPanel.Controls.Cast<PresentationGroupPreviewControl>().SingleOrDefault(o => o.DataContext == pgvm);
            if (ctrlToUpdate != null)
            {
                // The index is taken as Number minus 1, which assumes the enabled groups are
                // numbered 1..n with no gaps. For example, Number 3 moves to index 2. A Number of
                // 0 would give an index of -1.
                _previewPanel.Controls.SetChildIndex(ctrlToUpdate, (int)pgvm.Number - 1);
            }
        }

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this._captionPanel = new System.Windows.Forms.Panel();
            this._lblCaption = new System.Windows.Forms.Label();
            this._previewPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._captionPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _captionPanel
            // 
            this._captionPanel.BackColor = System.Drawing.Color.CadetBlue;
            this._captionPanel.Controls.Add(this._lblCaption);
            this._captionPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this._captionPanel.Location = new System.Drawing.Point(0, 0);
            this._captionPanel.Name = "_captionPanel";
            this._captionPanel.Size = new System.Drawing.Size(786, 27);
            this._captionPanel.TabIndex = 0;
            // 
            // _lblCaption
            // 
            this._lblCaption.AutoSize = true;
            this._lblCaption.Location = new System.Drawing.Point(4, 6);
            this._lblCaption.Name = "_lblCaption";
            this._lblCaption.Size = new System.Drawing.Size(79, 13);
            this._lblCaption.TabIndex = 0;
            this._lblCaption.Text = "Sequence Item";
            this._lblCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _previewPanel
            // 
            this._previewPanel.AutoScroll = true;
            this._previewPanel.BackColor = System.Drawing.Color.Black;
            this._previewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._previewPanel.Location = new System.Drawing.Point(0, 27);
            this._previewPanel.Name = "_previewPanel";
            this._previewPanel.Size = new System.Drawing.Size(786, 123);
            this._previewPanel.TabIndex = 1;
            this._previewPanel.WrapContents = false;
            // 
            // HangingProtocolPreviewControl
            // 
            this.Controls.Add(this._previewPanel);
            this.Controls.Add(this._captionPanel);
            this.Name = "HangingProtocolPreviewControl";
            this.Size = new System.Drawing.Size(786, 150);
            this._captionPanel.ResumeLayout(false);
            this._captionPanel.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
