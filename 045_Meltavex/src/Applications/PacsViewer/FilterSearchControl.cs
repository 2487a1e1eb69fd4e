/*
 * Builds and drives a Windows Forms panel of study-search filter controls, one per Filter.Fields
 * value, plus a saved-filter picker and a data-source checklist, all laid out by a tiling panel.
 * User edits flow through OnFilterValueChanged into UpdateCurrentFilter, which rebuilds the shared
 * _preferredFilter from every enabled control and raises a filters-changed event. Loading
 * preferences or a saved filter goes the other way, through SetPreferredFilter and ResetFilters,
 * which push _preferredFilter back into the controls. A pause counter and the
 * _ignoreDataSourceChanges flag keep these programmatic writes from echoing back as user changes.
 * Methods that can be called off the UI thread re-invoke themselves on it first.
 */
namespace Meltavex.Applications.PacsViewer
{
  using AppCore;
  using AppCore.Options;
  using static Instrumentation.Logging;
  using Meltavex.Libraries.WindowsControls;
  using Meltavex.PACS.Data;
  using Meltavex.PACS.Services;
  using Meltavex.Pacs.PacsViewer;
  using Pacs.StudyBrowserView.Messages.Mediators;
  using Pacs.StudyBrowserView.Models.Filters.FilterElements;
  using Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Threading;
  using System.Windows.Forms;

  /// <summary>
  /// Represents the search control. This usercontrol presents the user
  /// with fields to search against so they can refine the search results.
  /// </summary>
  public class FilterSearchControl : FilterControlBase
  {
    #region Fields
    #region Subfilter menus
    /// <summary>
    /// Different subfilters based on the filters above.
    /// </summary>
    private Dictionary<MenuType, List<Filter.Fields>> _subMenus = new Dictionary<MenuType, List<Filter.Fields>>();
    #endregion

    /// <summary>
    /// The default filters and what datasources we are using.
    /// </summary>
    private Filter _preferredFilter = new Filter();
    /// <summary>
    /// The combo taken from slot 28 of the controls array in BuildControls; its value changes
    /// re-filter the anatomic-location list.
    /// </summary>
    protected ResizableLabeledMultiCombo<ControlItem> _organSystemControl;
    /// <summary>
    /// Set while data-source lists or preferences are being loaded, so OnDataSourceChanged returns
    /// early instead of treating those programmatic selections as user choices.
    /// </summary>
    private bool _ignoreDataSourceChanges;
    /// <summary>
    /// Stays false until SetPreferredFilter first runs; ShowFilter copies it into Enabled, so
    /// controls shown before then stay disabled and are skipped by UpdateCurrentFilter.
    /// </summary>
    private bool _preferredFilterSet = false;

    /// <summary>
    /// All filter controls. Index is Field.
    /// </summary>
    private ResizableLabeledControl[] _controls = new ResizableLabeledControl[34];

    /// <summary>
    /// When multiple filter value change events are fired in quick succession,
    /// ignore all but one of them.
    /// </summary>
    private int _ignoreFilterValueChangesCount = 0;

    /// <summary>
    /// Right mouse button menu for manipulating which controls are visible
    /// </summary>
    private ContextMenu _contextMenu;

    /// <summary>
    /// Both panels get the context menu only while AllowUserToChangeVisibleFilters is true.
    /// </summary>
    private Panel _panelAboveFilters;
    private Panel _panelBehindFilters;

    /// <summary>
    /// A multicombo control to allow the user to pick and uncheck DS's
    /// </summary>
    private ResizableLabeledMultiCombo<DataSourceComboBoxItem> _dataSourceCombo;
    /// <summary>
    /// Moved out of the designer panel into the tiling panel by the constructor, and taken out of
    /// the tiling panel again when UseSavedFilters is set to false.
    /// </summary>
    private ResizableLabeledWorklistCombo _savedFiltersCombo;

    /// <summary>
    /// These three static names are shared by every instance and label the context-menu entries at
    /// indexes 16, 17 and 18 in place of Filter.FieldNames.
    /// </summary>
    private static string _custom1Name = Strings.R_FilterControl0017;
    private static string _custom2Name = Strings.R_FilterControl0018;
    private static string _custom3Name = Strings.R_FilterControl0019;

    /// <summary>
    /// This is where we store all filters' controls (e.g. time, modality). It handles
    /// all resizing logic for us. 
    /// </summary>
    private TilingPanelControl _tilingPanelControl;
    private Label _label;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Cached by SetFilterItems and AddFilterItems, because the anatomic-location list is shown
    /// only after filtering by the selected organ systems.
    /// </summary>
    private AnatomicLocationInfo[] _anatomicLocations;
    private ControlItem _selectedAnatomicLocation;
    /// <summary>
    /// Next tab index for a built filter control; the first control gets 100, the second 101, and
    /// so on in BuildControls order.
    /// </summary>
    private int _filterControlTabOrder = 100;
    private ManualResetEvent _initializedEvent = new ManualResetEvent(false);
    private bool _useSavedFilters = true;
    private bool _allowUserToChangeVisibleFilters = true;
    #endregion

    /// <summary>
    /// Default initalizer.
    /// </summary>
    public FilterSearchControl() : base()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      #region Subfilter Items
      // Populate the submenu filters with the filters we want
      // in the subfilters different menu types
      // List out all of the different subfilter options in the lists below
      // to be displayed when recognized
      _subMenus.Add(MenuType.Patient, new List<Filter.Fields>() { Filter.Fields.PatientGroup, Filter.Fields.PatientID, Filter.Fields.FirstName, Filter.Fields.LastName, Filter.Fields.BirthDate });
      // Each list names the fields whose visibility toggles appear under that menu type's submenu
      // in OnContextMenuPopup; a field may sit in at most one list to be placed predictably, since
      // the popup takes the first match.
      _subMenus.Add(MenuType.Study, new List<Filter.Fields>() { Filter.Fields.StudyID, Filter.Fields.AccessionNum, Filter.Fields.Modality, Filter.Fields.Priority, Filter.Fields.Status, Filter.Fields.AnatomicalArea, Filter.Fields.HasKeyImages, Filter.Fields.HasNotes, Filter.Fields.HasReport, Filter.Fields.IsStudyOfInterest});
      _subMenus.Add(MenuType.Facility, new List<Filter.Fields>() { Filter.Fields.Facility, Filter.Fields.Institution, Filter.Fields.ProcedureStatus}); 
      _subMenus.Add(MenuType.Doctors, new List<Filter.Fields>() { Filter.Fields.RadiologistLastNameOrUserName, Filter.Fields.PhysicianLastNameOrUserName, Filter.Fields.Physicians, Filter.Fields.AssignedTo, Filter.Fields.CurrentUserName });
      _subMenus.Add(MenuType.Other, new List<Filter.Fields>() { Filter.Fields.TimeFrame, Filter.Fields.Custom1, Filter.Fields.Custom2, Filter.Fields.Custom3 });
      _subMenus.Add(MenuType.TeachingFile, new List<Filter.Fields>() { Filter.Fields.IsTeachingFile, Filter.Fields.OrganSystem, Filter.Fields.AnatomicLocation, Filter.Fields.PathologicCategory, Filter.Fields.PathologicEntity, Filter.Fields.Difficulty, Filter.Fields.Quality});
      #endregion

      // Both combos are taken off the designer panel so they can be tiled by _tilingPanelControl
      // ahead of the filter controls that BuildControls adds next.
      _panelBehindFilters.Controls.Remove(_savedFiltersCombo);
      _panelBehindFilters.Controls.Remove(_dataSourceCombo);

      // Paired with the ResumeLayout(true) at the end of BuildControls, so the whole batch of
      // tiles is laid out once.
      _tilingPanelControl.SuspendLayout();

