using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Common.CrashLogger;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.DicomViewer.Interfaces;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Lightbox
{
	/// <summary>
	/// Lays out one StudyTab per open study; _tabs and _studies are parallel lists and must keep
	/// the same order and length.
	/// </summary>
	internal sealed class StudyTabControlStrip : UserControl
	{
		public delegate void SelectionChangedHandler( StudyTabControlStrip tabControl, int newIdx );

		/// <summary>
		/// The height in pixels of the top border of this control.
		/// </summary>
		private const int TOP_BORDER_WIDTH = 0;

		/// <summary>
		/// A label that is displayed when there are no study tabs.
		/// </summary>
		private Label _emptyLabel;

        private ToolTip _toolTip;
        private ScaledBitmapButton _closeButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer _components;

		/// <summary>
		/// The tabs included in this control.
		/// </summary>
		private IList<StudyTab> _tabs;

        /// <summary>
        /// The contained studies.
        /// </summary>
        private IList<StudyDocumentViewModel> _studies;
		/// <summary>
		/// The currently selected index.
		/// </summary>
		private int _selectedIdx = -1;

        /// <summary>
        /// Initializes a new instance of class <see cref="StudyTabControlStrip"/>.
        /// </summary>
        /// <param name="openStudiesManager">The OpenStudiesManager to use.</param>
        public StudyTabControlStrip(Meltavex.Pacs.DicomViewer.Interfaces.IOpenStudiesManager openStudiesManager)
        {
            _tabs = new List<StudyTab>();
            _studies = new List<StudyDocumentViewModel>();

            InitializeComponent();

            AllowDrop = true;
            Padding = new Padding(0);
            Margin = new Padding(0);

            OpenStudiesManager = openStudiesManager;
        }

		/// <summary>
		/// Gets the number of tabs included in this control.
		/// </summary>
        [Browsable(false)]
		public int ItemCount
		{
			get
			{
                return _studies.Count;
			}
		}

		/// <summary>
		/// Gets or sets the index of the selected tab.
		/// </summary>
        [Browsable(false)]
		public int SelectedIndex
		{
			get
			{
				return _selectedIdx;
			}
			set
			{
				// Values past the end are clamped to the last tab; an empty strip gives -1,
				// meaning no selection.
				if ( value >= _studies.Count )
				{
					value = _studies.Count - 1;
				}

				if ( _selectedIdx >= 0 )
				{
					_tabs[_selectedIdx].IsActive = false;
				}

				_selectedIdx = value;
				if ( _selectedIdx >= 0 )
				{
					_tabs[_selectedIdx].IsActive = true;
				}

				// Raised on every set, even when the index did not change.
				OnSelectionChanged( _selectedIdx );
			}
		}

		/// <summary>
		/// Gets or sets the selected tab.
		/// </summary>
        [Browsable(false)]
		public StudyTab SelectedItem
		{
			get
			{
				StudyTab returnStudyTab = null;
				if ( SelectedIndex >= 0 )
				{
					returnStudyTab = _tabs[SelectedIndex];
				}
				return ( returnStudyTab );
			}
		}

        internal ScaledBitmapButton SharedCloseButton
        {
            get
            {
                return _closeButton;
            }
        }

        internal ToolTip SharedTooltip
        {
            get
            {
                return _toolTip;
            }
        }

        /// <summary>
        /// Gets the study at the given index.
        /// </summary>
        public StudyDocumentViewModel this[int idx]
        {
            get
            {
                return _studies[idx];
            }
        }

		public event ObjectCancelEventHandler<CancelEventArgs<StudyDocumentViewModel>> StudyClosing;
		public event ObjectClosedEventHandler StudyClosed;

		public event StudyTabControlStrip.SelectionChangedHandler SelectionChanged;

		private void OnSelectionChanged( int newIndex )
		{
			if ( SelectionChanged != null )
			{
				SelectionChanged( this, newIndex );
			}
		}

		/// <summary>
		/// Overrides the protected <see cref="Control.OnSizeChanged"/> method.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> instance containing the event data.
		/// </param>
		protected override void OnSizeChanged( EventArgs e )
		{
			base.OnSizeChanged( e );
			RefreshTabs();
		}

		/// <summary>
		/// Handle drag and drop of study tab.
		/// </summary>
		private void OnStudyTabDragDrop( object sender, DragEventArgs e )
		{
			OnDragDrop( e );
		}

		/// <summary>
		/// Handle drag and drop of study tab.
		/// </summary>
		private void OnStudyTabDragOver( object sender, DragEventArgs e )
		{
			OnDragOver( e );
		}

		/// <summary>
		/// Called when a tab has been clicked.
		/// </summary>
		/// <param name="sender">
		/// The object that raised the event.
		/// </param>
		/// <param name="e">
		/// A <see cref="EventArgs"/> instance containing the event data.
		/// </param>
		private void OnTabClicked( object sender, EventArgs e )
		{
			// Tabs are compared by text, so clicking another tab with identical text does not
			// select it; nothing is selected while there is no selection.
			if ( SelectedItem == null || ( ( StudyTab )sender ).TabText == SelectedItem.TabText )
			{
				return;
			}

			SelectedIndex = _tabs.IndexOf( sender as StudyTab );
		}

		/// <summary>
		/// Called when a tab has been closing.
		/// </summary>
		/// <param name="sender">
		/// The object that raised the event.
		/// </param>
		/// <param name="args"> args</param>
		private void OnTabClosing( object sender, CancelEventArgs<StudyDocumentViewModel> args )
		{
			if ( StudyClosing != null )
			{
				StudyClosing( this, args );
			}
        }


		private void OnTabClosed(object sender, EventArgs e)
		{
			// Removal happens before StudyClosed is raised, so listeners see the strip without
			// this study.
			var study = (sender as StudyTab).Study;
			RemoveStudyGroup(study);

			if ( StudyClosed != null )
			{
				StudyClosed( this, study );
			}
		}

        public Meltavex.Pacs.DicomViewer.Interfaces.IOpenStudiesManager OpenStudiesManager
        {
            get;
            private set;
        }

		/// <summary>
		/// Overrides the protected <see cref="Control.Dispose(bool)"/> method.
		/// </summary>
		/// <param name="disposing">
		/// Set to <c>true</c> when the managed resources should be disposed.
		/// </param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// Dispose all children tabs.
				RemoveAll();
				_studies = null;
				_tabs = null;

				// Clean up any resources being used.
				if ( _components != null )
				{
					_components.Dispose();
				}
				if ( _toolTip != null )
				{
					_toolTip.Dispose();
					_toolTip = null;
				}
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Adds a tab for the given study unless it is already present.
		/// </summary>
		/// <param name="study">
		/// The study to add.
		/// </param>
        /// <param name="appended">Whether the study tab was newly appended.</param>
        /// <returns>The index of the tab of the study</returns>
		public int AddStudyGroup( StudyDocumentViewModel study, out bool appended )
		{
            if ( study == null )
            {
                throw new ArgumentNullException( Strings.R_StudyTabControl0010 );
            }

            // A study already present is not added twice; its existing index is returned.
            int idx = _studies.IndexOf(study);
            appended = false;
			if ( idx < 0 )
			{
                var tab = new StudyTab(study, this);
                tab.Click += OnTabClicked;
                tab.DragOver += OnStudyTabDragOver;
                tab.DragDrop += OnStudyTabDragDrop;
                _tabs.Add(tab);
                _studies.Add(study);

                idx = _studies.Count - 1;
                appended = true;

                Controls.Add(tab);
			}

            RefreshTabs();
            return idx;
        }

		public void RefreshStudyTab( StudyDocumentViewModel study, DisplaySetDocumentViewModel seriesDoc)
		{
            if( _tabs == null || study == null || study.Model == null || study.Model.DocumentData == null )
            {
                return;
            }

            // Matched by study instance UID, not by reference, skipping disposed tabs and
            // incomplete models.
            var foundTab = _tabs.FirstOrDefault( o => !o.IsDisposed && o.Study != null && o.Study.Model != null && o.Study.Model.DocumentData != null && 
                o.Study.Model.DocumentData.StudyInstanceUID == study.Model.DocumentData.StudyInstanceUID );

            if( foundTab != null )
            {
                foundTab.RefreshText(seriesDoc);
                RefreshTabs();
            }
		}

		public void RemoveAll()
		{
			// Clearing the selection first deactivates the old tab while the lists still hold it.
			SelectedIndex = -1;

			foreach ( var chlid in _tabs )
			{
				Controls.Remove( chlid );
				chlid.Click -= OnTabClicked;
				chlid.DragOver -= OnStudyTabDragOver;
				chlid.DragDrop -= OnStudyTabDragDrop;
				chlid.Dispose();
			}
			_tabs.Clear();
			_studies.Clear();

			_toolTip.RemoveAll();
			RefreshTabs();
		}

        public void RemoveStudyGroup(StudyDocumentViewModel study)
		{
            if ( study == null )
            {
                throw new ArgumentNullException( Strings.R_StudyTabControl0010 );
            }

            int idx = _studies.IndexOf(study);
            // Read before removal, since removing shifts the indices after idx.
            bool newSelection = (idx == SelectedIndex);

            if ( idx >= 0 )
            {
                var tab = _tabs[idx];

                if ( newSelection )
                {
                    // Deselect first so the setter does not touch the tab being removed.
                    SelectedIndex = -1;
                }

                _studies.Remove( study );
                _tabs.Remove( tab );

                Controls.Remove( tab );
                tab.Click -= OnTabClicked;
                tab.DragOver -= OnStudyTabDragOver;
                tab.DragDrop -= OnStudyTabDragDrop;
                tab.Dispose();
                tab = null;

                if ( newSelection )
                {
                    // The tab that took the removed index is selected, or the last one when the
                    // removed tab was the final one.
                    if (idx >= _studies.Count)
                    {
                        idx = _studies.Count - 1;
                    }
                    SelectedIndex = idx;
                }
                else if ( idx < SelectedIndex )
                {
                    // The field is changed directly so a removal before the selection keeps the
                    // same tab selected without raising SelectionChanged.
                    _selectedIdx--;
                }
                RefreshTabs();
            }
		}

		/// <summary>
		/// Refreshes the tabs in this control.
		/// </summary>
		public void RefreshTabs()
		{
			if ( _tabs.Count > 0 )
			{
				_emptyLabel.Visible = false;
				int[] idealSizes = new int[_tabs.Count];
				int width = 0;
				int i = 0;
				for ( ; i < _tabs.Count; i++ )
				{
					int idealSize = _tabs[i].IdealSize;
					idealSizes[i] = idealSize;
					width += idealSize;
				}

				// Scale tabs smaller if the width goes past the boundary of the tab control.
				if ( width > Width )
				{
					for ( i = 0; i < _tabs.Count; i++ )
					{
						// Proportional shrink. Example: ideal 300 and 200 in a 400 px strip give
						// 240 and 160; truncation can leave a few pixels at the right.
						idealSizes[i] = ( int )( ( float )idealSizes[i] / width * Width );
					}
					width = Width;
				}

				// Finally, iterate through the tabs and adjust their sizes and locations.
				int right = 0;
				for ( i = 0; i < _tabs.Count; i++ )
				{
					_tabs[i].Location = new Point( right, TOP_BORDER_WIDTH );
					_tabs[i].Width = idealSizes[i];
					_tabs[i].Height = Height;
					right += idealSizes[i];
				}
			}
			else
			{
				_emptyLabel.Visible = true;
			}
		}

		/// <summary>
		/// Required method for Designer support - do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			_components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StudyTabControlStrip));
            _emptyLabel = new Label();
            _toolTip = new ToolTip(_components);
            _closeButton = new ScaledBitmapButton();
            SuspendLayout();
            //
            // emptyLabel
            //
            _emptyLabel.BackColor = Color.Transparent;
            _emptyLabel.ForeColor = SystemColors.ControlText;
            resources.ApplyResources(_emptyLabel, "emptyLabel");
            _emptyLabel.Name = "emptyLabel";
            //
            // closeButton
            //
            resources.ApplyResources(_closeButton, "closeButton");
            _closeButton.Name = "closeButton";
            _closeButton.ScaledImage = ((Image)(resources.GetObject("closeButton.ScaledImage")));
            _toolTip.SetToolTip(_closeButton, resources.GetString("closeButton.ToolTip"));
            //
            // StudyTabControlStrip
            //
            Controls.Add(_closeButton);
            Controls.Add(_emptyLabel);
            Name = "StudyTabControl";
            resources.ApplyResources(this, "$this");
            ResumeLayout(false);
        }
    }
}
