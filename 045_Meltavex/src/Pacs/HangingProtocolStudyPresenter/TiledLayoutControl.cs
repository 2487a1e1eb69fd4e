using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Common.DicomData;
using Meltavex.Dicom;
using System;
using System.Windows.Forms;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public partial class TiledLayoutControl : UserControl
    {
        #region Private Fields
        /// <summary>
        /// The Rows
        /// </summary>
        private uint _rows = 1;

        /// <summary>
        /// The Columns
        /// </summary>
        private uint _columns = 1;
        #endregion

        #region Public Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TiledLayoutControl"/> class.
        /// </summary>
        public TiledLayoutControl()
        {
            InitializeComponent();

            // The button shows only an image, so the bitmap is loaded here rather than in the
            // designer.
            _layoutButton.Image = Bitmaps.GetBitmap("ChooseImageLayout", false, BitmapSize.Small);
            // Add the zoom combobox items
            // exclude not defined
            foreach (ZoomType zoomType in Enum.GetValues(typeof(ZoomType)))
            {
                // NotDefined is left out of the zoom choices, so setting Zoom to it selects
                // nothing and a later read of Zoom throws.
                if (zoomType != ZoomType.NotDefined)
                {
                    _zoom.Items.Add(new EnumComboBoxItem<ZoomType>(zoomType));
                }
            }

            // Fit is the starting choice; selecting it raises OnZoomSelectionChanged, which also
            // disables the manual level box.
            _zoom.SelectedItem = new EnumComboBoxItem<ZoomType>(ZoomType.ToFit);

            // Add the sequencing combobox items
            foreach (CinePlaybackSequencing sequencing in Enum.GetValues(typeof(CinePlaybackSequencing)))
            {
                _preferredPlaybackSequenceCombo.Items.Add(new EnumComboBoxItem<CinePlaybackSequencing>(sequencing));
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets and sets the current number of Rows.
        /// </summary>
        public uint Rows
        {
            get
            {
                return _rows;
            }
            set
            {
                _rows = value;
                // The label is refreshed on each change so it always shows the current rows by
                // columns.
                _rowsColsLabel.Text = string.Format(Strings.R_TiledLayoutControl0001, _rows, _columns);
            }
        }

        /// <summary>
        /// Gets and sets the Columns.
        /// </summary>
        public uint Columns
        {
            get
            {
                return _columns;
            }
            set
            {
                _columns = value;
                _rowsColsLabel.Text = string.Format(Strings.R_TiledLayoutControl0001, _rows, _columns);
            }
        }

        /// <summary>
        /// Gets and sets the zoom level.
        /// </summary>
        public float ZoomLevel
        {
            get
            {
                float level = 1.0f;
                // Unparsable text falls back to a level of 1.0, so callers never see an error from
                // this getter.
                if (float.TryParse(_zoomLevel.Text, out level))
                {
                    return level;
                }
                else
                {
                    return 1.0f;
                }
            }
            set
            {
                // The value is formatted with a format string held in resources, so the shown
                // precision is decided there.
                _zoomLevel.Text = value.ToString(Strings.R_TiledLayoutControl0002);
            }
        }

        /// <summary>
        /// Gets or sets the zoom.
        /// </summary>
        /// <value>The zoom.</value>
        public ZoomType Zoom
        {
            get { return ((EnumComboBoxItem<ZoomType>)_zoom.SelectedItem).EnumItem; }
            set
            {
                _zoom.SelectedItem = new EnumComboBoxItem<ZoomType>(value);
                // Only the level box is toggled here; the level label is toggled by
                // OnZoomSelectionChanged, which the selection change raises.
                if (value == ZoomType.Custom)
                {
                    _zoomLevel.Enabled = true;
                }
                else
                {
                    _zoomLevel.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the cine sequence.
        /// </summary>
        public CinePlaybackSequencing PlaybackSequence
        {
            get
            {
                return ((EnumComboBoxItem<CinePlaybackSequencing>)_preferredPlaybackSequenceCombo.SelectedItem).EnumItem;
            }
            set
            {
                _preferredPlaybackSequenceCombo.SelectedItem = new EnumComboBoxItem<CinePlaybackSequencing>(value);
            }
        }

        /// <summary>
        /// Gets or sets the desired framerate.
        /// </summary>
        /// <value>
        /// The desired fram rate.
        /// </value>
        public uint DesiredFramerate
        {
            get
            {
                return (uint)_desiredFramerate.Value;
            }
            set
            {
                _desiredFramerate.Value = Math.Max(_desiredFramerate.Minimum, Math.Min(_desiredFramerate.Maximum, value));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [auto start cine].
        /// </summary>
        /// <value><c>true</c> if [auto start cine]; otherwise, <c>false</c>.</value>
        public bool AutoStartCine
        {
            get
            {
                return _autoStartCheckBox.Checked;
            }
            set
            {
                _autoStartCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use dicom frame rate].
        /// </summary>
        /// <value><c>true</c> if [use dicom frame rate]; otherwise, <c>false</c>.</value>
        public bool UseDicomFrameRate
        {
            get
            {
                return _useDicomFrameRate.Checked;
            }
            set
            {
                _useDicomFrameRate.Checked = value;
            }
        }
        #endregion

        #region Public Events

        /// <summary>
        /// Occurs what a property in the control changes.
        /// </summary>
        public event EventHandler PropertyChanged;
        #endregion

        #region UI Event Handlers

        /// <summary>
        /// Called when the select layout button is clicked.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnSelectLayoutClicked(object sender, EventArgs e)
        {
            // The chooser offers up to 6 by 8 cells and is shown modeless, so the result arrives
            // later through FormatChosen.
            FormatChooserDialog formatChooserDialog = new FormatChooserDialog(6, 8)
            {
                CanMaximize = false,
                // Manually position this form. It is undecorated, so Windows will not position it well.
                Location = new System.Drawing.Point(Cursor.Position.X, Cursor.Position.Y),
            };
            formatChooserDialog.FormatChosen += OnFormatChosen;
            // The current grid is passed in so the chooser opens with the present layout marked.
            formatChooserDialog.NumRows = (int)_rows;
            formatChooserDialog.NumColumns = (int)_columns;
            formatChooserDialog.Show();
        }

        /// <summary>
        /// Called when the layout dialog gets a selection.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event argumetns.</param>
        private void OnFormatChosen(object sender, EventArgs e)
        {
            FormatChooserDialog formatChooserDlg = sender as FormatChooserDialog;
            if (formatChooserDlg != null)
            {
                // Fields are written directly instead of through Rows and Columns so the label is
                // set once and the event is raised once.
                _rows = (uint)formatChooserDlg.NumRows;
                _columns = (uint)formatChooserDlg.NumColumns;
                _rowsColsLabel.Text = string.Format(Strings.R_TiledLayoutControl0001, _rows, _columns);

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Called when the zooms combo box has a new selection.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnZoomSelectionChanged(object sender, EventArgs e)
        {
            // Manual zoom is detected by comparing the item's display text with a resource string,
            // so that text must match what EnumComboBoxItem shows for the manual value.
            if (_zoom.SelectedItem.ToString() == Strings.R_TiledLayoutControl0003)
            {
                // Zoom Level
                _zoomLevel.Enabled = true;
                _levelLabel.Enabled = true;
            }
            else
            {
                _zoomLevel.Enabled = false;
                _levelLabel.Enabled = false;
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the zoom level is validating.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnZoomLevelValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            float level = 1.0f;
            // Cancelling keeps focus in the box until the text parses as a number.
            if (!float.TryParse(_zoomLevel.Text, out level))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Called when the zoom level is validated.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnZoomLevelValidated(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when zoom level is changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnZoomLevelTextChanged(object sender, EventArgs e)
        {
            // Every keystroke raises PropertyChanged, even before the text parses; listeners
            // reading ZoomLevel then get 1.0 for half-typed input.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the frame rate has changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event args.</param>
        private void OnFrameRateChanged(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the auto-start flag is changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnAutoStartChanged(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the use dicom framerate flag is changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event args.</param>
        private void OnUseDicomFrameRatechanged(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the playback sequencing is changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event args.</param>
        private void OnPlaybackSequencingChanged(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