      // The saved-filter picker is single-select, while the data-source combo below is a checklist
      // so several sources can be searched at once.
      _savedFiltersCombo.ComboBox.IsCheckListCombo = false;
      _savedFiltersCombo.Label.Text = Strings.R_FilterControl0004;
      _savedFiltersCombo.ClearItems();
      _savedFiltersCombo.FilterControl = this;
      _tilingPanelControl.AddControlToTile(_savedFiltersCombo);

      _dataSourceCombo.Label.Text = Strings.R_FilterControl0005;
      _dataSourceCombo.ValueChangedEvent += OnDataSourceChanged;
      _dataSourceCombo.ComboBox.IsCheckListCombo = true;
      _tilingPanelControl.AddControlToTile(_dataSourceCombo);

      // Fills _controls; every later method that indexes _controls depends on this having run.
      BuildControls(_controls,_tilingPanelControl);

      var ds = App.Instance.DataSources;
      // Rebuilds the data-source list whenever the application's sources change; Dispose removes
      // this handler.
      ds.DataSourcesChanged += OnDataSourcesChanged;
    }

    /// <summary>
    /// Creates one labeled control per field, each stored at _controls[(int)field], then resumes
    /// tiling layout and wires the organ-system combo to refresh anatomic locations.
    /// </summary>
    protected virtual void BuildControls(IEnumerable<ResizableLabeledControl> controls, TilingPanelControl tilingPanelControl)
    { // controls are built here instead of InitializeComponent() for the 
      // Designer's sake
     
      #region Build Controls
      AddResizableLabeledControl(Filter.Fields.TimeFrame, typeof(ResizableLabeledDateTimeRangeCombo));
      AddResizableLabeledControl(Filter.Fields.Modality, typeof(ResizableLabeledModalityCombo));
      AddResizableLabeledControl(Filter.Fields.PatientGroup, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.Institution, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.PatientID, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.LastName, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.FirstName, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.StudyID, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.AnatomicalArea, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.AccessionNum, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.RadiologistLastNameOrUserName, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.PhysicianLastNameOrUserName, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.Status, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.CurrentUserName, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.HasKeyImages, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.IsTeachingFile, typeof(ResizableLabeledCombo));
      AddResizableLabeledControl(Filter.Fields.HasReport, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.IsStudyOfInterest, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.HasNotes, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.ProcedureStatus, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.Priority, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.Facility, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.Custom1, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.Custom2, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.Custom3, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.BirthDate, typeof(ResizableLabeledDateRangeCombo));
      AddResizableLabeledControl(Filter.Fields.AssignedTo, typeof(ResizableLabeledUserCombo));
      AddResizableLabeledControl(Filter.Fields.Physicians, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.OrganSystem, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.AnatomicLocation, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.PathologicCategory, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.PathologicEntity, typeof(ResizableLabeledTextBox));
      AddResizableLabeledControl(Filter.Fields.Difficulty, typeof(ResizableLabeledMultiCombo<ControlItem>));
      AddResizableLabeledControl(Filter.Fields.Quality, typeof(ResizableLabeledMultiCombo<ControlItem>));
      #endregion
       
      // Ends the layout suspension begun in the constructor, forcing one layout pass over every
      // tile just added.
      tilingPanelControl.ResumeLayout(true);

      // Takes the control stored at position 28 of the array and treats it as the organ-system
      // multi-combo; the cast throws if a different control type sits there.
      _organSystemControl = (ResizableLabeledMultiCombo<ControlItem>)controls.ElementAt(28);
      _organSystemControl.ValueChangedEvent += OnOrganSystemSelectedChanged; 
    }

    /// <summary>
    /// When turned on, the saved-filter combo is added to the tiling panel only if it is not
    /// already there, so repeated sets do not tile it twice.
    /// </summary>
    public bool UseSavedFilters
    {
      get { return _useSavedFilters; }
      set
      {
        _useSavedFilters = value;
        if(_useSavedFilters &&
           (this._tilingPanelControl.Controls.Contains(_savedFiltersCombo) == false))
        {
          _tilingPanelControl.AddControlToTile(_savedFiltersCombo);
        }
        else if(_useSavedFilters == false)
        {
          _tilingPanelControl.RemoveControl(_savedFiltersCombo);
        }
      }
    }

    /// <summary>
    /// Switches right-click editing of which filters are visible by attaching or detaching the
    /// shared context menu on both panels; setting the current value again does nothing.
    /// </summary>
    public bool AllowUserToChangeVisibleFilters
    {
      get { return _allowUserToChangeVisibleFilters; }
      set
      {
        if(_allowUserToChangeVisibleFilters != value)
        {
          _allowUserToChangeVisibleFilters = value;
          if(_allowUserToChangeVisibleFilters)
          { // enable right clicking
            _panelAboveFilters.ContextMenu = this._contextMenu;
            _panelBehindFilters.ContextMenu = this._contextMenu;
          }
          else
          { // disable right clicking
            _panelAboveFilters.ContextMenu = null;
            _panelBehindFilters.ContextMenu = null;
          }
        }
      }
    }

    /// <summary>
    /// Reads or writes the date range of the control in slot 0; if that slot holds another control
    /// type the getter returns null and the setter does nothing.
    /// </summary>
    public DateRange TimeFrameRange
    {
      get
      {
        var c = _controls[0] as ResizableLabeledDateTimeRangeCombo;
        if(c != null)
        {
          return c.DateRange;
        }
        return null;
      }
      set
      {
        var c = _controls[0] as ResizableLabeledDateTimeRangeCombo;
        if(c != null)
        {
          c.DateRange = value;
        }
      }
    }

    /// <summary>
    /// Returns the custom modality selections of the control in slot 1, or null if that slot is not
    /// a modality combo.
    /// </summary>
    public ControlItem[] ModalitySet
    {
      get
      {
        var ctrl = _controls[1] as ResizableLabeledModalityCombo;
        if(ctrl != null)
        {
          return ctrl.CustomItemSelectedModalities;
        }
        return null;
      }
    }

    #region Operations
    /// <summary>
    /// Activating the control connects to whichever data sources are checked, or to all enabled
    /// ones if none are.
    /// </summary>
    public override void Activate()
    {
      ConnectToSelectedDataSources();
    }

    /// <summary>
    /// Applies new preferences, usually when a dataset changes.
    /// This is called both when the document is and is not
    /// active.
    /// </summary>
    /// <param name="prefs">The preferences to apply.</param>
    /// <param name="isActive">Whether or not 
    /// this document is active.</param>
    public void ApplyPreferences(FilterControlPreferences prefs, bool isActive)
    {
      // Re-runs this call on the UI thread and returns, since it touches controls directly.
      if(InvokeRequired)
      {
        Invoke(new ApplyPreferencesDelegate(ApplyPreferences), prefs, isActive);
        return;
      }

      // While the document is inactive, data-source combo changes made during this load are not
      // passed on as filter changes; the flag is cleared again at the end.
      if(!isActive)
      {
        _ignoreDataSourceChanges = true;
      }

      _savedFiltersCombo.Width = prefs.SavedFiltersWidth;
      _dataSourceCombo.Width = prefs.DataSourceWidth;
      _savedFiltersCombo.ClearItems();
      // Builds one saved-filter entry per name, bounded by the shorter of the names and visibility
      // arrays; each entry's filter ignores data sources so applying it keeps the current source
      // selection.
      for(int i = 0; i < prefs.SavedFilters_Names.Length && i < prefs.SavedFilters_VisibleFilters.Length; i++)
      {
        Filter align = new Filter();
        align.Preferences = prefs.SavedFilters_Values[i];
        align.UsesDataSources = false;
        ControlItem ctrlItem = new ControlItem(prefs.SavedFilters_Names[i],
                                               new SavedFilter(align, prefs.SavedFilters_VisibleFilters[i]),
                                               ControlItem.ItemPurpose.UserCustomDataItem, false);
        _savedFiltersCombo.ComboBox.Items.Add(ctrlItem);
      }

      // The same saved-filter names are published to mediator colleagues as a string-list view
      // model.
      var ctrlCombo = new FilterStringListViewModel(null);
      ctrlCombo.FilterOptions = new System.Collections.ObjectModel.ObservableCollection<string>(prefs.SavedFilters_Names.ToList());
      ctrlCombo.StringListType = FilterStringListViewModel.FilterListTypes.SavedFilters;

      StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.FilterListUpdated, ctrlCombo, true);

