/*
 * Builds a viewer grid with one row per loaded series plus a final fusion row, across three
 * fixed-orientation columns, and places two 3D MIP viewers beside it. CreateInitialControls
 * creates every cell and shares one camera per column across all rows, plus one MIP camera between
 * both MIP viewers. DoLayout must run after it, because it reads _switchableControls and the MIP
 * containers: it puts the cells in a TiledLayoutPanel on the left of a vertical split and the MIPs
 * in a horizontal split on the right. Row, column and MIP visibility are changed by the static
 * command list and by ApplyPrefs, and SavePrefs writes visibility, splits and color maps back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Controls.Dialogs;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    /// <summary>
    /// A layout panel supporting sets of axial-coronal-sagittal views.
    /// </summary>
    public class LayoutPanelFusion : LayoutPanel
    {
        #region Private Data Members

        /// <summary>
        /// One localized label per column, filled by SetColumnNames and read through ColumnName;
        /// null until SetColumnNames runs.
        /// </summary>
        private string[] _columnNames;
        /// <summary>
        /// One label per row (length _rowCount), filled by SetRowNames; the last entry is the
        /// fusion row's label.
        /// </summary>
        private string[] _rowNames;
        /// <summary>
        /// Maps column index to orientation: 0 axial, 1 coronal, 2 sagittal. The column commands
        /// hard-code these same indices.
        /// </summary>
        private FixedView[] _fixedViews;
        
        /// <summary>
        /// Localized label for each orientation, looked up through _fixedViews when column names
        /// are built.
        /// </summary>
        private Dictionary<FixedView, string> _localizedColNames;
        /// <summary>
        /// Outer split: Panel1 holds the tiled grid and Panel2 holds _splitH, so collapsing Panel2
        /// hides both MIP viewers at once.
        /// </summary>
        private SplitContainer _splitV;
        /// <summary>
        /// Inner split on the right side: Panel1 holds the first MIP viewer and Panel2 holds the
        /// second.
        /// </summary>
        private SplitContainer _splitH;
        /// <summary>
        /// First-series MIP viewer, created in CreateInitialControls and placed by DoLayout.
        /// </summary>
        private SwitchableContainer _mipContainer1;
        /// <summary>
        /// Second-series MIP viewer, set up the same way as the first.
        /// </summary>
        private SwitchableContainer _mipContainer2;

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Return a list of the commands that can be executed on this layout.
        /// This is a list of all possible commands for any quantity of viewers in this panel, though not all may be useful or applicable.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<IMeltavexCommand> GetFusionCommands()
        {
            List<IMeltavexCommand> commands = new List<IMeltavexCommand>();
            LayoutPanelFusionCommand cmd;
            string menu = Strings.MenuItemLayout;

            // Column commands pass indices 0, 1 and 2, which must match the _fixedViews order. All
            // three share group "COL", and each shows as checked while its column is visible.
            commands.Add(cmd = new LayoutPanelFusionCommand("Fusion_Ax", new String[] { menu, Strings.FusedAxial }));
            cmd.Group = "COL";
            cmd.Fusion = true;
            cmd.LicenseRestrictions = LicensedFeature.Fusion;
            cmd.GetAppearance = (fl) => (fl.ColumnIsVisible(0) ? CommandAppearance.Checked : CommandAppearance.None)
                ;
            cmd.Execute = (fl) => fl.ToggleColumn(0);

            commands.Add(cmd = new LayoutPanelFusionCommand("Fusion_Cor", new String[] { menu, Strings.FusedCoronal }));
            cmd.Group = "COL";
            cmd.Fusion = true;
            cmd.LicenseRestrictions = LicensedFeature.Fusion;
            cmd.GetAppearance = (fl) => (fl.ColumnIsVisible(1) ? CommandAppearance.Checked : CommandAppearance.None);
            cmd.Execute = (fl) => fl.ToggleColumn(1);

            commands.Add(cmd = new LayoutPanelFusionCommand("Fusion_Sag", new String[] { menu, Strings.FusedSagittal }));
            cmd.Group = "COL";
            cmd.Fusion = true;
            cmd.LicenseRestrictions = LicensedFeature.Fusion;
            cmd.GetAppearance = (fl) => (fl.ColumnIsVisible(2) ? CommandAppearance.Checked : CommandAppearance.None);
            cmd.Execute = (fl) => fl.ToggleColumn(2);

            // Row commands address rows 0, 1 and 2. With two loaders, CreateInitialControls makes
            // three rows and row 2 is the fusion row, which matches the third label.
            commands.Add(cmd = new LayoutPanelFusionCommand("Fusion_Row1", new String[] { menu, Strings.MenuItemSeries1}));
            cmd.Group = "ROW";
            cmd.Fusion = true;
            cmd.LicenseRestrictions = LicensedFeature.Fusion;
            cmd.GetAppearance = (fl) => (fl.RowIsVisible(0) ? CommandAppearance.Checked : CommandAppearance.None);
            cmd.Execute = (fl) => fl.ToggleRow(0);

            commands.Add(cmd = new LayoutPanelFusionCommand("Fusion_Row2", new String[] { menu, Strings.MenuItemSeries2}));
            cmd.Group = "ROW";
            cmd.Fusion = true;
            cmd.LicenseRestrictions = LicensedFeature.Fusion;
            cmd.GetAppearance = (fl) => (fl.RowIsVisible(1) ? CommandAppearance.Checked : CommandAppearance.None);
            cmd.Execute = (fl) => fl.ToggleRow(1);

            commands.Add(cmd = new LayoutPanelFusionCommand("Fusion_Row3", new String[] { menu, Strings.MenuItemFusion}));
            cmd.Group = "ROW";
            cmd.Fusion = true;
            cmd.LicenseRestrictions = LicensedFeature.Fusion;
            cmd.GetAppearance = (fl) => (fl.RowIsVisible(2) ? CommandAppearance.Checked : CommandAppearance.None);
            cmd.Execute = (fl) => fl.ToggleRow(2);

            // MIP commands flip the property, and its setter handles collapsing the split panels
            // and re-zooming.
            commands.Add(cmd = new LayoutPanelFusionCommand("Fusion_MIP1", new String[] { menu, Strings.Series13DMIP }));
            cmd.Group = "FMIP";
            cmd.Fusion = true;
            cmd.LicenseRestrictions = LicensedFeature.Fusion;
            cmd.GetAppearance = (fl) => (fl.MIP1Visible ? CommandAppearance.Checked : CommandAppearance.None);
            cmd.Execute = (fl) => fl.MIP1Visible = !fl.MIP1Visible;

            commands.Add(cmd = new LayoutPanelFusionCommand("Fusion_MIP2", new String[] { menu, Strings.Series23DMIP }));
            cmd.Group = "FMIP";
            cmd.Fusion = true;
            cmd.LicenseRestrictions = LicensedFeature.Fusion;
            cmd.GetAppearance = (fl) => (fl.MIP2Visible ? CommandAppearance.Checked : CommandAppearance.None);
            cmd.Execute = (fl) => fl.MIP2Visible = !fl.MIP2Visible;

            // This command has no Group, and its menu path is a single entry rather than sitting
            // under the layout menu item.
            commands.Add(cmd = new LayoutPanelFusionCommand("Fusion_Alignment", new string[] { Strings.MenuItemFusionAlignment }));
            cmd.Fusion = true;
            cmd.Quality = CodeQuality.Release;
            cmd.LicenseRestrictions = LicensedFeature.Fusion;
            cmd.Execute = (flp) =>
            {
                // unsubscribe before we manipulate the volume
                foreach (var switchableControl in flp.SwitchableControls)
                {
                    // Cells without a drawing container are skipped, both here and when
                    // resubscribing.
                    if (switchableControl != null && switchableControl.DrawingContainer != null)
                    {
                        switchableControl.DrawingContainer.UnsubscribeFromChangeSignal();
                    }
                }

                // show dialog
                using (var pacsAlignDialog = new FusionDialog(flp.Scene))
                {
                    // ShowDialog blocks until the dialog closes, so resubscription waits until
                    // alignment is finished.
                    var dr = pacsAlignDialog.ShowDialog();

                    // subscribe again
                    foreach (var switchableControl in flp.SwitchableControls)
                    {
                        if (switchableControl != null && switchableControl.DrawingContainer != null)
                        {
                            // Resubscription happens whatever the dialog result, so a cancelled
                            // dialog still leaves every viewer receiving changes.
                            switchableControl.DrawingContainer.SubscribeToChangeSignal();
                        }
                    }

                    // Only on OK is the bounding box recomputed, then the change signal fired
                    // once, so the resubscribed viewers redraw against the new bounds.
                    if (dr == DialogResult.OK)
                    {
                        flp.Scene.OnBoundingBoxChanged();
                        flp.Scene.ChangeSignal.Fire(null, false);
                    }
                }
            };

            return commands;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The default of 3 suits two series plus fusion; CreateInitialControls overwrites it with
        /// the loader count plus one.
        /// </summary>
        private int _rowCount = 3; // min 3
        private int _columnCount = 3;

        /// <summary>
        /// Sets up only the column order and labels; no child controls exist until
        /// CreateInitialControls and DoLayout run.
        /// </summary>
        internal LayoutPanelFusion()
        {
            _fixedViews = new FixedView[] { FixedView.Axial, FixedView.Coronal, FixedView.Sagittal };
            _localizedColNames = new Dictionary<FixedView, string>()
            {
                { FixedView.Axial, Strings.MenuItemAxial },
                { FixedView.Coronal, Strings.MenuItemCoronal },
                { FixedView.Sagittal, Strings.MenuItemSagittal }
            };
        }

        /// <summary>
        /// Chains to the parameterless constructor so the column setup still happens, then gives
        /// the provider to both the panel and its scene.
        /// </summary>
        internal LayoutPanelFusion(IGraphicsProvider graphicsProvider) : this()
        {
            GraphicsProvider = graphicsProvider;
            Scene.GraphicsProvider = graphicsProvider;
        }

        /// <summary>
        /// Get, or sets, the visibility of the first column 3DMIP.
        /// </summary>
        public bool MIP1Visible
        {
            // MIP1 counts as visible only when the whole right side is shown and its own half of
            // _splitH is not collapsed.
            get { return !(_splitV.Panel2Collapsed || _splitH.Panel1Collapsed); }

            // Showing MIP1 while the right side is collapsed also collapses MIP2's half, so only
            // MIP1 appears. Hiding MIP1 when MIP2 is already collapsed collapses the whole right
            // side instead, so the grid takes the full width. Example: both shown, then MIP1 is
            // set false and only MIP2 remains; then MIP2 is set false and _splitV.Panel2
            // collapses.
            set
            {
                SuspendLayout();

                if (value)
                {
                    if (_splitV.Panel2Collapsed)
                    {
                        _splitH.Panel2Collapsed = true;
                        _splitV.Panel2Collapsed = false;
                    }
                    else
                    {
                        _splitH.Panel1Collapsed = false;
                    }
                }
                else
                {
                    if (_splitH.Panel2Collapsed)
                    {
                        _splitV.Panel2Collapsed = true;
                    }
                    else
                    {
                        _splitH.Panel1Collapsed = true;
                    }
                }

                // ResumeLayout(false) skips an immediate layout pass. The getters are re-read
                // afterwards so only viewers that ended up visible are zoomed to their new size.
                ResumeLayout(false);
                if (MIP1Visible)
                {
                    _mipContainer1.DrawingContainer.ZoomToFill();
                }

                if (MIP2Visible)
                {
                    _mipContainer2.DrawingContainer.ZoomToFill();
                }
            }
        }

        /// <summary>
        /// Get, or sets, the visibility of the second column 3DMIP.
        /// </summary>
        public bool MIP2Visible
        {
            // MIP2 counts as visible only when the right side is shown and _splitH.Panel2 is not
            // collapsed; the setter below mirrors MIP1's with the panel roles swapped.
            get { return !(_splitV.Panel2Collapsed || _splitH.Panel2Collapsed); }

            set
            {
                SuspendLayout();

                if (value)
                {
                    if (_splitV.Panel2Collapsed)
                    {
                        _splitH.Panel1Collapsed = true;
                        _splitV.Panel2Collapsed = false;
                    }
                    else
                    {
                        _splitH.Panel2Collapsed = false;
                    }
                }
                else
                {
                    // If MIP1's half is already collapsed, hiding MIP2 collapses the whole right
                    // side rather than leaving an empty area.
                    if (_splitH.Panel1Collapsed)
                    {
                        _splitV.Panel2Collapsed = true;
                    }
                    else
                    {
                        _splitH.Panel2Collapsed = true;
                    }
                }

                ResumeLayout(false);
                if (MIP1Visible)
                {
                    _mipContainer1.DrawingContainer.ZoomToFill();
                }

                if (MIP2Visible)
                {
                    _mipContainer2.DrawingContainer.ZoomToFill();
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Has no bounds check: column must be 0 to _columnCount - 1, and SetColumnNames must have
        /// run.
        /// </summary>
        private string ColumnName(int column)
        {
            return _columnNames[column];
        }

        /// <summary>
        /// Has no bounds check: row must be below _rowCount, and SetRowNames must have run.
        /// </summary>
        private string RowName(int row)
        {
            return _rowNames[row];
        }

        /// <summary>
        /// Create a scene and a container.
        /// </summary>
        protected override void CreateInitialControls(IEnumerable<IImageLoader> loaders)
        {
            // The list is rebuilt in row-major order (index = column + row * 3), with the two MIP
            // viewers appended after the grid cells; DoLayout relies on this order.
            _switchableControls = new List<SwitchableContainer>();
            List<ICamera> cameras = new List<ICamera>(_columnCount);
            // One row per loader plus one final row for fusion; with two loaders this gives 3 rows
            // and 9 grid cells.
            _rowCount = loaders.Count() + 1;

            for (int row = 0; row < _rowCount; ++row)
            {
                for (int column = 0; column < _columnCount; ++column)
                {
                    FixedView fixedView = _fixedViews[column];
                    SwitchableContainer controlCell;

                    // Only the last row gets fusion containers; the other rows get plain
                    // containers.
                    if (row == _rowCount - 1)
                    {
                        controlCell = new SwitchableFusionContainer();
                    }
                    else
                    {
                        controlCell = new SwitchableContainer();
                    }

                    _switchableControls.Add(controlCell);
                    controlCell.Dock = DockStyle.Fill;
                    controlCell.Margin = new Padding(0);
                    controlCell.Padding = new Padding(0);

                    // Row 0 creates one camera per column, and later rows reuse that same camera
                    // object, so every view in a column shares one camera. A later-row cell is
                    // initialized only when its column's camera is non-null.
                    if (row == 0)
                    {
                        cameras.Add(CameraModel.CreateCamera(fixedView));
                        controlCell.DoInit(_scene, cameras[column]);
                    }
                    else if (cameras[column] != null)
                    {
                        controlCell.DoInit(_scene, cameras[column]);
                    }

                    controlCell.ImageCaptured += OnChildImageCaptured;
                    controlCell.ContainerResetAll += ResetAllContainers_EventHandler;

                    // Series rows get their loader's presentation id. The fusion row, whose index
                    // equals the loader count, gets none.
                    if (row < loaders.Count())
                    {
                        controlCell.GuidLoader = loaders.ElementAt(row).PresentationId;
                    }
                }
            }

            // A single 3D MIP camera is shared by both MIP viewers.
            ICamera threeDMIPCamera = CameraModel.CreateCamera(FixedView.ThreeDMIP);
            _mipContainer1 = new SwitchableContainer();
            _mipContainer1.Dock = DockStyle.Fill;
            _mipContainer1.Margin = new Padding(0);
            _mipContainer1.Padding = new Padding(0);
            _mipContainer1.DoInit(_scene, threeDMIPCamera);
            _mipContainer1.ImageCaptured += OnChildImageCaptured;
            _mipContainer1.ContainerResetAll += ResetAllContainers_EventHandler;
            // MIP1 shows the first loader and MIP2 the second, so ElementAt(1) needs at least two
            // loaders or it throws ArgumentOutOfRangeException.
            _mipContainer1.GuidLoader = loaders.ElementAt(0).PresentationId;
            // Max blending gives the maximum intensity projection for this series' volume.
            _mipContainer1.DrawingContainer.GetVolumeSettings(_mipContainer1.GuidLoader).BlendingTechnique = BlendingTechnique.Max;

            _mipContainer2 = new SwitchableContainer();
            _mipContainer2.Dock = DockStyle.Fill;
            _mipContainer2.Margin = new Padding(0);
            _mipContainer2.Padding = new Padding(0);
            _mipContainer2.DoInit(_scene, threeDMIPCamera);
            _mipContainer2.ImageCaptured += OnChildImageCaptured;
            _mipContainer2.ContainerResetAll += ResetAllContainers_EventHandler;
            _mipContainer2.GuidLoader = loaders.ElementAt(1).PresentationId;
            _mipContainer2.DrawingContainer.GetVolumeSettings(_mipContainer2.GuidLoader).BlendingTechnique = BlendingTechnique.Max;

            // With two loaders, the MIP viewers end up at indices 9 and 10, after the grid cells.
            _switchableControls.Add(_mipContainer1);
            _switchableControls.Add(_mipContainer2);
        }

        private void SetRowNames()
        {
            // The "as" casts yield null unless the scene exposes List<string> instances.
            var modalities = Scene.ImageModalities as List<string>;
            var guids = Scene.ImageGuids as List<string>;
            _rowNames = new string[_rowCount];

            // With no guids, the array keeps its null entries, including the fusion row's label.
            if (guids.Count > 0)
            {
                for (int i = 0; i < guids.Count; ++i)
                {
                    string modality = "";
                    // The modality is used only when there is one per guid; otherwise the guid
                    // text labels the row. Example: guids of count 2 and modalities CT and PT give
                    // the series label plus "1: CT" and "2: PT".
                    if (modalities.Count == guids.Count)
                    {
                        modality = modalities[i];
                    }
                    else
                    {
                        modality = guids[i].ToString();
                    }
                    _rowNames[i] = String.Format("{0} {1}", Strings.MenuItemSeries, i + 1);
                    _rowNames[i] += ": " + modality;
                }
                // The last row always gets the fusion label, matching the fusion row built in
                // CreateInitialControls.
                _rowNames[_rowCount - 1] = Strings.MenuItemFusion;
            }
        }

        private void SetColumnNames()
        {
            _columnNames = new string[_columnCount];

            for (int column = 0; column < _columnCount; ++column)
            {
                // Each column's label follows _fixedViews, so column 0 gets the axial label.
                _columnNames[column] = _localizedColNames[_fixedViews[column]];
            }
        }

        /// <summary>
        /// Layout the panel based on the model state
        /// </summary>
        protected override void DoLayout()
        {
            SuspendLayout();

            // Old controls are cleared before new splits are built; the MIP setters then act on
            // these fresh split instances.
            ClearControls();
            ResetLastSize();

            _splitV = new SplitContainer()
            {
                SplitterWidth = 2,
                BackColor = System.Drawing.Color.White,
                Dock = DockStyle.Fill,
                Orientation = System.Windows.Forms.Orientation.Vertical
            };
            _splitV.Panel1.BackColor = System.Drawing.Color.Black;
            _splitV.Panel2.BackColor = System.Drawing.Color.Black;

            _splitH = new SplitContainer()
            {
                SplitterWidth = 2,
                BackColor = System.Drawing.Color.White,
                Dock = DockStyle.Fill,
                Orientation = System.Windows.Forms.Orientation.Horizontal
            };
            _splitH.Panel1.BackColor = System.Drawing.Color.Black;
            _splitH.Panel2.BackColor = System.Drawing.Color.Black;

            _splitH.Panel1.Controls.Add(_mipContainer1);
            _splitH.Panel2.Controls.Add(_mipContainer2);

            // The grid is _rowCount by _columnCount, so each cell has one slot.
            _tiledPanel = new TiledLayoutPanel(_rowCount, _columnCount);
            _tiledPanel.Dock = DockStyle.Fill;

            for (int r = 0; r < _rowCount; ++r)
            {
                for (int c = 0; c < _columnCount; ++c)
                {
                    // The literal 3 matches _columnCount and the row-major order in which
                    // CreateInitialControls filled _switchableControls.
                    _tiledPanel.Table.Controls.Add(_switchableControls[c + (r * 3)], c, r);
                }
            }

            _splitV.Panel1.Controls.Add(_tiledPanel);
            _splitV.Panel2.Controls.Add(_splitH);

            _tiledPanel.Table.Layout += LayoutUpdated_EventHandler;
            Controls.Add(_splitV);

            // The grid gets three quarters of the width by integer math; for example a width of
            // 800 puts the splitter at 600, leaving the rest to the MIPs.
            _splitV.SplitterDistance = (this.Width * 3) / 4;

            // Preferences are applied only after the grid and splits exist, because ApplyPrefs
            // toggles rows, columns and MIP panels.
            ApplyPrefs();

            ResumeLayout(true);
            PerformLayout();
        }

        private bool ColumnIsVisible(int column)
        {
            return !_tiledPanel.ColHidden(column);
        }

        private bool RowIsVisible(int row)
        {
            return !_tiledPanel.RowHidden(row);
        }

        private void ToggleColumn(int column)
        {
            _tiledPanel.SuspendLayout();
            // "hidden" is true when the column was visible and is now being hidden.
            var hidden = ColumnIsVisible(column);
            if (hidden)
            {
                _tiledPanel.HideCol(column);
            }
            else
            {
                _tiledPanel.ShowCol(column);
            }

            // Each cell in the column is shown only if the column is now shown and the cell's own
            // row is visible, so hidden rows stay hidden.
            foreach (Control c in _tiledPanel.Table.Controls)
            {
                var cellPosition = _tiledPanel.Table.GetPositionFromControl(c);
                if (cellPosition.Column == column)
                {
                    c.Visible = !hidden && RowIsVisible(cellPosition.Row);
                }
            }

            // If every column ends up hidden, ShowAll restores everything, so the grid never goes
            // fully blank.
            if (_tiledPanel.VisibleCols < 1)
            {
                ShowAll();
            }
            _tiledPanel.ResumeLayout();
        }

        /// <summary>
        /// Toggle visibility of set in row.
        /// </summary>
        public void ToggleRow(int row)
        {
            _tiledPanel.SuspendLayout();
            // As in ToggleColumn, "hidden" means the row was visible and is now being hidden.
            var hidden = RowIsVisible(row);
            if (hidden)
            {
                _tiledPanel.HideRow(row);
            }
            else
            {
                _tiledPanel.ShowRow(row);
            }

            foreach (Control c in _tiledPanel.Table.Controls)
            {
                var cellPosition = _tiledPanel.Table.GetPositionFromControl(c);
                if (cellPosition.Row == row)
                {
                    // A cell in this row is shown only if the row is now shown and its column is
                    // visible.
                    c.Visible = !hidden && ColumnIsVisible(cellPosition.Column);
                }
            }

            // Hiding the last visible row restores all rows and columns instead.
            if (_tiledPanel.VisibleRows < 1)
            {
                ShowAll();
            }
            _tiledPanel.ResumeLayout();
        }

        /// <summary>
        /// Reset any hidden columns and rows to show
        /// </summary>
        public void ShowAll()
        {
            // ShowAll resets only the grid's rows, columns and cells; the MIP split panels keep
            // their state.
            for (int col = 0; col < _tiledPanel.Cols; ++col)
            {
                _tiledPanel.ShowCol(col);
            }
            for (int row = 0; row < _tiledPanel.Rows; ++row)
            {
                _tiledPanel.ShowRow(row);
            }

            foreach (Control c in _tiledPanel.Table.Controls)
            {
                c.Visible = true;
            }
        }

        /// <summary>
        /// Called if we did not successfully load into this layout panel
        /// </summary>
        protected override void HandleCancelledLoading()
        {
            DisplayErrorMessage(Strings.ProgressCancelFusion);
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Apply preferences
        /// </summary>
        protected override void ApplyPrefs()
        {
            // The saved state is reconciled with the current state by toggling only where they
            // differ, because ToggleRow and ToggleColumn flip visibility rather than set it.
            base.ApplyPrefs();

            if (_prefs != null && _tiledPanel != null)
            {
                for (int i = 0; i < _rowCount; ++i)
                {
                    // RowsProperties is indexed up to _rowCount - 1 here without a length check,
                    // unlike in SavePrefs.
                    if (_prefs.RowsProperties[i].Visible != (this.RowIsVisible(i)))
                    {
                        this.ToggleRow(i);
                    }
                }

                for (int i = 0; i < _columnCount; ++i)
                {
                    if (_prefs.ColumnsProperties[i].Visible != (this.ColumnIsVisible(i)))
                    {
                        this.ToggleColumn(i);
                    }
                }

                // MIP visibility is restored only when at least two entries are saved.
                if (_prefs.FusionMIP != null && _prefs.FusionMIP.Length > 1)
                {
                    this.MIP1Visible = _prefs.FusionMIP[0].Visible;
                    this.MIP2Visible = _prefs.FusionMIP[1].Visible;
                }

                LayoutPanel.ApplyLayoutSplits(this, _prefs.LayoutSplits);

                // following this, we should make sure that any images loaded into this panel respect the saved color map 
                for (int i = 0; i < Scene.ImageLoaders.Count; i++)
                {
                    // Color settings are read from and written to each loader's axial-view volume
                    // settings.
                    var settings = Scene.GetVolumeSettingsByGuidAndFixedView(Scene.ImageLoaders[i].PresentationId, FixedView.Axial);
                    // Color maps are restored only when there is at least one saved entry per
                    // loaded image.
                    if (this._prefs.ColorMapContainers.Length >= Scene.ImageLoaders.Count)
                    {
                        if (_prefs.ColorMapContainers[i].Color != null)
                        {
                            // Inversion is applied even when the saved name is empty, in which
                            // case the current color map is kept.
                            settings.Inverted = _prefs.ColorMapContainers[i].Color.Inverted;

                            var cmName = _prefs.ColorMapContainers[i].Color.ColorMapName;

                            if (!String.IsNullOrEmpty(cmName))
                            {
                                settings.ColorMap = ColorMap.GetNamedColorMap(cmName);
                            }
                        }

                        if (_prefs.ColorMapContainers[i].FusionColor != null)
                        {
                            // The fusion overlay's inversion and map are restored separately from
                            // the base image's, following the same rules.
                            settings.FusionInverted = _prefs.ColorMapContainers[i].FusionColor.Inverted;

                            var cmName = _prefs.ColorMapContainers[i].FusionColor.ColorMapName;

                            if (!String.IsNullOrEmpty(cmName))
                            {
                                settings.FusionColorMap = ColorMap.GetNamedColorMap(cmName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Save preferences
        /// </summary>
        protected override void SavePrefs()
        {
            // Base preferences are saved first, then the method returns early when there is no
            // preference object or scene.
            base.SavePrefs();

            if (_prefs == null || Scene == null)
            {
                return;
            }

            if (_tiledPanel != null)
            {
                for (int i = 0; i < _columnCount; ++i)
                {
                    // Each entry is checked for length and null, so shorter preference arrays are
                    // written only partway.
                    if (i < _prefs.ColumnsProperties.Length && _prefs.ColumnsProperties[i] != null)
                    {
                        _prefs.ColumnsProperties[i].Visible = this.ColumnIsVisible(i);
                    }
                }

                for (int i = 0; i < _rowCount; ++i)
                {
                    if (i < _prefs.RowsProperties.Length && _prefs.RowsProperties[i] != null)
                    {
                        _prefs.RowsProperties[i].Visible = this.RowIsVisible(i);
                    }
                }

                // FusionMIP is indexed here without the length check ApplyPrefs makes, so it needs
                // at least two entries.
                _prefs.FusionMIP[0].Visible = this.MIP1Visible;
                _prefs.FusionMIP[1].Visible = this.MIP2Visible;

                _prefs.LayoutSplits = LayoutPanel.GetLayoutSplits(this);

                for (int i = 0; i < Scene.ImageLoaders.Count; i++)
                {
                    // Null settings or a missing preference entry cause that loader to be skipped.
                    var settings = Scene.GetVolumeSettingsByGuidAndFixedView(Scene.ImageLoaders[i].PresentationId, FixedView.Axial);

                    if (settings != null && i < this._prefs.ColorMapContainers.Length && this._prefs.ColorMapContainers[i] != null)
                    {
                        var invertedText = Strings.MenuItemColor_GrayscaleInverted;
                        var naturalText = Strings.MenuItemColor_Grayscale;

                        // capture the base image's settings
                        _prefs.ColorMapContainers[i].Color = new GraphicsFrameworkPrefs.ColorMapProperty();

                        // A null color map is treated as grayscale. It is saved under the
                        // localized grayscale or inverted-grayscale name together with the
                        // inverted flag, while a named map is saved with Inverted false.
                        if (settings.ColorMap == null)
                        {
                            _prefs.ColorMapContainers[i].Color.ColorMapName = settings.Inverted
                                ? invertedText
                                : naturalText;
                            _prefs.ColorMapContainers[i].Color.Inverted = settings.Inverted;
                        }
                        else
                        {
                            _prefs.ColorMapContainers[i].Color.ColorMapName = settings.ColorMap.Name;
                            _prefs.ColorMapContainers[i].Color.Inverted = false;
                        }

                        // capture the fusion image's settings
                        _prefs.ColorMapContainers[i].FusionColor = new GraphicsFrameworkPrefs.ColorMapProperty();

                        // The fusion overlay's map is saved by the same rule, using FusionInverted
                        // for the grayscale case.
                        if (settings.FusionColorMap == null)
                        {
                            _prefs.ColorMapContainers[i].FusionColor.ColorMapName = settings.FusionInverted
                                ? invertedText
                                : naturalText;
                            _prefs.ColorMapContainers[i].FusionColor.Inverted = settings.FusionInverted;
                        }
                        else
                        {
                            _prefs.ColorMapContainers[i].FusionColor.ColorMapName = settings.FusionColorMap.Name;
                            _prefs.ColorMapContainers[i].FusionColor.Inverted = false;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
