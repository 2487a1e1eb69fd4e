/*
 * A modal WinForms editor for one hanging-protocol presentation group. Assigning DataContext
 * clones the group's model into a working view model. The image-box display panel, the series
 * filter and the per-layout-type controls all edit that clone, and the original is only touched
 * when OK pushes the clone's model through the original's UpdateCommand and broadcasts a refresh
 * message. Selection is tracked through the clone's PropertyChanging and PropertyChanged events:
 * before the selected image box changes, control values are saved into the outgoing box, and
 * afterwards the new box is loaded into the controls. Window size and location persist in shared
 * DialogPreferences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.DicomViewer.Messages.Mediators;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocolStudyPresenter;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;

namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
    using IHangingProtocolManagerService = Meltavex.Pacs.SeriesStudyPresenter.Interfaces.IHangingProtocolManagerService;
  /// <summary>
  /// Callers must set DataContext (and optionally ReferenceFiles) after construction. Until then no
  /// image box is selected, so the settings group boxes stay in their designer state.
  /// </summary>
  public class EditDisplaySetPresentationGroupForm : Form
  {
    private Button _cancelBtn;
    private Button _btnOK;
    private GroupBox _imageBoxSettings;
    private ComboBox _layoutType;
    private Label label8;
    private GroupBox _displayBoxSettings;
    private Label label6;
    private Panel _layoutTypePanel;
    private Panel _layoutPanel;
    private Button _setLayoutBtn;
    private Label label2;
    private Button _resetDefaultLayoutBtn;
    private FlowLayoutPanel flowLayoutPanel1;
    private TiledLayoutControl _tiledLayoutControl;
    private CineLayoutControl _cineLayoutControl;
    private ProcessedLayoutControl _processedLayoutControl;
    private SingleLayoutControl _singleLayoutControl;
    private IContainer components;
    private PresentationGroupViewModel _dataContext;
    /// <summary>
    /// Working copy edited by every control on the form. It is rebuilt from DataContext.Model on
    /// each DataContext assignment and on reset, and it is null whenever DataContext is null.
    /// </summary>
    private PresentationGroupViewModel _dataContextClone;
    private IHangingProtocolManagerService _hpManager;
    private CheckBox _showScale;
    private ToolTip _toolTip;
    private ImageBoxDisplayPanel _imageboxDisplayPanel;
    private SeriesFilterControl _ctrlSeriesFilter;
    /// <summary>
    /// Image box whose values the layout controls currently show and write into. While it is null,
    /// every control-change handler returns without writing.
    /// </summary>
    private ImageBoxDefinitionViewModel _selectedImageBox;
    private IEnumerable<DicomFileDocument> _referenceFiles;

    /// <summary>
    /// Shared preference object; it may be null until SaveSizeAndLocation creates and registers
    /// one.
    /// </summary>
    private DialogPreferences _prefs;

    #region Initialization

    internal EditDisplaySetPresentationGroupForm( IHangingProtocolManagerService hpManager, Form form = null )
    {
      _prefs = App.Instance.Preferences.General.HPDisplaySetEditFormPrefs;
      if ( _prefs != null )
      {
        var loc = _prefs.GetLocation( this.Size, form );
        // The stored location is replaced only when GetLocation returns a point that differs in
        // both X and Y from the saved one.
        if ( ( loc.X != _prefs.Location.X ) && ( loc.Y != _prefs.Location.Y ) )
        {
          _prefs.Location = loc;
        }
      }

      _hpManager = hpManager;
      InitializeComponent();

      // The filter is enabled only once SetSelectedImageBox receives a non-null image box.
      _ctrlSeriesFilter.Enabled = false;
      
      // The display panel is built in code rather than by the designer and fills the layout area;
      // it is bound to the working clone, not to DataContext.
      _imageboxDisplayPanel = new ImageBoxDisplayPanel( HangingProtocolEditorMode.Edit );
      _imageboxDisplayPanel.Dock = DockStyle.Fill;
      _layoutPanel.Controls.Add( _imageboxDisplayPanel );      

      _setLayoutBtn.Image = Bitmaps.GetBitmap( @"ChooseImageLayout", false, BitmapSize.Small );

      // The four layout controls are created once and reused. OnLayoutTypeSelectionChanged swaps
      // them in and out of _layoutTypePanel, and their PropertyChanged handlers push values into
      // _selectedImageBox.
      _tiledLayoutControl = new TiledLayoutControl();
      _tiledLayoutControl.PropertyChanged += OnTiledLayoutControlPropertyChanged;
      _cineLayoutControl = new CineLayoutControl();
      _cineLayoutControl.PropertyChanged += OnCineLayoutControlPropertyChanged;
      _processedLayoutControl = new ProcessedLayoutControl();
      _processedLayoutControl.PropertyChanged += OnProcessedLayoutControlPropertyChanged;
      _singleLayoutControl = new SingleLayoutControl();
      _singleLayoutControl.PropertyChanged += OnSingleLayoutControlPropertyChanged;

      // Only Tiled, Cine and Processed are offered, although the selection handler also knows
      // Single and Stack.
      SetupDropDownLists();
      if ( _prefs != null )
      {
        // The saved size is applied first because GetLocation takes the size as input. Passing no
        // owner form here positions the window from the preferences alone.
        Size = _prefs.Size;
        Location = _prefs.GetLocation( Size, null );
      }
    }

    #endregion Initialization

    #region Properties

    internal PresentationGroupViewModel DataContext
    {
      get
      {
        return _dataContext;
      }
      set
      {
        // Reassigning the same instance does nothing. Replacing a value first detaches the old
        // clone, then builds a fresh clone from the new value, so edits on the previous clone are
        // dropped.
        if ( value != _dataContext )
        {
          if ( _dataContext != null )
          {
            DeinitializeDataContext( _dataContext );
          }
          _dataContext = value;
          if ( _dataContext != null )
          {
            InitializeDataContext( _dataContext );
          }
        }
      }
    }

    public IEnumerable<DicomFileDocument> ReferenceFiles
    {
      get
      {
        return _referenceFiles;
      }
      set
      {
        // Follows the same detach-then-attach pattern as DataContext. The files are only forwarded
        // to the series filter.
        if ( value != _referenceFiles )
        {
          if ( _referenceFiles != null )
          {
            DeinitializeReferenceFiles( _referenceFiles );
          }
          _referenceFiles = value;
          if ( _referenceFiles != null )
          {
            InitializeReferenceFiles( _referenceFiles );
          }
        }
      }
    }

    #endregion Properties

    #region UI Events

    private void OnOkButtonClicked( object sender, EventArgs e )
    {
      // Short-circuiting keeps the clone from being read when DataContext is null; in that case
      // the clone is also null. DialogResult is set either way, so the dialog closes even if the
      // update command refuses.
      if ( ( DataContext != null ) && ( DataContext.UpdateCommand.CanExecute( _dataContextClone.Model ) ) )
      {
        DataContext.UpdateCommand.Execute( _dataContextClone.Model );
      }
      SaveSizeAndLocation();
      this.DialogResult = System.Windows.Forms.DialogResult.OK;
      // Broadcasts after the update so listeners refresh against the changed model.
      InternalViewerMediator.Instance.NotifyColleagues( InternalViewerMessages.SeriesStudyHangingProtocolRefresh, null );
    }

    private void OnCancelButtonClicked( object sender, EventArgs e )
    {
      // No rollback is needed on cancel because all edits live in the clone; the original
      // DataContext is never modified here.
      SaveSizeAndLocation();
      this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    }

    private void OnDisplaySetPresentationGroupPropertyChanging( object sender, PropertyChangingEventArgs e )
    {
      // Only the SelectedImageBox property is handled. The Changing event fires while the old box
      // is still selected, which lets its settings be saved before the switch.
      switch ( e.PropertyName )
      {
        case "SelectedImageBox":
          DisplaySetPresentationGroupSelectedImageBoxChanging();
          break;
      }
    }

    private void OnDisplaySetPresentationGroupPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      switch ( e.PropertyName )
      {
        case "SelectedImageBox":
          DisplaySetPresentationGroupSelectedImageBoxChanged();
          break;
      }
    }

    private void OnLayoutTypeSelectionChanged( object sender, EventArgs e )
    {
      // Suspending layout lets the clear and add below cause a single layout pass.
      this.SuspendLayout();

      // The cast assumes SelectedItem is non-null. Stack shows an empty panel because it has no
      // option control.
      switch ( ((EnumComboBoxItem<ImageBoxLayoutType>)_layoutType.SelectedItem).EnumItem )
      {
        case ImageBoxLayoutType.Cine:
          _layoutTypePanel.Controls.Clear();
          _layoutTypePanel.Controls.Add( _cineLayoutControl );
          break;
        case ImageBoxLayoutType.Processed:
          _layoutTypePanel.Controls.Clear();
          _layoutTypePanel.Controls.Add( _processedLayoutControl );
          break;
        case ImageBoxLayoutType.Single:
          _layoutTypePanel.Controls.Clear();
          _layoutTypePanel.Controls.Add( _singleLayoutControl );
          break;
        case ImageBoxLayoutType.Stack:
          _layoutTypePanel.Controls.Clear();
          break;
        case ImageBoxLayoutType.Tiled:
          _layoutTypePanel.Controls.Clear();
          _layoutTypePanel.Controls.Add( _tiledLayoutControl );
          break;
      }

      // This reads the clone's selection rather than _selectedImageBox. When SetSelectedImageBox
      // changes the combo, _selectedImageBox is still null at that moment, and this line still
      // writes the layout type back.
      if ( _dataContextClone.SelectedImageBox != null )
      {
        _dataContextClone.SelectedImageBox.LayoutType = ((EnumComboBoxItem<ImageBoxLayoutType>)_layoutType.SelectedItem).EnumItem;
      }

      this.ResumeLayout();
    }

    private void OnSetLayoutBtnClicked( object sender, EventArgs e )
    {
      // The chooser is shown modelessly, so SetLayout runs later, when the dialog raises
      // FormatChosen.
      PickLayout( OnLayoutChosen );
    }

    private void OnLayoutChosen( object sender, EventArgs e )
    {
      // Events from any sender other than a FormatChooserDialog are ignored.
      FormatChooserDialog dlg = sender as FormatChooserDialog;
      if ( dlg != null )
      {
        SetLayout( dlg );
      }
    }

    private void OnResetBtnClicked( object sender, EventArgs e )
    {
      // Discards every edit made since DataContext was assigned by re-cloning the original model.
      ResetLayoutPanel();
    }

    private void OnTiledLayoutControlPropertyChanged( object sender, EventArgs e )
    {
      // Any PropertyChanged raised while SetSelectedImageBox is loading the controls lands here
      // with _selectedImageBox null. Those calls are dropped, so half-loaded values are never
      // written into a box.
      if ( _selectedImageBox == null )
      {
        return;
      }
      
      // Columns map to Width and rows to Height, matching InitializeTiledLayoutControl. The uint
      // values are cast to int.
      _selectedImageBox.TileDimensions = new Size( (int) _tiledLayoutControl.Columns, (int) _tiledLayoutControl.Rows );
      // The two ZoomType enums are converted by numeric value, so their members must keep matching
      // underlying values.
      _selectedImageBox.ZoomType = (Meltavex.Pacs.HangingProtocol.ZoomType)_tiledLayoutControl.Zoom;
      _selectedImageBox.ZoomLevel = _tiledLayoutControl.ZoomLevel;
      _selectedImageBox.PreferredPlaybackSequencing = _tiledLayoutControl.PlaybackSequence;
      _selectedImageBox.RecommendedDisplayFrameRate = _tiledLayoutControl.DesiredFramerate;
      _selectedImageBox.AutoStartCine = _tiledLayoutControl.AutoStartCine;
      _selectedImageBox.UseDicomFrameRate = _tiledLayoutControl.UseDicomFrameRate;
    }

    private void OnCineLayoutControlPropertyChanged( object sender, EventArgs e )
    {
      if ( _selectedImageBox == null )
      {
        return;
      }

      // The cine control writes only the playback fields; tiling and zoom are left untouched.
      _selectedImageBox.PreferredPlaybackSequencing = _cineLayoutControl.PlaybackSequence;
      _selectedImageBox.RecommendedDisplayFrameRate = _cineLayoutControl.DesiredFramerate;
      _selectedImageBox.AutoStartCine = _cineLayoutControl.AutoStartCine;
      _selectedImageBox.UseDicomFrameRate = _cineLayoutControl.UseDicomFrameRate;     
    }

    private void OnProcessedLayoutControlPropertyChanged( object sender, EventArgs e )
    {
      if ( _selectedImageBox == null )
      {
        return;
      }
      // The Processed and Single controls both write the same ReformattingOperation property, so
      // whichever changed last wins.
      _selectedImageBox.ReformattingOperation = (Meltavex.Pacs.HangingProtocol.ImageBoxReformattingOperation)_processedLayoutControl.ReformattingOperation;
    }

    private void OnSingleLayoutControlPropertyChanged( object sender, EventArgs e )
    {
      if ( _selectedImageBox == null )
      {
        return;
      }
      _selectedImageBox.ReformattingOperation = (Meltavex.Pacs.HangingProtocol.ImageBoxReformattingOperation)_singleLayoutControl.ReformattingOperation;
    }

    private void OnSelectedImageBoxPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      // Keeps the tiled control's column and row values in step when the selected box's tile
      // dimensions change by any route.
      switch ( e.PropertyName )
      {
        case "TileHorizontalDimension":
        case "TileVerticalDimension":
        case "TileDimensions":
          _tiledLayoutControl.Columns = (uint)_selectedImageBox.TileDimensions.Width;
          _tiledLayoutControl.Rows = (uint)_selectedImageBox.TileDimensions.Height;
          break;
      }
    }

    private void OnShowScaleChanged( object sender, EventArgs e )
    {
      // The box check runs before the sender check, so unchecking with no selection is ignored.
      CheckBox chkBox = sender as CheckBox;
      if ( _selectedImageBox == null )
      {
        return;
      }
      
      if ( chkBox != null )
      {
        _selectedImageBox.ShowScale = chkBox.Checked;
      }
    }

    #endregion UI Events

    #region Private Methods

    private void InitializeDataContext( PresentationGroupViewModel dataContext )
    {
      _btnOK.Enabled = true;
      // Cloning the model is what isolates edits until OK. The cast requires Clone to return a
      // DisplaySetPresentationGroupDefinition.
      _dataContextClone = new PresentationGroupViewModel( (DisplaySetPresentationGroupDefinition)dataContext.Model.Clone() );
      _dataContextClone.PropertyChanging += OnDisplaySetPresentationGroupPropertyChanging;
      _dataContextClone.PropertyChanged += OnDisplaySetPresentationGroupPropertyChanged;
      _imageboxDisplayPanel.DataContext = _dataContextClone;
      // The handlers are attached before the initial selection is loaded, and the initial load
      // calls SetSelectedImageBox directly rather than relying on a Changed event.
      SetSelectedImageBox( _dataContextClone.SelectedImageBox );
    }

    private void DeinitializeDataContext( PresentationGroupViewModel dataContext )
    {
      // This detaches from the clone held in the field; the view model passed in is not touched.
      _dataContextClone.PropertyChanging -= OnDisplaySetPresentationGroupPropertyChanging;
      _dataContextClone.PropertyChanged -= OnDisplaySetPresentationGroupPropertyChanged;
      _btnOK.Enabled = false;
      _ctrlSeriesFilter.DataContext = null;
      _imageboxDisplayPanel.DataContext = null;
      _dataContextClone = null;
    }

    private void InitializeReferenceFiles( IEnumerable<DicomFileDocument> files )
    {
      // Sets the files the series filter uses as reference.
      _ctrlSeriesFilter.ReferenceFiles = files;
    }

    private void DeinitializeReferenceFiles( IEnumerable<DicomFileDocument> files )
    {
      _ctrlSeriesFilter.ReferenceFiles = null;
    }

    private void SetupDropDownLists()
    {
      _layoutType.Items.Add( new EnumComboBoxItem<ImageBoxLayoutType>( ImageBoxLayoutType.Tiled ) );
      _layoutType.Items.Add( new EnumComboBoxItem<ImageBoxLayoutType>( ImageBoxLayoutType.Cine ) );
      _layoutType.Items.Add( new EnumComboBoxItem<ImageBoxLayoutType>( ImageBoxLayoutType.Processed ) );
    }

    #endregion Private Methods

    private void ResetLayoutPanel()
    {
      // Both panels are unbound before the clone is replaced, so neither keeps referring to the
      // discarded view model.
      _imageboxDisplayPanel.DataContext = null;
      _ctrlSeriesFilter.DataContext = null;

      _dataContextClone.PropertyChanging -= OnDisplaySetPresentationGroupPropertyChanging;
      _dataContextClone.PropertyChanged -= OnDisplaySetPresentationGroupPropertyChanged;
      // Requires DataContext to be non-null; the clone is rebuilt from the original model, not
      // from the current clone.
      _dataContextClone = new PresentationGroupViewModel( (DisplaySetPresentationGroupDefinition)DataContext.Model.Clone() );
      _dataContextClone.PropertyChanging += OnDisplaySetPresentationGroupPropertyChanging;
      _dataContextClone.PropertyChanged += OnDisplaySetPresentationGroupPropertyChanged;
      _imageboxDisplayPanel.DataContext = _dataContextClone;

      // SingleOrDefault throws if more than one display set is marked selected. If none is
      // selected, the filter stays unbound.
      DisplaySetDefinitionViewModel viewModel = _dataContextClone.DisplaySetsSequence.SingleOrDefault( o => o.IsSelected );
      if ( viewModel != null )
      {
        _ctrlSeriesFilter.DataContext = viewModel;
      }
    }

    private void PickLayout( EventHandler formatChosenEvent )
    {
      // The dialog opens at the mouse cursor, and its grid starts preselected at one row by one
      // column.
      FormatChooserDialog dialog = new FormatChooserDialog( 6, 8 )
      {
        Text = Strings.R_HPDisplayEditForm0001,
        CanMaximize = false,
        Location = new System.Drawing.Point( Cursor.Position.X, Cursor.Position.Y )
      };
      dialog.FormatChosen += formatChosenEvent;
      dialog.NumRows = 1;
      dialog.NumColumns = 1;
      dialog.Show();
    }

    private void SetLayout( FormatChooserDialog formatDlg )
    {
      if ( formatDlg != null )
      {
        // Both panels are unbound while display sets are removed and re-added, and rebound only at
        // the end. The series filter stays unbound until a box is next selected.
        _ctrlSeriesFilter.DataContext = null;
        _imageboxDisplayPanel.DataContext = null;

        PresentationGroupViewModel dataContext = _dataContextClone;

        // Clear current group.
        if ( dataContext.RemoveAllDisplaySetsCommand.CanExecute( null ) )
        {
          dataContext.RemoveAllDisplaySetsCommand.Execute( null );
        }

        float nextX = 0;
        float nextY = 0;
        // Positions are fractions of the whole area. For a 2-row by 3-column choice, the column
        // width is 1/3 and the row height is 0.5, so boxes start at x = 0, 0.333 and 0.667 in rows
        // y = 0 and y = 0.5.
        float colPadding = 1 / (float)formatDlg.NumColumns;
        float rowPadding = 1 / (float)formatDlg.NumRows;

        for ( int row = 0; row < formatDlg.NumRows; ++row )
        {
          // X restarts at the left edge for each row, while Y keeps accumulating across rows.
          nextX = 0;
          for ( int col = 0; col < formatDlg.NumColumns; ++col )
          {
            // Set up individual Image Box
            var imageBox = new ImageBoxDefinition();
            imageBox.LayoutType = ImageBoxLayoutType.Tiled;
            imageBox.SpatialPosition = new RectangleF( new PointF( nextX, nextY ), new SizeF( colPadding, rowPadding ) );

            // Create display set and add to layout
            var displaySet = new DisplaySetDefinition();
            // Each grid cell becomes its own display set holding a single Tiled image box, and
            // every set uses image set number 1.
            displaySet.ImageSetNumber = 1;
            displaySet.ImageBoxesSequence.Add( imageBox );

            // A display set the command refuses is skipped, which leaves a gap in the grid.
            if ( dataContext.AddDisplaySetCommand.CanExecute( displaySet ) )
            {
              dataContext.AddDisplaySetCommand.Execute( displaySet );
            }

            // Go to the next column.
            nextX += colPadding;
          }

          // Go to the next row.
          nextY += rowPadding;
        }

        _imageboxDisplayPanel.DataContext = dataContext;
      } // if ( formatDlg != null )
    }

    private void SaveDisplaySetSettings()
    {
      // Called from the selection-changing path to flush control values into the outgoing box
      // before the selection moves.
      if ( _selectedImageBox != null )
      {
        var imageBoxDef = _selectedImageBox;
        
        // Tile / Common settings
        imageBoxDef.TileDimensions = new Size( (int) _tiledLayoutControl.Columns, (int) _tiledLayoutControl.Rows );
        // Tile and zoom values always come from the tiled control, whatever layout type is
        // selected.
        imageBoxDef.ZoomType = (Meltavex.Pacs.HangingProtocol.ZoomType)_tiledLayoutControl.Zoom;
        imageBoxDef.ZoomLevel = _tiledLayoutControl.ZoomLevel;

        // Cine settings
        if ( ((EnumComboBoxItem<ImageBoxLayoutType>)_layoutType.SelectedItem).EnumItem == ImageBoxLayoutType.Tiled )
        {
          // Playback values come from the tiled control only for Tiled; for any other type they
          // are read from the cine control. Reformatting values are not saved here.
          imageBoxDef.PreferredPlaybackSequencing = _tiledLayoutControl.PlaybackSequence;
          imageBoxDef.AutoStartCine = _tiledLayoutControl.AutoStartCine;
          imageBoxDef.RecommendedDisplayFrameRate = _tiledLayoutControl.DesiredFramerate;
          imageBoxDef.UseDicomFrameRate = _tiledLayoutControl.UseDicomFrameRate;
        }
        else
        {
          imageBoxDef.PreferredPlaybackSequencing = _cineLayoutControl.PlaybackSequence;
          imageBoxDef.AutoStartCine = _cineLayoutControl.AutoStartCine;
          imageBoxDef.RecommendedDisplayFrameRate = _cineLayoutControl.DesiredFramerate;
          imageBoxDef.UseDicomFrameRate = _cineLayoutControl.UseDicomFrameRate;
        }

        // Set layout type.
        imageBoxDef.LayoutType = ( (EnumComboBoxItem<ImageBoxLayoutType>)_layoutType.SelectedItem ).EnumItem;
        // The layout type and ShowScale are taken from the combo and the checkbox as they stand.
        imageBoxDef.ShowScale = _showScale.Checked;
      }
    }

    private void SetSelectedImageBox( ImageBoxDefinitionViewModel ibvm )
    {
      if ( _selectedImageBox != null )
      {
        // Detaching and clearing the field first means that loading the controls below cannot
        // write into either the old box or the new one.
        _selectedImageBox.PropertyChanged -= OnSelectedImageBoxPropertyChanged;
        _selectedImageBox = null;
      }

      if ( ibvm == null )
      {
        _ctrlSeriesFilter.DataContext = null;
        _ctrlSeriesFilter.Enabled = false;
        _displayBoxSettings.Enabled = false;
        _imageBoxSettings.Enabled = false;
      }
      else
      {
        // Single throws unless exactly one display set in the clone contains the box.
        DisplaySetDefinitionViewModel displaySetDef =
          _dataContextClone.DisplaySetsSequence.Single( o => o.ImageBoxesSequence.Contains( ibvm ) );

        _ctrlSeriesFilter.Enabled = true;
        _ctrlSeriesFilter.DataContext = displaySetDef;
        _displayBoxSettings.Enabled = true;
        _imageBoxSettings.Enabled = true;

        // All four layout controls are loaded, not only the visible one, so switching the layout
        // type later shows the box's current values.
        InitializeTiledLayoutControl( ibvm );
        InitializeCineLayoutControl( ibvm );
        InitializeProcessedLayoutControl( ibvm );
        InitializeSingleLayoutControl( ibvm );

        _showScale.Checked = ibvm.ShowScale;
        // Setting the combo raises OnLayoutTypeSelectionChanged, which swaps the option panel and
        // writes the type back into the clone's selected box.
        _layoutType.SelectedItem = new EnumComboBoxItem<ImageBoxLayoutType>( ibvm.LayoutType );
      }

      // The box is attached only after the controls are loaded, so its own change notifications
      // start driving the tiled control from this point on.
      _selectedImageBox = ibvm;
      if ( _selectedImageBox != null )
      {
        _selectedImageBox.PropertyChanged += OnSelectedImageBoxPropertyChanged;
      }
    }

    private void InitializeTiledLayoutControl( ImageBoxDefinitionViewModel ibvm )
    {
      _tiledLayoutControl.Rows = (uint) ibvm.TileDimensions.Height;
      _tiledLayoutControl.Columns = (uint) ibvm.TileDimensions.Width;
      // The enum is cast in the opposite direction to OnTiledLayoutControlPropertyChanged.
      _tiledLayoutControl.Zoom = (Meltavex.Dicom.ZoomType)ibvm.ZoomType;
      _tiledLayoutControl.ZoomLevel = ibvm.ZoomLevel;
      _tiledLayoutControl.PlaybackSequence = ibvm.PreferredPlaybackSequencing;
      _tiledLayoutControl.DesiredFramerate = ibvm.RecommendedDisplayFrameRate;
      _tiledLayoutControl.AutoStartCine = ibvm.AutoStartCine;
      _tiledLayoutControl.UseDicomFrameRate = ibvm.UseDicomFrameRate;
    }

    private void InitializeCineLayoutControl( ImageBoxDefinitionViewModel ibvm )
    {
      _cineLayoutControl.PlaybackSequence = ibvm.PreferredPlaybackSequencing;
      _cineLayoutControl.AutoStartCine = ibvm.AutoStartCine;
      _cineLayoutControl.DesiredFramerate = ibvm.RecommendedDisplayFrameRate;
      _cineLayoutControl.UseDicomFrameRate = ibvm.UseDicomFrameRate;
    }

    private void InitializeProcessedLayoutControl( ImageBoxDefinitionViewModel ibvm )
    {
      // The Processed and Single controls are loaded from the same ReformattingOperation value.
      _processedLayoutControl.ReformattingOperation = (Meltavex.Dicom.ImageBoxReformattingOperation)ibvm.ReformattingOperation;
    }

    private void InitializeSingleLayoutControl( ImageBoxDefinitionViewModel ibvm )
    {
      _singleLayoutControl.ReformattingOperation = (Meltavex.Dicom.ImageBoxReformattingOperation)ibvm.ReformattingOperation;
    }

    private void DisplaySetPresentationGroupSelectedImageBoxChanging()
    {
      // Nothing is saved when no box was selected before.
      if ( _dataContextClone.SelectedImageBox != null )
      {
        SaveDisplaySetSettings();
      }
    }

    private void DisplaySetPresentationGroupSelectedImageBoxChanged()
    {
      // Loads whatever the clone now reports as selected; a null selection disables the settings
      // groups.
      SetSelectedImageBox( _dataContextClone.SelectedImageBox );
    }

    private void SaveSizeAndLocation()
    {
      // The preference object is created and registered with the application preferences the first
      // time the dialog is closed without one.
      if ( _prefs == null )
      {
        _prefs = new DialogPreferences();
        App.Instance.Preferences.General.HPDisplaySetEditFormPrefs = _prefs;
      }
      // Stored as absolute screen coordinates.
      _prefs.RelativeCoordinates = false;
      _prefs.Location = Location;
      _prefs.Size = this.Size;
    }

    #region Auto Generated Code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
      // Disposes the designer's component container, which holds the tooltip.
      if ( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditDisplaySetPresentationGroupForm));
      this._cancelBtn = new System.Windows.Forms.Button();
      this._btnOK = new System.Windows.Forms.Button();
      this._imageBoxSettings = new System.Windows.Forms.GroupBox();
      this._showScale = new System.Windows.Forms.CheckBox();
      this._layoutTypePanel = new System.Windows.Forms.Panel();
      this._layoutType = new System.Windows.Forms.ComboBox();
      this.label8 = new System.Windows.Forms.Label();
      this._displayBoxSettings = new System.Windows.Forms.GroupBox();
      this._ctrlSeriesFilter = new Meltavex.Pacs.SeriesStudyPresenter.WinForms.SeriesFilterControl();
      this.label6 = new System.Windows.Forms.Label();
      this._layoutPanel = new System.Windows.Forms.Panel();
      this._setLayoutBtn = new System.Windows.Forms.Button();
      this.label2 = new System.Windows.Forms.Label();
      this._resetDefaultLayoutBtn = new System.Windows.Forms.Button();
      this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
      this._toolTip = new System.Windows.Forms.ToolTip(this.components);
      this._imageBoxSettings.SuspendLayout();
      this._displayBoxSettings.SuspendLayout();
      this.flowLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // _cancelBtn
      // 
      resources.ApplyResources(this._cancelBtn, "_cancelBtn");
      this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._cancelBtn.Name = "_cancelBtn";
      this._cancelBtn.UseVisualStyleBackColor = true;
      this._cancelBtn.Click += new System.EventHandler(this.OnCancelButtonClicked);
      // 
      // _btnOK
      // 
      resources.ApplyResources(this._btnOK, "_btnOK");
      this._btnOK.Name = "_btnOK";
      this._btnOK.UseVisualStyleBackColor = true;
      this._btnOK.Click += new System.EventHandler(this.OnOkButtonClicked);
      // 
      // _imageBoxSettings
      // 
      resources.ApplyResources(this._imageBoxSettings, "_imageBoxSettings");
      this._imageBoxSettings.BackColor = System.Drawing.SystemColors.Control;
      this._imageBoxSettings.Controls.Add(this._showScale);
      this._imageBoxSettings.Controls.Add(this._layoutTypePanel);
      this._imageBoxSettings.Controls.Add(this._layoutType);
      this._imageBoxSettings.Controls.Add(this.label8);
      this._imageBoxSettings.Name = "_imageBoxSettings";
      this._imageBoxSettings.TabStop = false;
      // 
      // _showScale
      // 
      resources.ApplyResources(this._showScale, "_showScale");
      this._showScale.Name = "_showScale";
      this._toolTip.SetToolTip(this._showScale, resources.GetString("_showScale.ToolTip"));
      this._showScale.UseVisualStyleBackColor = true;
      this._showScale.CheckedChanged += new System.EventHandler(this.OnShowScaleChanged);
      // 
      // _layoutTypePanel
      // 
      resources.ApplyResources(this._layoutTypePanel, "_layoutTypePanel");
      this._layoutTypePanel.Name = "_layoutTypePanel";
      // 
      // _layoutType
      // 
      this._layoutType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._layoutType.FormattingEnabled = true;
      resources.ApplyResources(this._layoutType, "_layoutType");
      this._layoutType.Name = "_layoutType";
      this._layoutType.SelectedIndexChanged += new System.EventHandler(this.OnLayoutTypeSelectionChanged);
      // 
      // label8
      // 
      resources.ApplyResources(this.label8, "label8");
      this.label8.Name = "label8";
      // 
      // _displayBoxSettings
      // 
      resources.ApplyResources(this._displayBoxSettings, "_displayBoxSettings");
      this._displayBoxSettings.BackColor = System.Drawing.SystemColors.Control;
      this._displayBoxSettings.Controls.Add(this._ctrlSeriesFilter);
      this._displayBoxSettings.Name = "_displayBoxSettings";
      this._displayBoxSettings.TabStop = false;
      // 
      // _ctrlSeriesFilter
      // 
      resources.ApplyResources(this._ctrlSeriesFilter, "_ctrlSeriesFilter");
      this._ctrlSeriesFilter.Name = "_ctrlSeriesFilter";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // _layoutPanel
      // 
      resources.ApplyResources(this._layoutPanel, "_layoutPanel");
      this._layoutPanel.Name = "_layoutPanel";
      // 
      // _setLayoutBtn
      // 
      resources.ApplyResources(this._setLayoutBtn, "_setLayoutBtn");
      this._setLayoutBtn.Cursor = System.Windows.Forms.Cursors.Hand;
      this._setLayoutBtn.Name = "_setLayoutBtn";
      this._setLayoutBtn.UseVisualStyleBackColor = true;
      this._setLayoutBtn.Click += new System.EventHandler(this.OnSetLayoutBtnClicked);
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // _resetDefaultLayoutBtn
      // 
      resources.ApplyResources(this._resetDefaultLayoutBtn, "_resetDefaultLayoutBtn");
      this._resetDefaultLayoutBtn.Name = "_resetDefaultLayoutBtn";
      this._resetDefaultLayoutBtn.UseVisualStyleBackColor = true;
      this._resetDefaultLayoutBtn.Click += new System.EventHandler(this.OnResetBtnClicked);
      // 
      // flowLayoutPanel1
      // 
      this.flowLayoutPanel1.Controls.Add(this.label2);
      this.flowLayoutPanel1.Controls.Add(this._setLayoutBtn);
      this.flowLayoutPanel1.Controls.Add(this._resetDefaultLayoutBtn);
      resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
      this.flowLayoutPanel1.Name = "flowLayoutPanel1";
      // 
      // HPDisplayEditForm
      // 
      this.AcceptButton = this._btnOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this._cancelBtn;
      this.ControlBox = false;
      this.Controls.Add(this.flowLayoutPanel1);
      this.Controls.Add(this._layoutPanel);
      this.Controls.Add(this._cancelBtn);
      this.Controls.Add(this._btnOK);
      this.Controls.Add(this._imageBoxSettings);
      this.Controls.Add(this._displayBoxSettings);
      this.Name = "HPDisplayEditForm";
      this.ShowInTaskbar = false;
      this._imageBoxSettings.ResumeLayout(false);
      this._imageBoxSettings.PerformLayout();
      this._displayBoxSettings.ResumeLayout(false);
      this.flowLayoutPanel1.ResumeLayout(false);
      this.flowLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