      bool[] visible = null;
      Filter filt = new Filter(prefs.AllFilterValues);
      // FindStringExact returns -1 when the stored name is not in the list, which leaves nothing
      // selected and drops into the custom-filter branch.
      _savedFiltersCombo.ComboBox.SelectedIndex = _savedFiltersCombo.ComboBox.FindStringExact(prefs.SelectedSavedFilterItem);

      if(_savedFiltersCombo.ComboBox.SelectedIndex > -1)
      {// saved filters is selected
        ControlItem selectedSaveFiltItem = (ControlItem)_savedFiltersCombo.ComboBox.SelectedItem;
        if(selectedSaveFiltItem != null && selectedSaveFiltItem.contextValue != null)
        {
          // A selected saved filter supplies field values and visibility, but the data sources
          // from AllFilterValues are carried over onto it.
          var ds = filt.SelectedDataSources;
          filt = ((SavedFilter)selectedSaveFiltItem.contextValue).filter;
          filt.SelectedDataSources = ds;
          visible = ((SavedFilter)selectedSaveFiltItem.contextValue).filterVisible;
        }
      }
      else
      {// user's custom filter
        visible = prefs.controlVisible;
      }

      // A patient CD data source, when present, replaces whatever sources were chosen above.
      if(App.Instance.DataSources.PatientCDDataSource != null)
      {
        filt.SelectedDataSources = new DataSource[] { App.Instance.DataSources.PatientCDDataSource };
      }
      if(_preferredFilter != null)
      {
        // With no sources chosen, the sources already held by the current filter are kept rather
        // than leaving the search with none.
        if(filt.SelectedDataSources == null ||
           filt.SelectedDataSources.Length == 0)
        {
          filt.SelectedDataSources = _preferredFilter.SelectedDataSources;
        }
      }
     
      // Pushes the chosen filter into the controls; a null visible array makes SetPreferredFilter
      // fall back to the application's stored visibility.
      SetPreferredFilter(filt, visible);

      // Only positive stored widths are applied, so a zero or negative width leaves the control at
      // its current size.
      for(int i = 0; i < 34 && i < prefs.controlWidth.Length; i++)
      {
        if(_controls[i] != null && prefs.controlWidth[i] > 0)
        {
          _controls[i].Width = prefs.controlWidth[i];
        }
      }

      for(int i = 0; i < 34 && i < prefs.controlVisible.Length; i++)
      {
        if(_controls[i] != null && prefs.controlVisible[i])
        {
          this.ShowFilter(_controls[i]);
        }
        else
        {
          this.HideFilter(_controls[i]);
        }
      }

      // One redraw after all width and visibility changes, instead of one per control.
      this._tilingPanelControl.RedrawPanel();

