/*
 * Keeps the thumbnail panel in step with the bound display sets and lays the thumbnails out.
 * Binding adds a thumbnail for each display set whose model will generate content and is not
 * excluded from layout. Each later add or remove runs UpdateLayout, which sorts by series number,
 * fits a floating dialog to the parent form and then places the tiles on a grid. Docking changes
 * switch the form between a top-level tool window and a borderless child of the host panel, and
 * turn the menu strip to match. The shared stay-visible preference is applied to every open dialog
 * under the static event-suppression flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    public sealed partial class SeriesChooserDialog
    {
        #region Configuration

        /// <summary>
        /// Blocks hide-on-mouse-leave while any thumbnail is being dragged. The foreach cast
        /// requires every panel control to be a thumbnail.
        /// </summary>
        protected override Boolean CanHide
        {
            get
            {
                foreach (Pacs.PacsViewer.SeriesThumbnailControl ctrl in _seriesPanel.Controls)
                {
                    if (ctrl.IsDragging)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Enumeration and subscription happen under a lock on the collection, so code that changes
        /// it under the same lock cannot slip an item between them. Any item added then would be
        /// missed or added twice.
        /// </summary>
        private void InitializeDataContext(Common.ComponentModel.IObservableEnumerable<DisplaySetDocumentViewModel> dataContext)
        {
            _suppressLayout = true;
            lock (dataContext)
            {
                foreach (DisplaySetDocumentViewModel displayset in dataContext)
                {
                    DisplaysetAddedToImageset(displayset);
                }
                dataContext.CollectionChanged += OnImagesetDisplaysetsCollectionChanged;
            }
            _suppressLayout = false;
            UpdateLayout();
        }

        /// <summary>
        /// Unsubscribes before removing, so no collection event arrives while thumbnails are being
        /// torn down.
        /// </summary>
        private void DeinitializeDataContext(Common.ComponentModel.IObservableEnumerable<DisplaySetDocumentViewModel> dataContext)
        {
            _suppressLayout = true;
            lock (dataContext)
            {
                dataContext.CollectionChanged -= OnImagesetDisplaysetsCollectionChanged;
                foreach (DisplaySetDocumentViewModel displayset in dataContext)
                {
                    DisplaysetRemovedFromImageset(displayset);
                }
            }
            _suppressLayout = false;
            UpdateLayout();
        }

        /// <summary>
        /// A display set with no model, or one whose definition will not generate content, gets
        /// neither a thumbnail nor a property handler, so later ExcludeFromLayout toggles on it are
        /// ignored. Excluded sets are still subscribed so that clearing the flag adds them.
        /// </summary>
        private void DisplaysetAddedToImageset(DisplaySetDocumentViewModel ds)
        {
            if (ds.Model != null && ds.Model.DisplaySetDefinitionWillGenerateContent())
            {
                ds.PropertyChanged += OnDisplaySetViewModelPropertyChanged;
                if (!ds.ExcludeFromLayout)
                {
                    AddThumbnailForDisplaySet(ds);
                }
            }
        }

        /// <summary>
        /// Runs UpdateLayout even when the display set never had a thumbnail.
        /// </summary>
        private void DisplaysetRemovedFromImageset(DisplaySetDocumentViewModel ds)
        {
            ds.PropertyChanged -= OnDisplaySetViewModelPropertyChanged;
            RemoveThumbnailForDisplaySet(ds);
        }

        /// <summary>
        /// Copies the controls before clearing, then unhooks and disposes them from last to first.
        /// No relayout follows.
        /// </summary>
        private void AllDisplaysetsRemovedFromImageset()
        {
            Control[] controls = new Control[_seriesPanel.Controls.Count];
            _seriesPanel.Controls.CopyTo(controls, 0);
            _seriesPanel.Controls.Clear();
            for (Int32 i = controls.Length - 1; i >= 0; i--)
            {
                controls[i].DoubleClick -= OnSeriesThumbnailDoubleClicked;
                controls[i].Dispose();
            }
        }

        /// <summary>
        /// Matches by reference and returns the first thumbnail bound to the display set, or null
        /// if there is none.
        /// </summary>
        private Pacs.PacsViewer.SeriesThumbnailControl FindControl(DisplaySetDocumentViewModel ds)
        {
            Pacs.PacsViewer.SeriesThumbnailControl thumb = null;
            foreach (Pacs.PacsViewer.SeriesThumbnailControl thumbTemp in _seriesPanel.Controls)
            {
                if (thumbTemp.DataContext == ds)
                {
                    thumb = thumbTemp;
                    break;
                }
            }
            return thumb;
        }

        /// <summary>
        /// A floating dialog stores its location relative to the parent form and its size only
        /// while visible; a docked dialog stores only its side.
        /// </summary>
        private void SaveLocation()
        {
            if (DockingMode == DockStyle.None)
            {
                if (Visible)
                {
                    if (_parent != null)
                    {
                        _preferences.SetLocation(Location, _parent);
                    }
                    _preferences.Size = this.Size;
                }
            }
            else
            {
                _preferences.SetLocationDocked(DockingMode);
            }
        }

        /// <summary>
        /// OrderBy is stable, so equal series numbers keep their panel order. Re-adding the
        /// controls in sorted order sets the index order that TileThumbnails follows.
        /// </summary>
        private void SortThumbnails()
        {
            if (_seriesPanel.Controls.Count > 1)
            {
                Pacs.PacsViewer.SeriesThumbnailControl[] thumbControls = new Pacs.PacsViewer.SeriesThumbnailControl[_seriesPanel.Controls.Count];
                _seriesPanel.Controls.CopyTo(thumbControls, 0);
                var sortedControls = thumbControls.OrderBy(control => control.DataContext.DocumentData.SeriesNumber);
                _seriesPanel.Controls.Clear();
                _seriesPanel.Controls.AddRange(sortedControls.ToArray());
            }
        }

        /// <summary>
        /// Runs only while floating with hiding enabled. The form is grown or shrunk by the
        /// difference between the wanted and actual panel extent. Starting from one column, columns
        /// are added while the form is taller than the parent. Example: 10 thumbnails of 120 need
        /// 1210 px in one column, while two columns need 5 rows, or 605 px. If the height stops
        /// changing, one column is taken back and the loop stops. The width is then capped at the
        /// parent's width.
        /// </summary>
        private void SizeDialog()
        {
            Int32 columns = 1;
            Int32 rows = _seriesPanel.Controls.Count;
            if (_parent != null && HideEnabled)
            {
                _suppressSizeChanged = true;
                Width += (ThumbnailSize + 1) * columns - _seriesPanel.Width;
                Height += (ThumbnailSize + 1) * rows - _seriesPanel.Height;
                Int32 lastHeight = -1;
                while (Height > _parent.Height)
                {
                    columns++;
                    rows = (_seriesPanel.Controls.Count + (columns - 1)) / columns;
                    Width += (ThumbnailSize + 1) * columns - _seriesPanel.Width;
                    Height += (ThumbnailSize + 1) * rows - _seriesPanel.Height;
                    if (lastHeight == Height)
                    {
                        columns--;
                        rows = (_seriesPanel.Controls.Count + (columns - 1)) / columns;
                        break;
                    }
                    lastHeight = Height;
                }
                if (Width > _parent.Width)
                {
                    Width = _parent.Width;
                }
                _suppressSizeChanged = false;
            }
        }

        /// <summary>
        /// A landscape dialog fixes rows from the panel height; otherwise columns come from the
        /// panel width, with at least one either way. Cells are filled row by row in control order.
        /// Example: width 250 and size 120 give 2 columns, 5 thumbnails give 3 rows, and x
        /// positions are 0 and 121.
        /// </summary>
        private void TileThumbnails()
        {
            Int32 thumbControlIndex = 0;
            Int32 rows = 0;
            Int32 columns = 0;

            if (Width > Height)
            {
                rows = Math.Max(_seriesPanel.Height / ThumbnailSize, 1);
                columns = (_seriesPanel.Controls.Count + (rows - 1)) / rows;
            }
            else
            {
                columns = Math.Max(_seriesPanel.Width / ThumbnailSize, 1);
                rows = (_seriesPanel.Controls.Count + (columns - 1)) / columns;
            }

            for (Int32 i = 0; i < rows && thumbControlIndex < _seriesPanel.Controls.Count; i++)
            {
                for (Int32 j = 0; j < columns && thumbControlIndex < _seriesPanel.Controls.Count; j++, thumbControlIndex++)
                {
                    _seriesPanel.Controls[thumbControlIndex].Size = new Size(ThumbnailSize, ThumbnailSize);
                    _seriesPanel.Controls[thumbControlIndex].Location = new Point(j * (ThumbnailSize + 1), i * (ThumbnailSize + 1));
                }
            }
        }

        /// <summary>
        /// Applies the shared preference to this dialog's checkbox and hide behaviour.
        /// </summary>
        private void UpdateStayVisible()
        {
            _stayVisibleToolStripMenuItem.Checked = _preferences.StayVisible;
            HideEnabled = !_preferences.StayVisible;
        }

        /// <summary>
        /// Includes the dialog that started the change; the flag stops each Checked assignment from
        /// re-entering CheckedChanged.
        /// </summary>
        private static void UpdateAllInstances()
        {
            _SuppressEvents = true;
            foreach (SeriesChooserDialog dlg in _Instances)
            {
                dlg.UpdateStayVisible();
            }
            _SuppressEvents = false;
        }

        private void DisplaySetDocumentViewModelExcludeFromLayoutPropertyChanged(DisplaySetDocumentViewModel dsdvm)
        {
            if (dsdvm.ExcludeFromLayout)
            {
                RemoveThumbnailForDisplaySet(dsdvm);
            }
            else
            {
                AddThumbnailForDisplaySet(dsdvm);
            }
        }

        /// <summary>
        /// Each add relayouts immediately unless a whole collection is being bound.
        /// </summary>
        private void AddThumbnailForDisplaySet(DisplaySetDocumentViewModel dsdvm)
        {
            Pacs.PacsViewer.SeriesThumbnailControl thumb = new Pacs.PacsViewer.SeriesThumbnailControl();
            thumb.DataContext = dsdvm;
            thumb.DoubleClick += OnSeriesThumbnailDoubleClicked;
            _seriesPanel.Controls.Add(thumb);
            UpdateLayout();
        }

        private void RemoveThumbnailForDisplaySet(DisplaySetDocumentViewModel dsdvm)
        {
            Pacs.PacsViewer.SeriesThumbnailControl thumb = FindControl(dsdvm);
            if (thumb != null)
            {
                thumb.DoubleClick -= OnSeriesThumbnailDoubleClicked;
                _seriesPanel.Controls.Remove(thumb);
                thumb.Dispose();
            }
            UpdateLayout();
        }

        /// <summary>
        /// Sorting comes first because tiling follows control order, and sizing comes before tiling
        /// because tiling reads the panel's size.
        /// </summary>
        private void UpdateLayout()
        {
            if (!_suppressLayout)
            {
                SortThumbnails();
                SizeDialog();
                TileThumbnails();
            }
        }

        /// <summary>
        /// Top or bottom docking leaves a wide, short area, so the menu becomes a vertical strip on
        /// the left; otherwise it runs across the top with Options on the right.
        /// </summary>
        private void UpdateMainMenuStrip()
        {
            if (_dockingMode == DockStyle.Top || _dockingMode == DockStyle.Bottom)
            {
                _mainMenuStrip.Dock = DockStyle.Left;
                _mainMenuStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
                _optionsToolStripMenuItem.Alignment = ToolStripItemAlignment.Left;
                _mainMenuStrip.Size = new Size(22, 135);
            }
            else
            {
                _mainMenuStrip.Dock = DockStyle.Top;
                _mainMenuStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
                _optionsToolStripMenuItem.Alignment = ToolStripItemAlignment.Right;
                _mainMenuStrip.Size = new Size(130, 22);
            }
        }

        /// <summary>
        /// Docking makes the dialog borderless and always visible. Setting Checked here is not
        /// suppressed, so an unchecked box stores true and updates all dialogs. TopLevel must be
        /// cleared before Parent is set, because WinForms refuses a top-level form as a child
        /// control. Undocking reverses this order but does not re-enable hiding.
        /// </summary>
        private void DockingModeValueChanged(DockStyle lastDockingMode)
        {
            if (_dockingMode != DockStyle.None)
            {
                ControlBox = false;
                FormBorderStyle = FormBorderStyle.None;
                _stayVisibleToolStripMenuItem.Visible = false;
                _stayVisibleToolStripMenuItem.Checked = true;
                _undockToolStripMenuItem.Visible = true;

                TopLevel = false;
                Parent = _dockedParentControl;
                HideEnabled = false;
            }
            else
            {
                ControlBox = true;
                FormBorderStyle = FormBorderStyle.SizableToolWindow;
                _stayVisibleToolStripMenuItem.Visible = true;
                _undockToolStripMenuItem.Visible = false;
                
                Parent = null;
                TopLevel = true;
            }
            UpdateMainMenuStrip();
            OnDockingModeChanged(lastDockingMode);
        }
        #endregion
    }
}
