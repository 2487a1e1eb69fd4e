/*
 * Shows one image box of a hanging protocol layout inside the layout editor, as a placeholder that
 * describes its layout instead of showing images. The bound ImageBoxDefinitionViewModel drives
 * everything. When a data context is set, LayoutImageControl builds a child panel for the layout
 * type, a grid of empty cells for Tiled and a plain panel otherwise, and lays a
 * TransparentTextPanel over it. That panel shows the short layout label in Simple mode and the
 * full LayoutDescription in the other modes. Property changes on the model either rebuild the
 * panel or refresh the text, and command 1 opens a grid chooser that writes new tile dimensions
 * back to the model. A hover timer shows the description as a tooltip while the mouse rests over
 * the panel.
 */
namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    using Strings = Meltavex.Applications.PacsViewer.Strings;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Meltavex.Applications.PacsViewer;
    using Meltavex.Libraries.WindowsControls;
    using Meltavex.Pacs.Documents;
    using Meltavex.Pacs.HangingProtocol;
    using Meltavex.Pacs.PacsViewer;
    using Meltavex.Common.ComponentModel;
    using Meltavex.Common.DicomData;

    /// <summary>
    /// Image box for editing a layout
    /// </summary>
    internal class HPEditImageBox : ImageBoxControl
    {
        /// <summary>
        /// Border width to line up with image control border in layout
        /// </summary>
        private const int BORDER_WIDTH = 4;

        #region Member Variables

        /// <summary>
        /// Image Box Info Text
        /// </summary>
        private TransparentTextPanel _imageBoxInfo;

        /// <summary>
        /// The editor mode
        /// </summary>
        private HangingProtocolEditorMode _hangingProtocolEditorMode = HangingProtocolEditorMode.Simple;

        /// <summary>
        /// The control that displays the image layout.
        /// </summary>
        private Control _imageLayoutControl;

        /// <summary>
        /// Mouse hover timer
        /// </summary>
        private Timer _mouseHoverTimer = new Timer();

        /// <summary>
        /// Last location on mouse that was processed
        /// </summary>
        private Point _lastMouseLocation = new Point(-1, -1);

        /// <summary>
        /// Label of the layout type shown in simple mode
        /// </summary>
        private string _layoutLabel = "";

        /// <summary>
        /// Tool tip
        /// </summary>
        private ToolTip _toolTip;

        /// <summary>
        /// Whether the tool tip is visible
        /// </summary>
        private bool _toolTipVisible;

        /// <summary>
        /// Original caption bar color
        /// </summary>
        private Color _originalCaptionBarColor;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the HPEditImageBox class. 
        /// </summary>
        public HPEditImageBox(HangingProtocolEditorMode editMode)
        {
            _hangingProtocolEditorMode = editMode;
            // The caption bar appears only in Edit mode; the HangingProtocolEditorMode setter
            // applies the same rule.
            this.ShowCaptionBar = _hangingProtocolEditorMode == HangingProtocolEditorMode.Edit;
            this.DoubleBuffered = true;
            this.ShowWindowMenu = false;
            this.ShowCaptionButton = false;
            this.CaptionBarHeight = (uint)SystemInformation.ToolWindowCaptionHeight;
            this.CaptionBarVisualStyle = CaptionBarVisualStyle.Flat;
            this.CaptionBarEnableColor = Color.Black;
            // The enabled caption color is saved here so that Activate can restore it after
            // DeActivate dims it.
            _originalCaptionBarColor = this.CaptionBarEnableColor;
            this.BorderStyle = ControlBorderStyle.Fixed3D;
            this.Movable = false;

            _toolTip = new ToolTip();
            _toolTip.ShowAlways = true;

            // Requires App.Instance.MainForm to exist already when the box is constructed.
            this.BackColor = App.Instance.MainForm.BackgroundColor;
            // Runs the base size handling once at construction; _imageBoxInfo is still null here,
            // so nothing is invalidated.
            OnSizeChanged(EventArgs.Empty);
            // Both indexes start at -1, which lies outside any zero-based index.
            this.ImageSetIndex = -1;
            this.DisplaySetIndex = -1;
            // The tooltip appears only after the mouse has stayed still for 500 ms, as driven by
            // OnMouseMove and OnMouseHoverTimerTick.
            _mouseHoverTimer.Interval = 500;
            _mouseHoverTimer.Tick += OnMouseHoverTimerTick;

            // For now, force minimum size
            this.MinimumHeight = 36;
            this.MinimumWidth = 36;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the actual display set index.
        /// </summary>
        public int DisplaySetIndex { get; set; }

        /// <summary>
        /// Gets or sets the requested image set index.
        /// </summary>
        public int ImageSetIndex { get; set; }

        /// <summary>
        /// Image Box Hanging Protocol Editor Mode
        /// </summary>
        public HangingProtocolEditorMode HangingProtocolEditorMode
        {
            set
            {
                _hangingProtocolEditorMode = value;
                // Changing the mode updates only the caption bar here; the info text follows at
                // the next SetImageBoxInfoText call from Activate, DeActivate or a layout rebuild.
                this.ShowCaptionBar = _hangingProtocolEditorMode == HangingProtocolEditorMode.Edit;
            }
        }

        /// <summary>
        /// Retrieves the language-specific description of this node.
        /// </summary>
        public string LayoutDescription
        {
            get
            {
                // The description is built by appending localized format strings: the layout type
                // first, then the details for that type. Cine adds the frame rate and an
                // auto-start marker, Reformat adds the operation name, and Stack and unlisted
                // types add nothing more.
                string l_description = "";
                l_description += string.Format(Strings.HPFormatDescription_Layout, EnumRes.GetEnumLocaleName(DataContext.LayoutType));
                switch (DataContext.LayoutType)
                {
                    case ImageBoxLayoutType.Tiled:
                        // Rows (Height) are passed before columns (Width), so a grid of 2 rows and
                        // 3 columns passes 2, then 3.
                        l_description += string.Format(Strings.R_HPEditImageBox0004, DataContext.TileDimensions.Height, DataContext.TileDimensions.Width);
                    // The zoom part appears only when zoom is not ToFit, and the numeric level
                    // only for Custom zoom.
                    if (DataContext.ZoomType != ZoomType.ToFit)
                    {
                        l_description += string.Format(Strings.HPFormatDescription_Zoom, EnumRes.GetEnumLocaleName(DataContext.ZoomType));
                        if (DataContext.ZoomType == ZoomType.Custom)
                        {
                            l_description += string.Format(Strings.HPFormatDescription_ZoomX, DataContext.ZoomLevel.ToString(Strings.HPFormatDescription_Zero));
                        }
                        l_description += Strings.R_HPEditImageBox0002;
                    }
                        break;
                    case ImageBoxLayoutType.Cine:
                        l_description += string.Format(Strings.R_HPEditImageBox0007, DataContext.RecommendedDisplayFrameRate);
                        if (DataContext.AutoStartCine)
                        {
                            l_description += Strings.HPFormatDescription_AutoStart;
                        }
                        break;
                    case ImageBoxLayoutType.Reformat:
                        l_description += EnumRes.GetEnumLocaleName(DataContext.ReformattingOperation);
                        break;
                    case ImageBoxLayoutType.Stack:
                        break;
                    default:
                        break;
                }
                return l_description;
            }
        }

        /// <summary>
        /// Gets the view mode for this image box.
        /// </summary>
        public override SeriesViewMode ViewMode
        {
            get
            {
                // Hardcode as image mode
                return SeriesViewMode.Unknown;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// PerformOperation
        /// </summary>
        /// <param name="command"></param>
        public override void PerformOperation(ref ImageBoxCommand command)
        {
            // Commands are matched by their raw number. Command 7 rebuilds the layout panel and is
            // also sent by OnDataContextPropertyChanged, command 1 opens the grid chooser, and
            // every other command is ignored without setting CommandStatus.
            switch (command.Command)
            {
                case 7:
                    LayoutImageControl();
                    break;
                case 1:
                    // Only handle the command if this is a tile-based layout.
                {
                    // For a layout that is not tiled, command 1 does nothing.
                    if (DataContext.LayoutType == ImageBoxLayoutType.Tiled)
                    {
                        // The chooser is created with 6 and 8, opens at the cursor's screen
                        // position and starts from the current rows and columns. It is shown
                        // modeless, so the choice comes back through OnFormatChosen.
                        FormatChooserDialog chooser = new FormatChooserDialog(6, 8);
                        chooser.Location = new System.Drawing.Point(Cursor.Position.X, Cursor.Position.Y);
                        chooser.FormatChosen += OnFormatChosen;
                        chooser.NumRows = DataContext.TileDimensions.Height;
                        chooser.NumColumns = DataContext.TileDimensions.Width;
                        chooser.Show();
                    }
                }
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Activate border
        /// </summary>
        internal void Activate()
        {
            // Restores the color saved by the last DeActivate, or the one saved at construction.
            this.CaptionBarEnableColor = _originalCaptionBarColor;
            // Requires _imageBoxInfo to exist, which it does only after a data context has built a
            // layout through LayoutImageControl.
            _imageBoxInfo.ForeColor = Color.White;
            SetImageBoxInfoText();
        }

        /// <summary>
        /// DeActivate border
        /// </summary>
        internal void DeActivate()
        {
            // The current color is saved before dimming. If DeActivate runs twice without an
            // Activate between, DimGray itself is saved and Activate then restores DimGray.
            _originalCaptionBarColor = this.CaptionBarEnableColor;
            this.CaptionBarEnableColor = Color.DimGray;
            _imageBoxInfo.ForeColor = SystemColors.GrayText;
            SetImageBoxInfoText();
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// OnSizeChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // _imageBoxInfo is null during the constructor's call and until the first layout is
            // built.
            if (_imageBoxInfo != null)
            {
                _imageBoxInfo.Invalidate();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Handles when the format dialog finishes.
        /// </summary>
        private void OnFormatChosen(object sender, EventArgs e)
        {
            FormatChooserDialog dlg = sender as FormatChooserDialog;
            // The new grid is written back as Size(columns, rows), so 3 rows by 2 columns becomes
            // Size(2, 3), and the panel is then rebuilt from it.
            if (dlg != null)
            {
                // Update 'real' image box
                DataContext.TileDimensions = new Size(dlg.NumColumns, dlg.NumRows);
                LayoutImageControl();
            }
        }

        /// <summary>
        /// Handles when properties in the data context are changed.
        /// </summary>
        private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are matched as plain strings. A tile size change rebuilds the whole
            // panel through command 7. Frame rate, auto-start and reformatting changes only run
            // SetupLabels again on the current panel to refresh its text. Other properties cause
            // no update here.
            switch (e.PropertyName)
            {
                case "TileDimensions":
                {
                    ImageBoxCommand cmd = new ImageBoxCommand(7, null);
                    PerformOperation(ref cmd);
                }
                    break;
                case "RecommendedDisplayFrameRate":
                    SetupLabels(_imageLayoutControl);
                    break;
                case "AutoStartCine":
                    SetupLabels(_imageLayoutControl);
                    break;
                case "ReformattingOperation":
                    SetupLabels(_imageLayoutControl);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// On mouse hover timer tick
        /// </summary>
        private void OnMouseHoverTimerTick(object sender, EventArgs e)
        {
            Point point = Cursor.Position;
            // The tick stops the timer, so it fires once; OnMouseMove does not start it again
            // while the tooltip is visible.
            _mouseHoverTimer.Stop();
            Point clientPoint = _imageLayoutControl.PointToClient(point);

            // The screen cursor position is converted to the layout panel's client coordinates and
            // moved 1.5 cursor heights lower, so a 32-pixel cursor places the tooltip 48 pixels
            // below the pointer.
            _toolTip.Show(this.LayoutDescription, this, new Point(clientPoint.X, clientPoint.Y + (int)(Cursor.Current.Size.Height * 1.5f)));
            _toolTipVisible = true;
        }

        /// <summary>
        /// Handle the mouse leaving the control
        /// </summary>
        private void OnMouseLeave(object sender, EventArgs e)
        {
            // Leaving cancels a pending tooltip but does not hide one that is already shown.
            _mouseHoverTimer.Stop();
        }

        /// <summary>
        /// On mouse message
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Any real movement hides the tooltip and cancels the pending tick; a repeated event
            // at the same point does not.
            if (TestPoint(e.Location) == false)
            {
                _toolTip.Hide(this);
                _toolTipVisible = false;
                _mouseHoverTimer.Stop();
            }

            // Because a movement has just stopped the timer, Start begins a fresh 500 ms count
            // from the last move.
            if (_toolTipVisible == false)
            {
                _mouseHoverTimer.Start();
            }

            // Kept for the next TestPoint comparison; the starting value of (-1, -1) matches no
            // real location.
            _lastMouseLocation = e.Location;
        }

        /// <summary>
        /// Initializes the specified data context.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        protected override void InitializeDataContext(ImageBoxDefinitionViewModel dataContext)
        {
            LayoutImageControl();
            base.InitializeDataContext(dataContext);
            // The handler is attached here and detached in DeinitializeDataContext, so the box
            // reacts only to the model it currently shows.
            dataContext.PropertyChanged += OnDataContextPropertyChanged;
        }

        /// <summary>
        /// Deinitializes the specified data context.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        protected override void DeinitializeDataContext(ImageBoxDefinitionViewModel dataContext)
        {
            base.DeinitializeDataContext(dataContext);
            dataContext.PropertyChanged -= OnDataContextPropertyChanged;
        }

        /// <summary>
        /// Lays out the image control.
        /// </summary>
        private void LayoutImageControl()
        {
            // The old panel is removed and disposed before the new one is built. Disposing it also
            // disposes child controls it still holds, such as _imageBoxInfo, which is why
            // SetupLabels checks IsDisposed.
            if ( _imageLayoutControl != null )
            {
                base.Controls.Remove(_imageLayoutControl);
                _imageLayoutControl.Dispose();
            }

            // Cine, Reformat and Stack all get an empty panel and differ only in their label;
            // Stack, like Reformat, uses the reformatting operation name.
            switch (DataContext.LayoutType)
            {
                case ImageBoxLayoutType.Tiled:
                    _imageLayoutControl = SetupTiledPanel();
                    _layoutLabel = Strings.ImageBoxLayoutType_Tiled;
                    break;
                case ImageBoxLayoutType.Cine:
                    _imageLayoutControl = SetupEmptyPanel();
                    _layoutLabel = Strings.ImageBoxLayoutType_Cine;
                    break;
                case ImageBoxLayoutType.Reformat:
                    _imageLayoutControl = SetupEmptyPanel();
                    _layoutLabel = EnumRes.GetEnumLocaleName(DataContext.ReformattingOperation);
                    break;
                case ImageBoxLayoutType.Stack:
                    _imageLayoutControl = SetupEmptyPanel();
                    _layoutLabel = EnumRes.GetEnumLocaleName(DataContext.ReformattingOperation);
                    break;
                default:
                    break;
            }

            if (_imageLayoutControl != null)
            {
                SetupLabels(_imageLayoutControl);
                base.Controls.Add(_imageLayoutControl);
            }
        }

        /// <summary>
        /// Sets up a tiled panel.
        /// </summary>
        /// <returns>The control that just got set up.</returns>
        private Control SetupTiledPanel()
        {
            // Builds a Panel that holds a TableLayoutPanel whose rows and columns share the space
            // equally by percent. The cells carry no child controls and are drawn only as single
            // borders. The mouse handlers sit on the grid, which fills the container, so hovering
            // over the cells works.
            uint i = 0;

            Panel tileContainer = new Panel();
            tileContainer.Dock = DockStyle.Fill;
            tileContainer.Visible = true;
            tileContainer.Enabled = true;

            TableLayoutPanel editTileLayout = new TableLayoutPanel();
            editTileLayout.Dock = DockStyle.Fill;
            editTileLayout.ForeColor = Color.White;
            editTileLayout.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;

            // Default row styles are cleared, so only the equal percent styles added below apply.
            editTileLayout.RowStyles.Clear();
            editTileLayout.MouseLeave += OnMouseLeave;
            editTileLayout.MouseMove += OnMouseMove;
            editTileLayout.Cursor = Cursors.Hand;

            tileContainer.Controls.Add(editTileLayout);

            for (i = 0; i < DataContext.TileDimensions.Height; i++)
            {
                // Each row gets 100 divided by Height percent, so 3 rows give three styles of 33.3
                // percent that add up to 100.
                editTileLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0f / DataContext.TileDimensions.Height));
            }

            editTileLayout.ColumnStyles.Clear();

            for (i = 0; i < DataContext.TileDimensions.Width; i++)
            {
                editTileLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0f / DataContext.TileDimensions.Width));
            }

            // The counts are set to match the styles added above.
            editTileLayout.RowCount = DataContext.TileDimensions.Height;
            editTileLayout.ColumnCount = DataContext.TileDimensions.Width;

            editTileLayout.Visible = true;

            return tileContainer;
        }

        /// <summary>
        /// Sets up an empty panel.
        /// </summary>
        /// <returns></returns>
        private Control SetupEmptyPanel()
        {
            // Non-tiled layouts get a blank panel with the same mouse handlers and hand cursor as
            // the grid, so the hover tooltip works there too.
            Panel panel = new Panel { Dock = DockStyle.Fill, Visible = true, Enabled = true };
            panel.MouseLeave += OnMouseLeave;
            panel.MouseMove += OnMouseMove;
            panel.Cursor = Cursors.Hand;

            return panel;
        }

        /// <summary>
        /// Sets up the labels.
        /// </summary>
        private void SetupLabels(Control panel)
        {
            // Create Image Box Info Text.
            if ((_imageBoxInfo == null) || (_imageBoxInfo.IsDisposed))
            {
                // The info panel is created only when it is missing or was disposed together with
                // an earlier layout panel; its position and anchor keep it at the top left.
                _imageBoxInfo = new TransparentTextPanel();
                _imageBoxInfo.Cursor = Cursors.Hand;
                _imageBoxInfo.Location = new System.Drawing.Point(2, 2);
                _imageBoxInfo.ForeColor = System.Drawing.Color.White;
                _imageBoxInfo.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
            }
            SetImageBoxInfoText();
            // Adding it moves it off any earlier parent, and BringToFront lifts it above the grid
            // so the text stays visible.
            panel.Controls.Add(_imageBoxInfo);
            _imageBoxInfo.BringToFront();
        }

        /// <summary>
        /// Sets the image box info text
        /// </summary>
        private void SetImageBoxInfoText()
        {
            // Simple mode shows only the short label chosen in LayoutImageControl; Edit and any
            // other mode show the full LayoutDescription.
            if (_hangingProtocolEditorMode == HangingProtocolEditorMode.Simple)
            {
                _imageBoxInfo.DisplayText = _layoutLabel;
            }
            else
            {
                _imageBoxInfo.DisplayText = this.LayoutDescription;
            }

        }

        /// <summary>
        // Test MousePoint
        /// </summary>
        private bool TestPoint(Point point)
        {
            Rectangle rect = new Rectangle(0, 0, 1, 1);
            // The 1x1 rectangle at the origin contains only (0, 0), so the result is true only
            // when both differences are zero. A move from (10, 10) to (11, 10) gives (1, 0) and
            // returns false.
            return rect.Contains(new Point(Math.Abs(_lastMouseLocation.X - point.X), Math.Abs(_lastMouseLocation.Y - point.Y)));
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// IsInputKey
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool IsInputKey(Keys keyData)
        {
            // Returning true makes every key, arrows and Tab included, an input key that this
            // control receives instead of the form using it for navigation.
            return true;
        }
        #endregion
    }
}