      if(!isActive)
      {
        _ignoreDataSourceChanges = false;
      }
    }
    #endregion
    #region Accessors
    /// <summary>
    /// Exposes the panel that holds and tiles all filter controls.
    /// </summary>
    public Meltavex.Libraries.WindowsControls.TilingPanelControl TilingPanelControl
    {
      get { return _tilingPanelControl; }
    }

    /// <summary>
    /// Setting this changes the label for every instance's next context-menu popup, since the
    /// backing field is static.
    /// </summary>
    public static string Custom1Name
    {
      get
      {
        return _custom1Name;
      }
      set
      {
        _custom1Name = value;
      }
    }

    public static string Custom2Name
    {
      get
      {
        return _custom2Name;
      }
      set
      {
        _custom2Name = value;
      }
    }

    public static string Custom3Name
    {
      get
      {
        return _custom3Name;
      }
      set
      {
        _custom3Name = value;
      }
    }
    #endregion

    #region Filter Control Base
    /// <summary>
    /// Clears the filters. Sets all filters to default values and resets
    /// the filter
    /// </summary>
    public override void ClearFilters()
    {
      // Starts from a blank filter but keeps the current data-source selection, so clearing fields
      // never changes which sources are searched.
      Filter tempFilter = new Filter();
      tempFilter.SelectedDataSources = _preferredFilter.SelectedDataSources;
      _preferredFilter = tempFilter;
      // Deselects the saved filter because the shown values no longer match it.
      this._savedFiltersCombo.ComboBox.SelectedIndex = -1;
      // Passing false raises a user-style filters-changed event rather than the automatic one.
      ResetFilters(false);
    }

    /// <summary>
    /// Returns the live _preferredFilter object, not a copy, so a caller that edits it edits this
    /// control's state.
    /// </summary>
    public override Filter GetCurrentFilter()
    {
      return _preferredFilter;
    }

    /// <summary>
    /// Rebuilds _preferredFilter from scratch out of the data-source combo and every enabled filter
    /// control; disabled (hidden) controls leave their field at the new Filter's default.
    /// </summary>
    public void UpdateCurrentFilter()
    {
      // Re-invokes itself on the UI thread because it reads control state.
      if(InvokeRequired == true)
      {
        this.Invoke(new UpdateCurrentFilterDelegate(UpdateCurrentFilter));
        return;
      }
      Filter tempFilter = new Filter();
      // An empty or null data-source selection leaves SelectedDataSources at the new Filter's
      // default.
      if(_dataSourceCombo.ComboBox.SelectedItems != null && _dataSourceCombo.ComboBox.SelectedItems.Length > 0)
      {
        tempFilter.SelectedDataSources = Array.ConvertAll(_dataSourceCombo.ComboBox.SelectedItems, item => (DataSource)item.contextValue);
      }
      for(int i = 0; i < _controls.Length; i++)
      {
        if(_controls[i].Enabled == true)
        {//if we are hiding it don't update it.
          // Checklist combos store the selected item array as the value, with MultipleSelections
          // set; no selection leaves the value null.
          if(_controls[i] is ResizableLabeledMultiCombo<ControlItem>)
          {
            MultiSelectCombo<ControlItem> combo = ((ResizableLabeledMultiCombo<ControlItem>)_controls[i]).ComboBox;
            if(combo.IsCheckListCombo == true)
            {
              tempFilter[i].displayValue = null;
              tempFilter[i].contextValue = null;
              tempFilter[i].MultipleSelections = true;
              if(combo.SelectedItems != null && combo.SelectedItems.Length > 0)
              {
                tempFilter[i].contextValue = combo.SelectedItems;
              }
            }
            else
            {
              if(combo.SelectedIndex != -1 && combo.SelectedItem != null)
              {
                tempFilter[i].displayValue = combo.SelectedItem.displayValue;
                tempFilter[i].contextValue = combo.SelectedItem.contextValue;
                tempFilter[i].MultipleSelections = combo.SelectedItem.MultipleSelections;
              }
              else if(combo.DropDownStyle == ComboBoxStyle.DropDown && combo.Text != null)
              {
                tempFilter[i].displayValue = combo.Text;
                tempFilter[i].contextValue = (combo.Text.IndexOf('*') >= 0 ? combo.Text : combo.Text + "*");
                tempFilter[i].MultipleSelections = false;
              }
            }
          }
          else if(_controls[i] is ResizableLabeledCombo)
          {
            ComboBox combo = ((ResizableLabeledCombo)_controls[i]).ComboBox;
            if(combo.SelectedIndex != -1 && combo.SelectedItem != null)
            {
              tempFilter[i].displayValue = ((ControlItem)combo.SelectedItem).displayValue;
              tempFilter[i].contextValue = ((ControlItem)combo.SelectedItem).contextValue;
              tempFilter[i].MultipleSelections = false;
            }
          }
          else if(_controls[i] is ResizableLabeledTextBox)
          {
              // Text is trimmed first, so "  jones " becomes "jones*"; an empty or all-blank box
              // stores no search value but keeps the empty display text.
              System.Windows.Forms.TextBox tb = ((ResizableLabeledTextBox)_controls[i]).TextBox;
              if(tb.Text != null)
              {
                string nohupping = tb.Text.Trim();
                tempFilter[i].displayValue = nohupping;
                if(nohupping.Length == 0)
                {
                  tempFilter[i].contextValue = null;
                }
                else
                {
                  tempFilter[i].contextValue = nohupping.IndexOf('*') >= 0 ? nohupping : nohupping + "*";
                }
              }
          }
        }
      }
      // The new filter replaces the old one as a whole, so no value from an earlier filter
      // survives a rebuild.
      _preferredFilter = tempFilter;
    }

    /// <summary>
    /// Pairs the current filter with the enabled state of each of the 34 controls; the width array
    /// is filled but not kept.
    /// </summary>
    public SavedFilter GetCurrentFilterSaved()
    {
      bool[] visibleControls = new bool[34];
      int[] controlsWidths = new int[34];
      SetVisibleWidthControlArrays(ref visibleControls, ref controlsWidths);
      return new SavedFilter(GetCurrentFilter(), visibleControls);
    }

    /// <summary>
    /// Anatomic locations are cached and then shown filtered by the current organ-system selection;
    /// every other field replaces its control's items directly.
    /// </summary>
    public override void SetFilterItems(Filter.Fields field, object[] items, ControlItem selectedValue)
    {
      if(field == Filter.Fields.AnatomicLocation)
      {
        _anatomicLocations = (AnatomicLocationInfo[])items; //Has to be done b/c the control can't be setup with Anatomic Locations that don't yet know what their OrganSystem is
        _selectedAnatomicLocation = selectedValue;
        UpdateAnatomicLocations(_organSystemControl);
      }
      else
      {
        this.SetFilterItems(field, items, selectedValue, false);
      }
    }

    /// <summary>
    /// Unlike SetFilterItems, new anatomic locations are only cached here; the visible list changes
    /// on the next organ-system change or SetFilterItems call for that field.
    /// </summary>
    public override void AddFilterItems(Filter.Fields field, object[] items, ControlItem selectedValue)
    {
      if(field == Filter.Fields.AnatomicLocation)
      {
        _anatomicLocations = (AnatomicLocationInfo[])items; //Has to be done b/c the control can't be setup with Anatomic Locations that don't yet know what their OrganSystem is
        _selectedAnatomicLocation = selectedValue;
      }
      else
      {
        // Passing true merges the new items into the existing list instead of replacing it.
        this.SetFilterItems(field, items, selectedValue, true);
      }
    }
    #endregion

    public override void GiveFocus()
    {
      // Focuses and selects the text of the control in slot 10 when it is shown; the cast assumes
      // that slot holds a text box.
      if(_controls[10].Visible == true)
      {
        ResizableLabeledTextBox box = (ResizableLabeledTextBox)_controls[10];
        box.Focus();
        box.TextBox.SelectAll();
      }
    }

    public override int DesiredHeight
    {
      get
      {
        // Adds the height the tiles need to the space this control reserves around the tiling
        // panel and the vertical margin; e.g. bounds 120, control 200, panel 180, margin 6 gives
        // 120 + 20 + 6 = 146.
        return (_tilingPanelControl.BoundsHeight +
                (Height - _tilingPanelControl.Height) +
                Margin.Vertical);
      }
    }

    /// <summary>
    /// Copies the given filter into _preferredFilter, shows or hides each control per
    /// visibleFilters, makes sure every preferred selection exists as a combo item, then writes the
    /// values into the controls through ResetFilters.
    /// </summary>
    public override void SetPreferredFilter(Filter preferredFilter, bool[] visibleFilters, bool autoChanged = false)
    {
      // Set before ShowFilter runs below so that shown controls come out enabled.
      _preferredFilterSet = true;
      _preferredFilter = new Filter(preferredFilter);
      if(visibleFilters == null)
      {
        // A null visibility array falls back to the application's stored filter-control
        // preferences.
        visibleFilters = App.Instance.Preferences.General.MainFormPreferences
                           .StudyBrowserControlPreferences.FilterControlPreferences.controlVisible;
      }

      int visibleFiltersLength = visibleFilters.Length;
      // Extra entries beyond the 34 controls are ignored.
      if(visibleFilters.Length > _controls.Length)
      {
        visibleFiltersLength = _controls.Length;
      }

      int i = 0;
      for(i = 0; i < visibleFiltersLength; i++)
      {
        _controls[i].SuspendLayout();
        // Available marks the control as eligible for the context menu, which lists only available
        // controls.
        _controls[i].Available = true;
        if(visibleFilters[i])
        {
          ShowFilter(_controls[i]);
        }
        else
        {
          HideFilter(_controls[i]);
        }
        ResizableLabeledMultiCombo<ControlItem> ctrl = _controls[i] as ResizableLabeledMultiCombo<ControlItem>;
        if(ctrl != null)
        {
          MultiSelectCombo<ControlItem> ctrlCombo = ctrl.ComboBox;
          ctrlCombo.BeginUpdate();
          ControlItem[] selectedItemsToUse;
          // A stored array of items is used as is; any other single value is wrapped in a one-item
          // array so it can be matched the same way.
          if(_preferredFilter[i].contextValue == null || _preferredFilter[i].contextValue is ControlItem[])
          {
            selectedItemsToUse = (ControlItem[])_preferredFilter[i].contextValue;
          }
          else
          {
            selectedItemsToUse = new ControlItem[] { new ControlItem(_preferredFilter[i].displayValue, _preferredFilter[i].contextValue) };
          }

          if(selectedItemsToUse != null)
          {
            foreach(object o in selectedItemsToUse)
            {
              bool exists = false;
              // Items are compared by their text, so a preferred selection whose text already
              // appears is not added a second time.
              foreach(object y in ctrlCombo.Items)
              {
                if(string.Equals(y.ToString(), o.ToString()))
                {
                  exists = true;
                  break;
                }
              }
              if(!exists)
              {
                ctrlCombo.Items.Add(o);
              }
            }
          }
          ctrlCombo.EndUpdate();
        }

        _controls[i].ResumeLayout();
      }
      // Continues from where the visibility array ended, hiding every control it did not cover.
      for(; i < 34; i++)
      {
        HideFilter(_controls[i]);
      }
      // Visibility already turned these on; this pass only adds, so it never hides anything.
      EnableControls(visibleFilters);
      // Writes the copied filter's values into the now-visible controls and raises an automatic or
      // user-style change event per autoChanged.
      ResetFilters(autoChanged);
      _tilingPanelControl.RedrawPanel();
    }

    public void Redraw()
    {
      _tilingPanelControl.RedrawPanel();
    }

    /// <summary>
    /// Narrows the cached anatomic locations to those whose organ system matches any selected
    /// organ-system item, e.g. selecting an item with context value 3 keeps only locations with
    /// OrganSystem 3; with no selection every location is kept.
    /// </summary>
    private void UpdateAnatomicLocations(ResizableLabeledMultiCombo<ControlItem> organSystemCombo)
    {
      if(_anatomicLocations == null)
      {
        // With nothing cached, the anatomic-location list is cleared.
        SetFilterItems(Filter.Fields.AnatomicLocation, null, _selectedAnatomicLocation, false);
        return;
      }
      else
      {
        var anatArray = _anatomicLocations
          .Where(al => organSystemCombo.ComboBox.SelectedItems == null ||
                       organSystemCombo.ComboBox.SelectedItems
                         .Any(os => (int)os.contextValue == al.OrganSystem))
          .Select(al => new ControlItem { displayValue = al.Name, contextValue = al.ID })
          .ToArray();

        SetFilterItems(Filter.Fields.AnatomicLocation, anatArray, _selectedAnatomicLocation, false);
      }
    }

    /// <summary>
    /// True while at least one Pause call is still waiting for its Resume; OnFilterValueChanged
    /// does nothing in that state.
    /// </summary>
    private bool IgnoreFilterValueChanges
    {
      get { return _ignoreFilterValueChangesCount > 0; }
    }

    /// <summary>
    /// Calls nest: two pauses need two resumes before value changes are handled again.
    /// </summary>
    private void PauseFilterValueChanges()
    {
      _ignoreFilterValueChangesCount++;
    }

    private void ResumeFilterValueChanges()
    {
      // The count never goes below zero, so an unmatched resume does nothing.
      if(_ignoreFilterValueChangesCount > 0)
      {
        _ignoreFilterValueChangesCount--;
      }
    }

    /// <summary>
    /// Fills the caller's arrays with each control's width and enabled state, replacing either
    /// array by ref if it is not exactly 34 long.
    /// </summary>
    public void SetVisibleWidthControlArrays(ref bool[] visibleControls, ref int[] controlsWidths)
    {
      if(controlsWidths.Length != 34)
      {
        controlsWidths = new int[34];
      }
      if(visibleControls.Length != 34)
      {
        visibleControls = new bool[34];
      }

      for(int i = 0; i < 34; i++)
      {
        if(_controls[i] != null)
        {
          // A zero width leaves the entry as it was, which is 0 for a freshly made array.
          if(_controls[i].Width > 0)
          {
            controlsWidths[i] = _controls[i].Width;
          }
          // Enabled, not Visible, is recorded, matching what UpdateCurrentFilter treats as an
          // active filter.
          visibleControls[i] = _controls[i].Enabled;
        }
      }
    }

    /// <summary>
    /// Handles when the status changes for the preferences
    /// control while setting custom filter preferences.
    /// </summary>
    /// <param name="sender">The AppProcessor sending the message.</param>
    /// <param name="e">The message information.</param>
    private void OnRefreshFiltersStatusUpdate(object sender, BackgroundTask.StatusUpdateArgs e)
    {
      App.Instance.MainForm.ShowStatus(e.Message, false);
    }

    /// <summary>
    /// Handles when we get an error while processing custom 
    /// filter preferences.
    /// </summary>
    /// <param name="sender">The AppProcessor that is sending the message.</param>
    /// <param name="e">The message.</param>
    private void OnRefreshFiltersErrorOccurred(object sender, BackgroundTask.AsynchronousErrorArgs e)
    {
      App.Instance.ShowError(null, e.Message, null, e.Exception);
    }

    /// <summary>
    /// Any organ-system selection change re-filters the anatomic-location list from the cache.
    /// </summary>
    protected void OnOrganSystemSelectedChanged(object sender, EventArgs e)
    {
      ResizableLabeledMultiCombo<ControlItem> combo = sender as ResizableLabeledMultiCombo<ControlItem>;
      UpdateAnatomicLocations(combo);
    }

    /// <summary>
    /// Loads items into the control for one field: a text box gets the first item's text, and a
    /// multi-combo either merges or replaces its items and then restores a selection; other control
    /// types are left unchanged.
    /// </summary>
    private void SetFilterItems(Filter.Fields field, object[] items, ControlItem selectedValue, bool updateExisting)
    {
      if(InvokeRequired == true)
      {
        // Arguments are packed in call order for Invoke to pass back into this same method on the
        // UI thread.
        object[] message = new object[] { field, items, selectedValue, updateExisting };
        Invoke(new SetFilterItemsDelegate(SetFilterItems), message);
        return;
      }
      Default.Verbose(string.Format("Filters update: SetFilterItems() Updating Filter {0} updateExisting param: {1}", field.ToString(), updateExisting.ToString()));
      if(this._controls[(int)field] is ResizableLabeledTextBox)
      {
          System.Windows.Forms.TextBox tb = ((ResizableLabeledTextBox)this._controls[(int)field]).TextBox;
          tb.Text = (items == null || items.Length == 0) ? "" : items[0].ToString();
      }
      else if(this._controls[(int)field] is ResizableLabeledMultiCombo<ControlItem>)
      {
        MultiSelectCombo<ControlItem> combo = ((ResizableLabeledMultiCombo<ControlItem>)this._controls[(int)field]).ComboBox;
        combo.DroppedDown = false; // need to close the dropdown if it happens to be dropped down when this method is called
        combo.BeginUpdate();
        ControlItem[] originallySelectedItems = null;
        // Kept so the user's selection can be put back after the items are replaced.
        originallySelectedItems = combo.SelectedItems;
        if(updateExisting == true)
        {
          // The snapshot is taken before adding, and ArrayList.Contains compares with Equals, so
          // an item equal to an existing one is skipped.
          ArrayList list = new ArrayList(combo.Items);
          if(items != null)
          {
            foreach(object o in items)
            {
              if(list.Contains(o) == false)
              {
                combo.Items.Add(o);
              }
            }
          }
        }
        else
        {
          // Replace mode clears items and re-runs combo setup before adding the new set; null
          // items leave the combo empty.
          combo.Items.Clear();
          combo.SetupCombo();
          if(items != null)
          {
            combo.Items.AddRange(items);
          }
        }
        // Any value-change event raised while the selection is restored is ignored, so loading
        // items is not mistaken for a user edit.
        this.PauseFilterValueChanges();
        if(selectedValue != null)
        {
          // A given selected value supplies its context value as the new selection; if that is not
          // an item array, the selection becomes null.
          combo.SelectedItems = selectedValue.contextValue as ControlItem[];
        }
        else
        {
          combo.SelectedItems = originallySelectedItems;
        }
        combo.EndUpdate();
        this.ResumeFilterValueChanges();
      }
    }

    /// <summary>
    /// Calls any of the triggers if any filter value changes.
    /// </summary>
    /// <param name="newFilter">The changed filter.</param>
    protected override void OnFiltersChanged(Filter newFilter)
    {
      // Forwarded to the base class, which raises the change to listeners.
      base.OnFiltersChanged(newFilter);
    }

    protected override void OnFiltersChangedAuto(Filter newFilter)
    {
      base.OnFiltersChangedAuto(newFilter);
    }

    /// <summary>
    /// Turns on each control marked true; controls marked false are left as they are, not hidden.
    /// </summary>
    private void EnableControls(bool[] visibleControls)
    {
      for(int i = 0; i < 34 && i < visibleControls.Length; i++)
      {
        if(_controls[i] != null && visibleControls[i] == true)
        {
          _controls[i].Visible = true;
          _controls[i].Enabled = true;
        }
      }
    }

    /// <summary>
    /// Handles when we get a message that one or all of our data sources has changed.
    /// </summary>
    private void OnDataSourcesChanged()
    {
      // The combo is about to be refilled, so its selection events must not count as user changes.
      _ignoreDataSourceChanges = true;

      App.UpdateSplashScreenStatus(Strings.SplashInfo_Updating_Data_Source_Filters);

      // remove any data source filters that have been removed
      FilterControlPreferences prefs = App.Instance.Preferences.General.MainFormPreferences
                                          .StudyBrowserControlPreferences.FilterControlPreferences;
      // Drops stored per-source preferences whose data source can no longer be found by name.
      foreach(FilterControlPreferences.DataSourceFilter filter in prefs.DataSourceFilters)
      {
        if(App.Instance.DataSources.FindByName(filter.DataSourceName) == null)
        {
          // this data source doesn't exist, so it has been removed
          prefs.RemoveDataSourceFilter(filter.DataSourceName);
        }
      }

      // Removes status handlers from the sources currently in the combo before new handlers are
      // attached.
      DisconnectDataSourceEvents();

      // Monitor the status of our datasources so we know how to get the filters.
      foreach(DataSource source in App.Instance.DataSources.OnlineSources)
      {
        // Each online source reports status changes, which can check it in the combo and re-raise
        // the filter.
        source.StatusChanged += OnDataSourceStatusChanged;
      }

      // Update our list of data sources to show.
      SetupDatasourcesFilter();

      // Re-allow sending out filter changed messages.
      _ignoreDataSourceChanges = false;
    }

    /// <summary>
    /// Updates the data sources filter.
    /// </summary>
    private void SetupDatasourcesFilter()
    {
      // The splash message is updated only when the splash screen is up, while the duplicate
      // update itself always runs.
      if(App.Instance.IsSplashScreenVisible())
      {
        App.UpdateSplashScreenStatus(Strings.SplashInfo_Updating_Duplicate_Datasources);
      }
      App.Instance.DataSources.UpdateDuplicateDatasources();

      // Prevent control/focus related events.
      _ignoreDataSourceChanges = true;

      // Update the list of data sources.
      PopulateDataSourcesFilter();

      // Re-allow control/focus related events.
      _ignoreDataSourceChanges = false;
    }

    /// <summary>
    /// Populates the data sources filter.
    /// </summary>
    private void PopulateDataSourcesFilter()
    {
      // Status handlers are detached from the old items before the item list is cleared, since the
      // items are the only reference to those sources here.
      DisconnectDataSourceEvents();

      var viewModel = new FilterGroupMultiSelectViewModel();
      viewModel.FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.DataSources;

      // The list is rebuilt from the enabled sources in order, after the combo is reset.
      _dataSourceCombo.ComboBox.Items.Clear();
      _dataSourceCombo.ComboBox.SetupCombo();
      if(App.Instance.DataSources.EnabledSources != null)
      {
        foreach(DataSource source in App.Instance.DataSources.EnabledSources)
        {
          bool contains = _preferredFilter.SelectedDataSources.Contains(source);
          var option = new FilterGroupOption { OptionName = source.SourceName };

          // If this is the offline data source, set it to the combo as the
          // No selection value, but add it as a real item if there are no
          // other data sources (this is the offline only scenario)
          if(source.SourceName == Strings.DefaultOfflineDSName)
          {
            // The offline source is the combo's value when nothing is checked, not a checkable
            // item; it is still listed in the view model, flagged as the clear-all option.
            _dataSourceCombo.ComboBox.NoSelectionValue = new DataSourceComboBoxItem(source);
            option.ClearAllOption = true;
          }
          else
          {
            _dataSourceCombo.ComboBox.Items.Add(new DataSourceComboBoxItem(source));
          }

          viewModel.OptionList.Add(option);
        }
      }

      // Colleagues get the full option list, then the combo's checks are synced with
      // _preferredFilter.
      StudyBrowserIncomingMediator.Instance
        .NotifyColleagues(StudyBrowserIncomingMessages.FilterGroupMultiSelectUpdated, viewModel, true);
      SetSelectedItems();
    }

    private void OnLoad(object sender, EventArgs e)
    {
      // Skips the redraw inside the designer, where the application's objects may not exist.
      if(!DesignMode)
      {
        this._tilingPanelControl.RedrawPanel();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if(disposing)
      {
        // Unhooks status and data-source-list handlers so the application's sources stop holding
        // references to this control.
        DisconnectDataSourceEvents();
        if(components != null)
        {
          components.Dispose();
        }
        App.Instance.DataSources.DataSourcesChanged -= OnDataSourcesChanged;
      }
      base.Dispose(disposing);
    }

    #region Event Handlers
    private void DisconnectDataSourceEvents()
    {
      // Only items that are data-source entries with a context value are unhooked; other items are
      // skipped.
      foreach(object item in _dataSourceCombo.ComboBox.Items)
      {
        if(item is DataSourceComboBoxItem && ((DataSourceComboBoxItem)item).contextValue != null)
        { // disconnect the context value datasource
          ((DataSource)((DataSourceComboBoxItem)item).contextValue).StatusChanged -= OnDataSourceStatusChanged;
        }
      }
    }

    /// <summary>
    /// Adds a type of control to the control list and hooks it up for editing.
    /// </summary>
    /// <param name="field">The Filter.Fields to add a search control for.</param>
    /// <param name="controlType">The type of control to create.</param>
    protected void AddResizableLabeledControl(Filter.Fields field, Type controlType)
    {
      // Builds the control by reflection from the given type, which needs a public parameterless
      // constructor and must derive from ResizableLabeledControl or the cast throws.
      ResizableLabeledControl control = (ResizableLabeledControl)Activator.CreateInstance(controlType);
      control.TabIndex = _filterControlTabOrder++;
      control.Label.Text = Filter.FieldNames[(int)field];
      control.ValueChangedEvent += new EventHandler(OnFilterValueChanged);
      // New controls start hidden and disabled; SetPreferredFilter decides which are shown.
      control.Visible = control.Enabled = false;
      // Stored by the field's integer value, which is how every other method finds a field's
      // control.
      _controls[(int)field] = control;

      _tilingPanelControl.AddControlToTile(control);
    }

    /// <summary>
    /// When the user chooses saved filters from the drop down.
    /// </summary>
    /// <param name="sender">The combo box.</param>
    /// <param name="e">Change arguments (empty).</param>
    private void OnSavedFiltersValueChanged(object sender, EventArgs e)
    {
      // A cleared selection or an entry without a saved filter does nothing, so resetting the
      // index elsewhere never re-applies a filter.
      ControlItem selectedSaveFiltItem = _savedFiltersCombo.ComboBox.SelectedItem;
      if(selectedSaveFiltItem != null && selectedSaveFiltItem.contextValue != null)
      {
        // Applies the saved filter's values and visibility with autoChanged true, so listeners get
        // the automatic change event.
        SetPreferredFilter(((SavedFilter)selectedSaveFiltItem.contextValue).filter,
                           ((SavedFilter)selectedSaveFiltItem.contextValue).filterVisible,
                           true);
      }
    }

    /// <summary>
    /// When any of our filter contexts change, this triggers change messages.
    /// </summary>
    /// <param name="sender">The context that changed.</param>
    /// <param name="e">Change args.</param>
    private void OnFilterValueChanged(object sender, EventArgs e)
    {
      // Skipped while a programmatic update holds the pause counter above zero.
      if(!this.IgnoreFilterValueChanges)
      {
        UpdateCurrentFilter();
        OnFiltersChanged(GetCurrentFilter());
        // A user edit means the shown values no longer match a saved filter, so the picker is
        // cleared.
        _savedFiltersCombo.ComboBox.SelectedIndex = -1;
      }
    }

    private void OnDataSourceChanged(object sender, EventArgs e)
    {
      // Ignore during setup/focus/etc.
      if(_ignoreDataSourceChanges)
      {
        return;
      }

      Default.Verbose(string.Format("Filters update: FilterControl.OnDataSourceChanged called"));

      // Copies the checked sources into the current filter; with none checked the filter has no
      // selected sources.
      if(_dataSourceCombo.ComboBox.SelectedItems != null && _dataSourceCombo.ComboBox.SelectedItems.Length > 0)
      {
        _preferredFilter.SelectedDataSources = Array.ConvertAll(_dataSourceCombo.ComboBox.SelectedItems, item => (DataSource)item.contextValue);
      }
      else
      {
        _preferredFilter.SelectedDataSources = null;
      }

      OnFiltersChanged(GetCurrentFilter());

      //we need to recalculate our enable/disable statuses whenever the user
      //changes the datasource combo value
      ToolConfigurationProcessor.UpdateMenus(null, Common.Configuration.ViewerType.StudyBrowser);
    }

    /// <summary>
    /// Handles when one of our data sources status has changed.
    /// </summary>
    /// <param name="source">The source that has changed status.</param>
    private void OnDataSourceStatusChanged(DataSource source)
    {
      // Status changes can arrive on another thread, so this re-runs itself on the UI thread.
      if(InvokeRequired)
      {
        Invoke(new DataSourceStatusChangedDelegate(OnDataSourceStatusChanged), source);
        return;
      }
      // Re-raises the current filter as an automatic change so results can refresh with the
      // source's new status.
      OnFiltersChangedAuto(GetCurrentFilter());

      // If this data source just came online and it's not already visible, select it.
      int itemPos = 0; // current pos in items list
      int itemNum = 0; // which item to select, if any
      bool itemChange = false; // whether or not to update it
      // Looks for the combo item whose text equals the source's name and, if the source is now OK
      // and the checked test passes, marks a check update; every data-source item is refreshed
      // along the way.
      foreach(object combItem in _dataSourceCombo.ComboBox.Items)
      {
        if(source.SourceName == combItem.ToString() &&
           source.Status == DataSourceStatus.OK &&
           _dataSourceCombo.ComboBox.IsChecked(itemNum) == false)
        {
          itemChange = true;
          if(_dataSourceCombo.ComboBox.IsChecked(1) == false)
          {// we check first item-- not for the first item
            itemNum = itemPos;
          }
        }
        var item = combItem as DataSourceComboBoxItem;
        if(item != null)
        {
          item.Refresh();
        }
        itemPos++;
      }
      // A position of 0 never toggles, so the first item is not checked by this path.
      if(itemNum > 0)
      {
        _dataSourceCombo.ComboBox.ToggleChecked(itemNum);
      }
      if(itemChange)
      {
        _dataSourceCombo.ComboBox.RefreshChecked();
      }
      _dataSourceCombo.Refresh();
    }
    #endregion
    #region International Methods
    /// <summary>
    /// Initiates a Connect to Data Sources action for the selected Data Sources.
    /// </summary>
    private void ConnectToSelectedDataSources()
    {
      // Determine the selected DSs
      var datasources = new List<DataSource>();
      // Connects to the checked sources, or to every enabled source when none are checked.
      if(_dataSourceCombo.ComboBox.SelectedItems != null && _dataSourceCombo.ComboBox.SelectedItems.Length > 0)
      {
        Array.ForEach(_dataSourceCombo.ComboBox.SelectedItems, item => datasources.Add((DataSource)item.contextValue));
      }
      else
      { // no selected DS's. Select them all 
        datasources.AddRange(App.Instance.DataSources.EnabledSources);
      }

      // initiate the connect
      try
      {
        // The wait cursor is restored in finally, whether the connect succeeds or throws.
        Cursor = Cursors.WaitCursor;
        App.Instance.DataSources.ConnectToDataSources(datasources);
      }
      catch(Exception e)
      {
        // The error message lists the source names, each followed by a space, e.g. "A B ".
        string dataSources = "";
        datasources.ForEach(delegate(DataSource datasource)
        {
          dataSources += datasource.SourceName.ToString() + " ";
        });
        App.Instance.ShowError(null, Strings.UnableToConnectToDataSource, new Context(Strings.R_FilterSearchControl0001, dataSources), e);
      }
      finally
      {
        Cursor = Cursors.Default;
      }
    }
    #endregion
    #region Reset Logic
    /// <summary>
    /// Resets the filter fields to display the preferred filter.
    /// </summary>
    public override void ResetFilters(bool autoChanged = false)
    {
      // Pauses value-change handling so that writing each control does not trigger a rebuild of
      // the filter being written.
      PauseFilterValueChanges();

      for(int i = 0; i < 34; i++)
      {
        if(_controls[i] is ResizableLabeledTextBox)
        { // as a sidenote, tag values come through as is (with no wildcard on the end)
            System.Windows.Forms.TextBox tb = ((ResizableLabeledTextBox)_controls[i]).TextBox;
            // Text boxes show the stored display value, which carries no added wildcard, or the
            // blank default of a new Filter.
            if(_preferredFilter[i] != null && _preferredFilter[i].displayValue != null)
            {
              tb.Text = _preferredFilter[i].displayValue.ToString(); //default to the display value
            }
            else
            {//default to blank (no filter)
              Filter defFilter = new Filter();
              tb.Text = defFilter[i].displayValue.ToString();
            }
        }
        else if(_controls[i] is ResizableLabeledMultiCombo<ControlItem>)
        {
          MultiSelectCombo<ControlItem> combo = ((ResizableLabeledMultiCombo<ControlItem>)_controls[i]).ComboBox;
          // Single-select combos pick the item whose text matches the display value exactly; with
          // no match the current selection stays.
          if(!combo.IsCheckListCombo)
          {
            string valToMatch = _preferredFilter[i].displayValue == null ? "" : _preferredFilter[i].displayValue.ToString();
            int foundIndex = combo.FindStringExact(valToMatch);
            if(foundIndex >= 0)
            {
              combo.SelectedIndex = foundIndex;
            }
          }
          else
          {
            Default.Verbose(string.Format("Filters update: ResetUsingPreferredFilter - updating selected items for {0}",
                                          _controls[i].Label.Text));
            // Checklist combos take a stored item array directly; any other single value is
            // wrapped as one item.
            if(_preferredFilter[i].contextValue == null ||
               _preferredFilter[i].contextValue is ControlItem[])
            {
              combo.SelectedItems = (ControlItem[])_preferredFilter[i].contextValue;
            }
            else
            {
              combo.SelectedItems = new ControlItem[] { new ControlItem(_preferredFilter[i].displayValue,
                                                                        _preferredFilter[i].contextValue) };
            }
          }
        }
        else if(_controls[i] is ResizableLabeledCombo)
        {
          ComboBox combo = ((ResizableLabeledCombo)_controls[i]).ComboBox;
          string valToMatch = _preferredFilter[i].displayValue == null ? "" : _preferredFilter[i].displayValue.ToString();
          int foundIndex = combo.FindStringExact(valToMatch);
          if(foundIndex >= 0)
          {
            combo.SelectedIndex = foundIndex;
          }
        }
      }

      // Data-source checks are synced before handling resumes, so that sync also raises no filter
      // change.
      SetSelectedItems();
      ResumeFilterValueChanges();
      // Automatic changes (saved filters, preference loads) and user-style changes go to different
      // base events.
      if(autoChanged == true)
      {
        OnFiltersChangedAuto(GetCurrentFilter());//Don't resynch control to prefs bc this might be a prefs change
      }
      else
      {
        OnFiltersChanged(GetCurrentFilter());//Don't resynch control to prefs bc this might be a prefs change
      }
    }

    /// <summary>
    /// Syncs data sources in one direction: a filter that uses data sources pushes its list into
    /// the combo, and one that does not takes its list from the combo.
    /// </summary>
    private void SetSelectedItems()
    {
      if(_preferredFilter.UsesDataSources)
      {
        var source = new List<DataSource>(_preferredFilter.SelectedDataSources);
        if(source.Count > 0)
        {
          // Each source is wrapped in a new combo item, so the combo must match them by value
          // rather than by the same instance.
          _dataSourceCombo.ComboBox.SelectedItems =
            source
              .ConvertAll(datasource => { return new DataSourceComboBoxItem(datasource); })
              .ToArray();
        }
        else if(_preferredFilter.SelectedDataSourceCount > 0)
        {
          // An empty source list with a positive selected count clears the checks; otherwise the
          // selection is set to null.
          _dataSourceCombo.ComboBox.Clearchecked();
        }
        else
        {
          _dataSourceCombo.ComboBox.SelectedItems = null;
        }
      }
      else if(_dataSourceCombo.ComboBox.SelectedItems != null && _dataSourceCombo.ComboBox.SelectedItems.Length > 0)
      {
        _preferredFilter.SelectedDataSources = Array.ConvertAll(_dataSourceCombo.ComboBox.SelectedItems, item => (DataSource)item.contextValue);
      }
      else
      {
        _preferredFilter.SelectedDataSources = null;
      }

    }

    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterSearchControl));
      this._contextMenu = new System.Windows.Forms.ContextMenu();
      this._panelAboveFilters = new System.Windows.Forms.Panel();
      this._label = new System.Windows.Forms.Label();
      this._panelBehindFilters = new System.Windows.Forms.Panel();
      this._dataSourceCombo = new Meltavex.Applications.PacsViewer.ResizableLabeledMultiCombo<Meltavex.Applications.PacsViewer.DataSourceComboBoxItem>();
      this._savedFiltersCombo = new Meltavex.Applications.PacsViewer.ResizableLabeledWorklistCombo();
      this._tilingPanelControl = new Meltavex.Libraries.WindowsControls.TilingPanelControl();
      this._panelAboveFilters.SuspendLayout();
      this._panelBehindFilters.SuspendLayout();
      this.SuspendLayout();
      // 
      // _contextMenu
      // 
      this._contextMenu.Popup += new System.EventHandler(this.OnContextMenuPopup);
      // 
      // _panelAboveFilters
      // 
      this._panelAboveFilters.ContextMenu = this._contextMenu;
      this._panelAboveFilters.Controls.Add(this._label);
      resources.ApplyResources(this._panelAboveFilters, "panelAboveFilters");
      this._panelAboveFilters.Name = "panelAboveFilters";
      // 
      // _label
      // 
      resources.ApplyResources(this._label, "label");
      this._label.Name = "label";
      // 
      // _panelBehindFilters
      // 
      this._panelBehindFilters.ContextMenu = this._contextMenu;
      this._panelBehindFilters.Controls.Add(this._tilingPanelControl);
      resources.ApplyResources(this._panelBehindFilters, "panelBehindFilters");
      this._panelBehindFilters.Name = "panelBehindFilters";
      // 
      // _dataSourceCombo
      // 
      resources.ApplyResources(this._dataSourceCombo, "dataSourceCombo");
      this._dataSourceCombo.Name = "dataSourceCombo";
      // 
      // _savedFiltersCombo
      // 
      resources.ApplyResources(this._savedFiltersCombo, "savedFiltersCombo");
      this._savedFiltersCombo.Name = "savedFiltersCombo";
      this._savedFiltersCombo.ValueChangedEvent += new System.EventHandler(this.OnSavedFiltersValueChanged);
      // 
      // _tilingPanelControl
      // 
      resources.ApplyResources(this._tilingPanelControl, "tilingPanelControl");
      this._tilingPanelControl.Name = "tilingPanelControl";
      this._tilingPanelControl.OnlyTileVisibleControls = true;
      this._tilingPanelControl.Dock = System.Windows.Forms.DockStyle.Fill;
      // 
      // FilterSearchControl
      // 
      this.Controls.Add(this._panelBehindFilters);
      this.Name = "FilterControl";
      this.Text = Strings.R_FilterSearchControl0002;
      resources.ApplyResources(this, "$this");
      this.Load += new System.EventHandler(this.OnLoad);
      this._panelAboveFilters.ResumeLayout(false);
      this._panelBehindFilters.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion

    #region Right Mouse Button methods
    /// <summary>Executed right before the context menu pops up.</summary>
    /// <param name="sender">Usually the __contextMenu object.</param>
    /// <param name="e">The ever-present and not often used event args.</param>
    private void OnContextMenuPopup(object sender, System.EventArgs e)
    {
      // The menu is rebuilt on every popup so check marks and custom names are current; a
      // top-level entry is made for each submenu type first.
      List<MenuItem> menu = new List<MenuItem>();
      foreach(var menuType in _subMenus.Keys)
      {
        string text = EnumRes.GetEnumLocaleName(menuType);
        MenuItem item = new MenuItem { Text = text };
        item.Click += OnContextMenuItemClick;
        menu.Add(item);
      }

      // Only controls marked Available by SetPreferredFilter are listed, each checked when
      // currently visible.
      for(int i = 0 ; i < _controls.Length; i++)
      {
        if(_controls[i].Available)
        {
          FilterControlContextMenuItem menuItem = new FilterControlContextMenuItem();
            switch(i)
            {
              // Slots 16 to 18 use the configurable custom names instead of the fixed field names.
              case 16: // custom1 element
                menuItem.Text = _custom1Name;
                break;
              case 17: // custom2 element
                menuItem.Text = _custom2Name;
                break;
              case 18: // custom3 element
                menuItem.Text = _custom3Name;
                break;
              default:
                menuItem.Text = Filter.FieldNames[i];
                break;
            }
          menuItem.control = _controls[i];
          menuItem.controlIndex = i;
          menuItem.Checked = _controls[i].Visible;
          menuItem.Click += OnContextMenuItemClick;

          // Looks for the submenu list that contains this field; when the found key is
          // MenuType.Main the item goes on the top level, otherwise under the entry whose text is
          // that type's localized name.
          var subMenu = _subMenus.FirstOrDefault(sub => sub.Value.Contains((Filter.Fields)i));
          if(subMenu.Key == MenuType.Main)
          { // Item belongs in main menu list
            menu.Add(menuItem);
          }
          else
          { // Item belongs in a submenu
            string menuItemName = EnumRes.GetEnumLocaleName(subMenu.Key);
            menu.First(m => m.Text == menuItemName).MenuItems.Add(menuItem);
          }
        }
      }

      // Old items are dropped so each popup starts from an empty menu.
      _contextMenu.MenuItems.Clear();
      _contextMenu.MenuItems.AddRange(menu.ToArray());
    }

    /// <summary>
    /// Hides a control from display.
    /// </summary>
    /// <param name="control"></param>
    private void HideFilter(ResizableLabeledControl control)
    {
      // Hiding also disables, which removes the field from the next filter rebuild.
      control.Visible = control.Enabled = false;
    }

    /// <summary>
    /// Displays a control that was hidden.
    /// </summary>
    /// <param name="control">The control to show.</param>
    private void ShowFilter(ResizableLabeledControl control)
    {
      control.Visible = true;
      // Shown controls become active only once a preferred filter has been set.
      control.Enabled = _preferredFilterSet;
    }

    /// <summary>
    /// Handles a click for a particular item on the mouse right-click context menu.
    /// </summary>
    /// <param name="sender">The context control.</param>
    /// <param name="e">The event object.</param>
    private void OnContextMenuItemClick(object sender, EventArgs e)
    {
      // Submenu headers share this handler, but only filter entries carry a control, so other
      // senders are ignored.
      if(sender is FilterControlContextMenuItem)
      {
        FilterControlContextMenuItem item = (FilterControlContextMenuItem)sender;
        // A checked entry is currently visible, so clicking it hides the filter, and the reverse.
        if(item.Checked)
        {
          HideFilter(item.control);
        }
        else
        {
          ShowFilter(item.control);
        }
        // Rebuilds the filter so a hidden field's value drops out, then retiles and raises a user
        // change.
        UpdateCurrentFilter();
        _tilingPanelControl.RedrawPanel();
        OnFiltersChanged(GetCurrentFilter());
      }
    }

    /// <summary>
    /// Menu entry that remembers which filter control and array slot it toggles; the slot is -1
    /// until set.
    /// </summary>
    private class FilterControlContextMenuItem : MenuItem
    {
      public ResizableLabeledControl control;
      public int controlIndex = -1;
    }
    #endregion

    /// <summary>
    /// These delegates let the matching methods re-invoke themselves on the UI thread through
    /// Control.Invoke.
    /// </summary>
    private delegate void ApplyPreferencesDelegate(FilterControlPreferences prefs, bool isActive);
    private delegate void DataSourceStatusChangedDelegate(DataSource source);
    private delegate void SetFilterItemsDelegate(Filter.Fields field, object[] items, ControlItem selectedValue, bool updateExisting);
    public delegate void UpdateCurrentFilterDelegate();
  }
}
