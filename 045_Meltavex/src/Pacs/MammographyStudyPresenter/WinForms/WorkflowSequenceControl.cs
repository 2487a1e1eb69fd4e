/*
 * Shows the enabled hanging protocols of a sequence view model as a row of clickable name labels,
 * ordered by Number and joined by " -> " separator labels, after a fixed heading label. The
 * selected protocol's label is bold, and clicking a name label marks its protocol as selected. Any
 * change to the enabled collection, or a Number change on any protocol, clears and rebuilds the
 * whole row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol;
using System.Linq;
using Meltavex.Pacs.MammographyStudyPresenter.ViewModels;

namespace Meltavex.Pacs.MammographyStudyPresenter.WinForms
{
    internal partial class WorkflowSequenceControl : System.Windows.Forms.UserControl
    {
        private static string Separator = " -> ";

        private HangingProtocolSequenceViewModel _dataContext;
        /// <summary>
        /// Holds the generated labels in display order, with names and separators alternating. The
        /// heading label is not in this list, so clearing it leaves the heading in place.
        /// </summary>
        private IList<System.Windows.Forms.Label> _workflowSequence;

        public WorkflowSequenceControl()
        {
            InitializeComponent();
        }

        #region Properties

        public HangingProtocolSequenceViewModel DataContext
        {
            get
            {
                return (_dataContext);
            }
            set
            {
                if (value != _dataContext)
                {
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
        }

        private IList<System.Windows.Forms.Label> InternaWorkflowSequence
        {
            get
            {
                if (_workflowSequence == null)
                {
                    _workflowSequence = new List<System.Windows.Forms.Label>();
                }

                return (_workflowSequence);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A selection change only restyles the labels; it does not rebuild them.
        /// </summary>
        private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedHangingProtocol":
                    UpdateSelectedHangingProtocolText();
                    break;
            }
        }

        /// <summary>
        /// Every kind of collection change leads to a full rebuild rather than an incremental
        /// update.
        /// </summary>
        private void OnDataContextEnabledHangingProtocolsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ClearWorkflowSequence();
            CreateWorkflowSequence();
        }

        private void OnEnabledHangingProtocolPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Number":
                    ClearWorkflowSequence();
                    CreateWorkflowSequence();
                    break;
            }
        }

        /// <summary>
        /// Only name labels carry a protocol in Tag and get this handler. Separators have no Tag
        /// and are not clickable.
        /// </summary>
        private void OnLabelClicked(object sender, EventArgs e)
        {
            (((sender as System.Windows.Forms.Label).Tag) as HangingProtocolViewModel).IsSelected = true;
        }

        private void InitializeDataContext(HangingProtocolSequenceViewModel dataContext)
        {
            // The row is built before any handler is attached. Protocol handlers go on every
            // protocol in HangingProtocols, not only the enabled ones, so renumbering any of them
            // rebuilds the row.
            _lblName.Text = string.Format("{0}: ", Applications.PacsViewer.Strings.WorkflowSequence);
            CreateWorkflowSequence();

            foreach (HangingProtocolViewModel hangingProtocol in dataContext.HangingProtocols)
            {
                hangingProtocol.PropertyChanged += OnEnabledHangingProtocolPropertyChanged;
            }

            dataContext.PropertyChanged += OnDataContextPropertyChanged;
            dataContext.EnabledHangingProtocols.CollectionChanged += OnDataContextEnabledHangingProtocolsCollectionChanged;
        }

        private void DeinitializeDataContext(HangingProtocolSequenceViewModel dataContext)
        {
            // Handlers are detached before the row and the heading text are cleared.
            dataContext.PropertyChanged -= OnDataContextPropertyChanged;
            dataContext.EnabledHangingProtocols.CollectionChanged -= OnDataContextEnabledHangingProtocolsCollectionChanged;

            foreach (HangingProtocolViewModel hangingProtocol in dataContext.HangingProtocols)
            {
                hangingProtocol.PropertyChanged -= OnEnabledHangingProtocolPropertyChanged;
            }

            ClearWorkflowSequence();
            _lblName.Text = string.Empty;
        }

        private void ClearWorkflowSequence()
        {
            foreach (System.Windows.Forms.Label label in InternaWorkflowSequence)
            {
                // Only name labels were given the click handler, so the Tag check limits unhooking
                // to them.
                if (label.Tag != null)
                {
                    label.Click -= OnLabelClicked;
                }

                _flowLayoutPanel.Controls.Remove(label);
            }

            InternaWorkflowSequence.Clear();
        }

        private void CreateWorkflowSequence()
        {
            // Protocols numbered 2 and 1 and named B and A give the labels A, " -> ", B. A
            // separator goes only before each name after the first, which relies on the list being
            // empty on entry, and an empty collection adds nothing.
            foreach (HangingProtocolViewModel hangingProtocol in DataContext.EnabledHangingProtocols.OrderBy(o => o.Number))
            {
                System.Windows.Forms.Label label = null;

                if (InternaWorkflowSequence.Count > 0)
                {
                    label = new System.Windows.Forms.Label() { AutoSize = true, TextAlign = ContentAlignment.MiddleCenter, Text = Separator };

                    InternaWorkflowSequence.Add(label);
                    _flowLayoutPanel.Controls.Add(label);
                }

                label = new System.Windows.Forms.Label() { AutoSize = true, TextAlign = ContentAlignment.MiddleCenter, Text = hangingProtocol.Name, Tag = hangingProtocol };
                label.Click += OnLabelClicked;

                InternaWorkflowSequence.Add(label);
                _flowLayoutPanel.Controls.Add(label);
            }

            // Bold is reapplied because the new labels start in the default style.
            UpdateSelectedHangingProtocolText();
        }

        private void UpdateSelectedHangingProtocolText()
        {
            foreach (System.Windows.Forms.Label label in InternaWorkflowSequence)
            {
                // Tags are compared by reference with the selected protocol, so separators, which
                // have no Tag, stay regular. Each pass gives every label a new Font in bold or
                // regular.
                if ((label.Tag != null) && (label.Tag == DataContext.SelectedHangingProtocol))
                {
                    label.Font = new Font(label.Font, System.Drawing.FontStyle.Bold);
                }
                else
                {
                    label.Font = new Font(label.Font, System.Drawing.FontStyle.Regular);
                }
            }
        }

        #endregion
    }
}
