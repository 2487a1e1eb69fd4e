/*
 * Two lists of window/level preferences are edited here and written back only on save. OnLoad
 * copies the adjustments and the auto window/level filters from App.Instance.Preferences into two
 * list views. Each row keeps its preference object in Tag. Add, edit and remove change only the
 * rows and their Tags. OnSave later rebuilds both preference collections from the rows' Tags. The
 * shared Add, Edit and Remove buttons act on whichever list was clicked last, and a resize handler
 * splits extra height between the two lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer
{
    public partial class OptionsPageWinLevelAdjustments : OptionsPage
    {
        public OptionsPageWinLevelAdjustments()
        {
            InitializeComponent();
        }

        #region Setup Delegates

        /// <summary>
        /// Runs once the page loads, so both lists start from the preferences as they are now, not
        /// from anything edited on an earlier visit.
        /// </summary>
        private void OnLoad( object sender, EventArgs e )
        {
            UpdateAdjustmentsList();
            UpdateFiltersList();
        }

        /// <summary>
        /// Rebuilds the adjustments list from scratch. Clear comes first, so calling this again
        /// never duplicates rows.
        /// </summary>
        private void UpdateAdjustmentsList()
        {
            // BeginUpdate/EndUpdate stop the list view from redrawing after every added row. Each
            // BeginUpdate here is matched by an EndUpdate.
            adjustmentsListView.BeginUpdate();
            adjustmentsListView.Items.Clear();

            foreach ( WinLevelAdjustment adjustment in App.Instance.Preferences.WinLevel.WinLevelAdjustments.Adjustments )
            {
                var viewItem = CreateListViewItem( adjustment );
                adjustmentsListView.Items.Add( viewItem );
            }

            adjustmentsListView.EndUpdate();
        }

        /// <summary>
        /// Builds one row with seven cells in the same order as the seven columns of
        /// adjustmentsListView. OnAdjustmentItemActivated writes back to SubItems 0 to 6 by these
        /// same positions. The adjustment is stored in Tag so that SaveAdjustments can read it
        /// back.
        /// </summary>
        private static ListViewItem CreateListViewItem( WinLevelAdjustment adjustment )
        {
            var item = new ListViewItem( new[]
                                         {
                                             adjustment.Modality,
                                             adjustment.ReferenceWindowMin.ToString(),
                                             adjustment.ReferenceWindowMax.ToString(),
                                             adjustment.ReferenceLevelMin.ToString(),
                                             adjustment.ReferenceLevelMax.ToString(),
                                             adjustment.AdjustedWindow.ToString(),
                                             adjustment.AdjustedLevel.ToString(),
                                         } ) { Tag = adjustment };
            return item;
        }

        /// <summary>
        /// Rebuilds the filters list with fourteen cells per row, in the column order set up for
        /// filtersListView. AddFilter and OnFilterItemActivated fill the same positions, so all
        /// three must change together.
        /// </summary>
        private void UpdateFiltersList()
        {
            filtersListView.BeginUpdate();
            filtersListView.Items.Clear();

            foreach ( var filter in App.Instance.Preferences.WinLevel.AutoWinLevelParams.Preferences )
            {
                var viewItem = new ListViewItem( new[]
                                                 {
                                                     filter.Modality,
                                                     filter.MinPixel.ToString(),
                                                     filter.MaxPixel.ToString(),
                                                     GetDicomValuesString( filter ),
                                                     filter.AlwaysUseCalculated.ToString(),
                                                     filter.CalculateEachImage.ToString(),
                                                     filter.UseLocationTest.ToString(),
                                                     filter.LevelTolerance.ToString(),
                                                     filter.PreferCloserValues.ToString(),
                                                     filter.CloserLevelTolerance.ToString(),
                                                     filter.UseMaxWidthTest.ToString(),
                                                     filter.MaxWidthTolerance.ToString(),
                                                     filter.UseMinWidthTest.ToString(),
                                                     filter.MinWidthTolerance.ToString()
                                                 } ) { Tag = filter };
                filtersListView.Items.Add(viewItem);
            }

            filtersListView.EndUpdate();
        }

        /// <summary>
        /// Turns the two DICOM flags into one display string, and NeverUseDICOMValues wins.
        /// Never=true gives Never whatever UseDICOMValues is. Use=true with Never=false gives
        /// Always. Both false gives WhenReasonable. The edit dialog is also primed with this
        /// string.
        /// </summary>
        private string GetDicomValuesString(AutoWinLevelParams.Params p)
        {
            if ( p.UseDICOMValues ) return p.NeverUseDICOMValues ? Strings.Never : Strings.Always;
            return p.NeverUseDICOMValues ? Strings.Never : Strings.WhenReasonable;
        }

        /// <summary>
        /// Both preference collections are replaced before the base save runs, so the base class
        /// sees the updated values.
        /// </summary>
        public override void OnSave( object sender, System.ComponentModel.CancelEventArgs e )
        {
            SaveAdjustments();
            SaveFilters();
            base.OnSave( sender, e );
        }

        /// <summary>
        /// Copies every filter row's Tag into a new array, in the list view's current item order,
        /// and replaces the whole Preferences collection. A removed row is simply absent from it.
        /// An empty list saves an empty array.
        /// </summary>
        private void SaveFilters()
        {
            var filters = new AutoWinLevelParams.Params[filtersListView.Items.Count];

            var index = 0;

            foreach ( ListViewItem item in filtersListView.Items )
            {
                // Every row in this list gets an AutoWinLevelParams.Params Tag when it is loaded,
                // added or edited, so this cast expects that type.
                filters[ index++ ] = (AutoWinLevelParams.Params)item.Tag;
            }

            App.Instance.Preferences.WinLevel.AutoWinLevelParams.Preferences = filters;
        }

        /// <summary>
        /// Replaces the adjustments collection with the Tags of all rows, in list order. An empty
        /// list saves an empty list.
        /// </summary>
        private void SaveAdjustments()
        {
            var listItems = adjustmentsListView.Items.Cast<ListViewItem>().Select( item => (WinLevelAdjustment)item.Tag ).ToList();

            App.Instance.Preferences.WinLevel.WinLevelAdjustments.Adjustments = listItems;
        }

        #endregion

        #region General Delegates
        /// <summary>
        /// The list the user last clicked. It is null until either list is clicked, and in that
        /// case Add, Edit and Remove all fall through to the adjustments list. Only the Click
        /// handlers set it.
        /// </summary>
        private ListViewEx _lastActiveList;

        /// <summary>
        /// The filters list gets the new item only if it was clicked last. Otherwise, including
        /// before any click, a new adjustment is added.
        /// </summary>
        private void OnAddClicked( object sender, EventArgs e )
        {
            if ( _lastActiveList == filtersListView )
                AddFilter();

            else
                AddAdjustment();
        }

        /// <summary>
        /// A row is added only when the dialog returns OK. Cancel leaves the list unchanged.
        /// </summary>
        private void AddAdjustment()
        {
            var dlg = new EditWinLevelAdjustmentDialog();
            if ( DialogResult.OK == dlg.ShowDialog( this ) )
            {
                adjustmentsListView.BeginUpdate();

                var item = CreateListViewItem( CreateAdjustment( dlg ) );
                adjustmentsListView.Items.Add( item );

                adjustmentsListView.EndUpdate();
            }
        }

        /// <summary>
        /// Copies the dialog's seven values into a new WinLevelAdjustment. The dialog's
        /// Minimum/Maximum properties map to the Reference* properties. Both the add and the edit
        /// path use this, so the two build adjustments the same way.
        /// </summary>
        private static WinLevelAdjustment CreateAdjustment( EditWinLevelAdjustmentDialog dlg )
        {
            return new WinLevelAdjustment
                   {
                       AdjustedLevel = dlg.AdjustedLevel,
                       AdjustedWindow = dlg.AdjustedWindow,
                       Modality = dlg.Modality,
                       ReferenceLevelMax = dlg.LevelMaximum,
                       ReferenceLevelMin = dlg.LevelMinimum,
                       ReferenceWindowMax = dlg.WindowMaximum,
                       ReferenceWindowMin = dlg.WindowMinimum
                   };
        }

        /// <summary>
        /// Shows the filter dialog and, on OK, adds a row only if no row already has the same
        /// modality.
        /// </summary>
        private void AddFilter()
        {
            var dlg = new EditAutoWinLevelParamDialog();
            if ( DialogResult.OK == dlg.ShowDialog( this ) )
            {
                foreach ( ListViewItem existingItem in filtersListView.Items )
                {
                    // Row Text is the first cell, the modality. The dialog's modality is trimmed
                    // and upper-cased before comparing, so an entry of " ct " is compared as "CT".
                    if ( existingItem.Text == dlg.Modality.Trim().ToUpper() )
                    {
                        MessageBox.Show( this, Strings.OptionsPageAutoWinLevelParams0001,
                                         Strings.OptionsPageAutoWinLevelParams0002, MessageBoxButtons.OK, MessageBoxIcon.Hand );
                        // The message box is shown and the method returns early, so a duplicate
                        // modality adds no row and creates no filter.
                        return;
                    }
                }

                filtersListView.BeginUpdate();

                // The stored modality is trimmed and upper-cased the same way as in the duplicate
                // test. The two 1.0F values and the false argument are fixed for every filter
                // built on this page. The rest come from the dialog.
                var filter = new AutoWinLevelParams.Params( dlg.Modality.Trim().ToUpper(), 1.0F, 1.0F, dlg.MinPixel, dlg.MaxPixel, dlg.UseDICOM,
                                                            false, dlg.LocationTolerance, dlg.InnerTolerance, dlg.MaxWidthTolerance, dlg.MinWidthTolerance,
                                                            dlg.UseLocationTest, dlg.UseMaxWidthTest, dlg.UseMinWidthTest, dlg.PreferCloserValues, dlg.CalculateEachImage,
                                                            dlg.NeverUseDicom, dlg.AlwaysUseCalculated );

                var item = new ListViewItem( new[]
                                             {
                                                 filter.Modality,
                                                 filter.MinPixel.ToString(),
                                                 filter.MaxPixel.ToString(),
                                                 GetDicomValuesString( filter ),
                                                 filter.AlwaysUseCalculated.ToString(),
                                                 filter.CalculateEachImage.ToString(),
                                                 filter.UseLocationTest.ToString(),
                                                 filter.LevelTolerance.ToString(),
                                                 filter.PreferCloserValues.ToString(),
                                                 filter.CloserLevelTolerance.ToString(),
                                                 filter.UseMaxWidthTest.ToString(),
                                                 filter.MaxWidthTolerance.ToString(),
                                                 filter.UseMinWidthTest.ToString(),
                                                 filter.MinWidthTolerance.ToString()
                                             } ) { Tag = filter };
                filtersListView.Items.Add( item );

                filtersListView.EndUpdate();
            }
        }

        /// <summary>
        /// Edit opens the dialog for the last clicked list. It reuses the double-click handlers,
        /// which do nothing when that list has no selection.
        /// </summary>
        private void OnEditItem( object sender, EventArgs e )
        {
            if ( _lastActiveList == filtersListView )
                OnFilterItemActivated( sender, e );

            else
                OnAdjustmentItemActivated( sender, e );
        }

        /// <summary>
        /// Edits the first selected filter row. It returns at once when nothing is selected, which
        /// covers the Edit button before any selection.
        /// </summary>
        private void OnFilterItemActivated( object sender, EventArgs e )
        {
            if ( filtersListView.SelectedItems.Count == 0 ) return;

            var dlg = new EditAutoWinLevelParamDialog();

            var param = (AutoWinLevelParams.Params)filtersListView.SelectedItems[0].Tag;
            dlg.Modality = param.Modality;
            dlg.MinPixel = param.MinPixel;
            dlg.MaxPixel = param.MaxPixel;
            // The dialog is primed with the display string from GetDicomValuesString, not the two
            // flags. On OK the flags are read back as UseDICOM and NeverUseDicom.
            dlg.UseDICOMValues = GetDicomValuesString( param );
            dlg.AlwaysUseCalculated = param.AlwaysUseCalculated;
            dlg.CalculateEachImage = param.CalculateEachImage;
            dlg.UseLocationTest = param.UseLocationTest;
            dlg.LocationTolerance = param.LevelTolerance;
            dlg.PreferCloserValues = param.PreferCloserValues;
            dlg.InnerTolerance = param.CloserLevelTolerance;
            dlg.UseMaxWidthTest = param.UseMaxWidthTest;
            dlg.MaxWidthTolerance = param.MaxWidthTolerance;
            dlg.UseMinWidthTest = param.UseMinWidthTest;
            dlg.MinWidthTolerance = param.MinWidthTolerance;

            if ( DialogResult.OK == dlg.ShowDialog( this ) )
            {
                // A new Params object replaces the old one instead of changing it. The object
                // loaded from preferences stays as it was until OnSave stores the rows' Tags, so a
                // cancelled dialog or an unsaved page leaves the preferences untouched.
                param = new AutoWinLevelParams.Params( dlg.Modality, 1.0F, 1.0F, dlg.MinPixel, dlg.MaxPixel, dlg.UseDICOM,
                                                       false, dlg.LocationTolerance, dlg.InnerTolerance, dlg.MaxWidthTolerance, dlg.MinWidthTolerance,
                                                       dlg.UseLocationTest, dlg.UseMaxWidthTest, dlg.UseMinWidthTest, dlg.PreferCloserValues, dlg.CalculateEachImage,
                                                       dlg.NeverUseDicom, dlg.AlwaysUseCalculated );

                // Indices 0 to 13 follow the cell order used in UpdateFiltersList and AddFilter.
                filtersListView.SelectedItems[0].SubItems[0].Text = param.Modality;
                filtersListView.SelectedItems[0].SubItems[1].Text = param.MinPixel.ToString();
                filtersListView.SelectedItems[0].SubItems[2].Text = param.MaxPixel.ToString();
                filtersListView.SelectedItems[0].SubItems[3].Text = GetDicomValuesString( param );
                filtersListView.SelectedItems[0].SubItems[4].Text = param.AlwaysUseCalculated.ToString();
                filtersListView.SelectedItems[0].SubItems[5].Text = param.CalculateEachImage.ToString();
                filtersListView.SelectedItems[0].SubItems[6].Text = param.UseLocationTest.ToString();
                filtersListView.SelectedItems[0].SubItems[7].Text = param.LevelTolerance.ToString();
                filtersListView.SelectedItems[0].SubItems[8].Text = param.PreferCloserValues.ToString();
                filtersListView.SelectedItems[0].SubItems[9].Text = param.CloserLevelTolerance.ToString();
                filtersListView.SelectedItems[0].SubItems[10].Text = param.UseMaxWidthTest.ToString();
                filtersListView.SelectedItems[0].SubItems[11].Text = param.MaxWidthTolerance.ToString();
                filtersListView.SelectedItems[0].SubItems[12].Text = param.UseMinWidthTest.ToString();
                filtersListView.SelectedItems[0].SubItems[13].Text = param.MinWidthTolerance.ToString();

                // The Tag is swapped after the cells are updated, so SaveFilters stores the edited
                // values.
                filtersListView.SelectedItems[0].Tag = param;
            }
        }

        /// <summary>
        /// Same flow as the filter edit. The first selected row primes the dialog, and on OK a new
        /// adjustment from CreateAdjustment replaces both the cells and the Tag.
        /// </summary>
        private void OnAdjustmentItemActivated( object sender, EventArgs e )
        {
            if ( adjustmentsListView.SelectedItems.Count == 0 ) return;

            var dlg = new EditWinLevelAdjustmentDialog();

            var adjustment = (WinLevelAdjustment)adjustmentsListView.SelectedItems[0].Tag;
            dlg.Modality = adjustment.Modality;
            dlg.WindowMinimum = adjustment.ReferenceWindowMin;
            dlg.WindowMaximum = adjustment.ReferenceWindowMax;
            dlg.LevelMinimum = adjustment.ReferenceLevelMin;
            dlg.LevelMaximum = adjustment.ReferenceLevelMax;
            dlg.AdjustedWindow = adjustment.AdjustedWindow;
            dlg.AdjustedLevel = adjustment.AdjustedLevel;
            if ( DialogResult.OK == dlg.ShowDialog( this ) )
            {
                adjustment = CreateAdjustment( dlg );

                adjustmentsListView.SelectedItems[0].SubItems[0].Text = adjustment.Modality;
                adjustmentsListView.SelectedItems[0].SubItems[1].Text = adjustment.ReferenceWindowMin.ToString();
                adjustmentsListView.SelectedItems[0].SubItems[2].Text = adjustment.ReferenceWindowMax.ToString();
                adjustmentsListView.SelectedItems[0].SubItems[3].Text = adjustment.ReferenceLevelMin.ToString();
                adjustmentsListView.SelectedItems[0].SubItems[4].Text = adjustment.ReferenceLevelMax.ToString();
                adjustmentsListView.SelectedItems[0].SubItems[5].Text = adjustment.AdjustedWindow.ToString();
                adjustmentsListView.SelectedItems[0].SubItems[6].Text = adjustment.AdjustedLevel.ToString();
                adjustmentsListView.SelectedItems[0].Tag = adjustment;
            }
        }

        /// <summary>
        /// Remove acts on the last clicked list, and only on that list's first selected row.
        /// </summary>
        private void OnRemoveClicked( object sender, EventArgs e )
        {
            if ( _lastActiveList == filtersListView )
                RemoveSelectedFilter();

            else
                RemoveSelectedAdjustment();
        }

        /// <summary>
        /// Removes only the row. The preference collection changes when SaveAdjustments rebuilds it
        /// from the rows that remain.
        /// </summary>
        private void RemoveSelectedAdjustment()
        {
            if ( adjustmentsListView.SelectedItems.Count == 0 ) return;

            adjustmentsListView.BeginUpdate();
            adjustmentsListView.Items.Remove( adjustmentsListView.SelectedItems[0] );
            adjustmentsListView.EndUpdate();
        }

        /// <summary>
        /// Like RemoveSelectedAdjustment: the filter disappears from the preferences only when
        /// SaveFilters runs.
        /// </summary>
        private void RemoveSelectedFilter()
        {
            if ( filtersListView.SelectedItems.Count == 0 ) return;

            filtersListView.BeginUpdate();
            filtersListView.Items.Remove( filtersListView.SelectedItems[0] );
            filtersListView.EndUpdate();
        }

        /// <summary>
        /// Clicking a list makes it the target of the shared buttons. Edit and Remove are enabled
        /// only when that list has a selection.
        /// </summary>
        private void OnAdjustmentsListViewClicked( object sender, EventArgs e )
        {
            editButton.Enabled = adjustmentsListView.SelectedItems.Count > 0;
            removeButton.Enabled = adjustmentsListView.SelectedItems.Count > 0;
            _lastActiveList = adjustmentsListView;
        }

        /// <summary>
        /// Same as the adjustments handler, but it points the shared buttons at the filters list.
        /// </summary>
        private void OnFiltersListViewClicked( object sender, EventArgs e )
        {
            editButton.Enabled = filtersListView.SelectedItems.Count > 0;
            removeButton.Enabled = filtersListView.SelectedItems.Count > 0;
            _lastActiveList = filtersListView;
        }

        /// <summary>
        /// Starting design sizes and positions in pixels. The resize handler measures growth
        /// against these values.
        /// </summary>
        private const int _startFormHeight = 310;
        private const int _startAdjustmentHeight = 94;
        private const int _startFiltersHeight = 104;
        private const int _startFiltersTop = 150;
        private const int _startFiltersLabelTop = 128;
        /// <summary>
        /// Ten of the filter list's column headers, created and added to filtersListView by
        /// InitializeComponent.
        /// </summary>
        private System.Windows.Forms.ColumnHeader useLocationTestHeader;
        private System.Windows.Forms.ColumnHeader columnLocationTolerance;
        private System.Windows.Forms.ColumnHeader columnPreferClosest;
        private System.Windows.Forms.ColumnHeader columnInnerTolerance;
        private System.Windows.Forms.ColumnHeader columnMaxWidthTest;
        private System.Windows.Forms.ColumnHeader columnMaxTolerance;
        private System.Windows.Forms.ColumnHeader columnMinWidthTest;
        private System.Windows.Forms.ColumnHeader columnMinTolerance;
        private System.Windows.Forms.ColumnHeader calculateEachImage;
        private System.Windows.Forms.ColumnHeader alwaysUseCalculatedValues;

        /// <summary>
        /// Splits any height beyond 310 equally between the two lists. The adjustments list grows
        /// by expand. The filter label and list move down by expand, and the list also grows by
        /// expand. For Height 410, expand is 50, so the adjustments list becomes 144 and the filter
        /// label top 178. The filters list top becomes 200 and its height 154. Integer division
        /// truncates, so an odd difference loses a pixel. A height below 310 gives a negative
        /// expand, for example 300 gives -5, which shrinks both lists.
        /// </summary>
        private void OptionsPageWinLevelAdjustmentsSizeChanged( object sender, EventArgs e )
        {
            var expand = (Height - _startFormHeight)/2;
            adjustmentsListView.Height = _startAdjustmentHeight + expand;
            filterLabel.Top = _startFiltersLabelTop + expand;
            filtersListView.Top = _startFiltersTop + expand;
            filtersListView.Height = _startFiltersHeight + expand;
        }
        #endregion
    }
}
