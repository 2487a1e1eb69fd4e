using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;


namespace Meltavex.Applications.PacsViewer.AppCore.Options
{
  /// <summary>
  /// This class is used as the base class for most of the classes that are saved in the user preferences file
  /// </summary>
  public class PreferencesBase
  {
    /// <summary>
    /// The PreferencesBase constructor
    /// </summary>
    public PreferencesBase()
    {
      // Registration happens in the base constructor, before any derived field initialisers or
      // constructor body run. Every instance, including those created by XML deserialisation, is
      // registered.
      Meltavex.Pacs.PacsViewer.App.Instance.Preferences.RegisterPreferencesForChangedEvent(this);
      // InitializedByUser is true if the user changed the prefs in the Prefs Dialog and then accepted the changes
      InitializedByUser = true;

      // PreferencesCameFromDB will always be false for default values and then will be set to 
      // true when they are loaded from the DB.
      PreferencesCameFromDB = false;
    }

    /// <summary>
    /// The PreferencesBase constructor that takes a parameter to define if the Changed event should be fired
    /// The default is to fire the event. Note that the native PreferenceDialog depends on the use of 
    /// hidden controls to force the form to show up in the proper position which relies on firing the 
    /// the event here so typically it will not be desired to set this to false for the PreferencesDialog.
    /// </summary>
    /// <param name="fireChangedEvent">Define if the changed event should be fired when NeedToSave is set to true</param>
    public PreferencesBase(bool fireChangedEvent)
      :this()
    {
      // This runs after this(), so registration has already happened even when events are
      // suppressed.
      this.fireChangedEvent = fireChangedEvent;
    }

    /// <summary>
    /// The changed event in this class lets others know the 
    /// preferences changed so they can Save them if they want.
    /// </summary>
    public event System.EventHandler Changed;

    private bool needsSaving;
    private bool fireChangedEvent = true;

    /// <summary>
    /// This property will usually be set to true when the preferences change.
    /// This will in turn make the preferences be saved out to the Preferences.dat file
    /// </summary>
    public bool NeedsSaving
    {
      get
      {
        return needsSaving;
      }
      set
      {
        // Changed fires only on the false-to-true transition. Setting it to true again while it is
        // already true does not re-notify. A listener has to reset it to false to receive later
        // changes.
        if (needsSaving != value)
        {
          needsSaving = value;
          if (needsSaving == true)
          {
            if (fireChangedEvent == true)
            {
              // Notify people that preferences have changed and that they can
              // apply the changes if needed.
              if (this.Changed != null)
              {
                this.Changed(this, EventArgs.Empty);
              }
            }
          }
        }
      }
    }    

    // Note: Used property and not a field so I can do the Reflection
    // things like check for this variable's name.
    /// <summary>
    /// Property used to identify if user initialized defaults have been used
    /// </summary>
    public bool InitializedByUser { get; set; }
    public bool PreferencesCameFromDB { get; set; }

    /// <summary>
    /// Used to copy the values from the other preference class of the same type.
    /// Is usually implemented by the derived preference class and copies the fields 
    /// that are unique to that class.
    /// </summary>
    /// <param name="otherPrefs"></param>
    public virtual void CopyFields(PreferencesBase otherPrefs)
    {
      // Derived overrides are expected to call this base method so these two flags are copied
      // along with their own fields.
      InitializedByUser = otherPrefs.InitializedByUser;
      PreferencesCameFromDB = otherPrefs.PreferencesCameFromDB;
    }
  }

  /// <summary>
  /// The class used to record the last size and position that form was
  /// used so that it can be restored.
  /// </summary>
  public class DialogPreferences : PreferencesBase
  {
    /// <summary>
    /// Docking is stored in Location.X as one of these sentinel values, with Y set to 0.
    /// GetLocationDocked compares them with exact float equality. They must stay distinct from each
    /// other and from any real relative or absolute X a dialog could have. Changing one makes
    /// docking saved under the old value read back as DockStyle.None.
    /// </summary>
    private const float DialogDockStyleNone = 0;
    /// <summary>
    /// These differ only in the third decimal place. A float near 9876 has a step of about 0.001,
    /// so each literal rounds to its own distinct value. Adding a finer-grained sentinel here could
    /// collide with a neighbour.
    /// </summary>
    private const float DialogDockStyleLeft = -9876.54f;
    private const float DialogDockStyleRight = -9876.541f;
    private const float DialogDockStyleTop = -9876.542f;
    private const float DialogDockStyleBottom = -9876.543f;
    private const float DialogDockStyleFill = -9876.544f;


    public PointF Location = new PointF(0.8f, 0.1f);

    public Size Size = new Size(200, 400);

    /// <summary>
    /// -1 means no splitter is used, and -2 means the splitter is in its default position.
    /// </summary>
    public int SplitterLocation = -1; // -1 if no splitter is used or -2 if splitter is in default position

    public bool RelativeCoordinates = true;
    public bool StayVisible = false;

    /// <summary>
    /// Need a default constructor since we are serializing with XML...
    /// Used by xml serialization & reflection.
    /// </summary>
    public DialogPreferences()
    {
    }

    /// <summary>
    /// A constructor used for testing.
    /// </summary>
    /// <param name="initialSize"></param>
    /// <param name="initialPosition"></param>
    public DialogPreferences(Size? initialSize, Point? initialPosition)
    {
      if(initialSize.HasValue)
      {
        this.Size = initialSize.Value;
      }

      if(initialPosition.HasValue)
      {
        this.Location =  initialPosition.Value;
        // An explicit position is absolute screen space, not a fraction of a parent.
        this.RelativeCoordinates = false;
      }
    }

    /// <summary>
    /// This method sets the Location member of this class so that it can be saved.
    /// </summary>
    /// <param name="location">A point with screen coordinates that are absolute based on a combined screen space.</param>
    /// <param name="parentForm">The program's parent form</param>
    public void SetLocation(Point location, Form parentForm)
    {
      if (parentForm != null)
      {
        if (parentForm.DesktopBounds.Contains(location) == true)
        {
          // The value is stored as a fraction of the parent's client size, offset from the
          // parent's outer Location. For example, a parent at (100,50) with an 800x600 client area
          // and a point at (500,350) gives (0.5, 0.5). This is used only when the point lies
          // inside the parent's desktop bounds; otherwise the point is kept as absolute.
          this.Location.X = (float)(location.X - parentForm.Location.X) / (float)parentForm.ClientSize.Width;
          this.Location.Y = (float)(location.Y - parentForm.Location.Y) / (float)parentForm.ClientSize.Height;

          this.RelativeCoordinates = true;
          return;
        }
      }

      this.Location = location;
      this.RelativeCoordinates = false;
    }

    /// <summary>
    /// Used to confirm that the location of a form being loaded will be onscreen.  A default
    /// location is used if it is not.
    /// </summary>
    /// <param name="formToLoadSize">The expected size of the form being loaded</param>
    /// <param name="parentForm">The parent form</param>
    /// <returns></returns>
    public Point GetLocation(Size formToLoadSize, Form parentForm)
    {
      bool isOnscreen = false;
      // Relative coordinates cannot be resolved without a parent, so a fixed fallback position is
      // returned.
      if (parentForm == null && this.RelativeCoordinates == true)
      {
        return new Point(100, 100);
      }
      // Get Absolute coordinates to check if onscreen.
      float xPosition;
      float yPosition;
      if (this.RelativeCoordinates == true && parentForm != null)
      {
        // Base on the parent form if using a relative coordinates
        xPosition = (float)(parentForm.Location.X + this.Location.X * parentForm.ClientSize.Width);
        yPosition = (float)(parentForm.Location.Y + this.Location.Y * parentForm.ClientSize.Height);
      }
      else
      {
        // Absolute coordinates were saved...
        xPosition = (float)this.Location.X;
        yPosition = (float)this.Location.Y;
      }

      // A form counts as on-screen if some working area contains it with at least half its width
      // and height inside, and with its top no higher than one caption height above the area. If
      // no screen qualifies, it falls back to (100,100). Docking sentinel locations always fail
      // this test.
      int formHalfHeight = formToLoadSize.Height / 2;
      int formHalfWidth = formToLoadSize.Width / 2;
      foreach (Screen screenItem in Screen.AllScreens)
      {
        if ((screenItem.WorkingArea.Bottom - formHalfHeight) > yPosition &&
            screenItem.WorkingArea.Top < (yPosition + SystemInformation.CaptionHeight) &&
            (screenItem.WorkingArea.Left + formHalfWidth) < xPosition + formToLoadSize.Width &&
            screenItem.WorkingArea.Right - formHalfWidth > xPosition)
        {
          isOnscreen = true;
          break;
        }
      }
      if (isOnscreen == false)
      {
        xPosition = 100;
        yPosition = 100;
      }
      return new Point((Int32)xPosition, (Int32)yPosition);
    }

    public void SetLocationDocked(DockStyle dockStyle)
    {
      switch (dockStyle)
      {
        case DockStyle.Left:
          this.Location = new PointF(DialogDockStyleLeft, 0);
          break;
        case DockStyle.Right:
          this.Location = new PointF(DialogDockStyleRight, 0);
          break;
        case DockStyle.Top:
          this.Location = new PointF(DialogDockStyleTop, 0);
          break;
        case DockStyle.Bottom:
          this.Location = new PointF(DialogDockStyleBottom, 0);
          break;
        case DockStyle.Fill:
          this.Location = new PointF(DialogDockStyleFill, 0);
          break;
        default:
          this.Location = new PointF(DialogDockStyleNone, 0);
          break; 
      }
      // Sentinels are not fractions of the parent, so they must be flagged as absolute, or
      // GetLocation would scale them by the parent size.
      this.RelativeCoordinates = false;
    }

    public DockStyle GetLocationDocked()
    {
      DockStyle dockStyle = DockStyle.None;
      if(this.Location.X == DialogDockStyleLeft)
      {
        dockStyle = DockStyle.Left;
      }
      else if(this.Location.X == DialogDockStyleRight)
      {
        dockStyle = DockStyle.Right;
      }
      else if (this.Location.X == DialogDockStyleTop)
      {
        dockStyle = DockStyle.Top;
      }
      else if (this.Location.X == DialogDockStyleBottom)
      {
        dockStyle = DockStyle.Bottom;
      }
      else if (this.Location.X == DialogDockStyleFill)
      {
        dockStyle = DockStyle.Fill;
      }
      return dockStyle;
    }
  }

  /// <summary>
  /// A class used to store preferences of the StudyBrowserControl
  /// </summary>
  public class StudyBrowserControlPreferences : PreferencesBase
  {
    /// <summary>
    /// This is the single backing store for all the grid layout and sort properties below. It is
    /// passed by reference into the outgoing preferences, so the view and this object share the
    /// same instance.
    /// </summary>
    private readonly Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views.DataGridDisplayPreferences _gridPreferences = 
      new Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views.DataGridDisplayPreferences();

    /// <summary>
    /// The preference for the max number of studies to show in the StudySearchResults
    /// </summary>
    public int MaxStudies = 350;
    /// <summary>
    /// If the search should be done as soon as the current tab changes
    /// </summary>
    public bool AutoSearch = true;
    /// <summary>
    /// If the selected study in the StudySearchResults should be saved when going into the filter form.
    /// </summary>
    public bool KeepCurrentSelectionInFilterResults = true;
    /// <summary>
    /// If the StudyBrowser Tabs should be visible.
    /// </summary>
    public bool ShowDockingTabs = true;

    /// <summary>
    /// The UI size to use, max is 2. 0 and 1 are the scalings we had back in 8.3.
    /// </summary>
    public int UISize = 2;


    /// <summary>
    /// The child preference class for the FilterControl that is a part of the StudyBrowserControl
    /// </summary>
    public FilterControlPreferences FilterControlPreferences = new FilterControlPreferences();

    /// <summary>
    /// The child preference class for the StudyBrowser width and StudyStates settings
    /// </summary>
    public Meltavex.Applications.PacsViewer.StudyBrowserViewFilterPreferences StudyBrowserViewFilterPreferences =
      Meltavex.Applications.PacsViewer.StudyBrowserViewFilterPreferences.Instance;

    /// <summary>
    /// The child preference class for the StudySearchResults control width and ColumnDisplay settings.
    /// </summary>
    public ListControlPreferences StudyListControlPreferences = new ListControlPreferences();
    /// <summary>
    /// The child preference class for the RelatedStudySearchResults control width and ColumnDisplay settings.
    /// </summary>
    public ListControlPreferences RelatedStudyListControlPreferences = new ListControlPreferences();
    /// <summary>
    /// The child preference class for the SeriesList control width and ColumnDisplay settings.
    /// </summary>
    public ListControlPreferences SeriesListControlPreferences = new ListControlPreferences();
    /// <summary>
    /// The child preference class for the StudyInfoControl control width and ColumnDisplay settings.
    /// </summary>
    public StudyInfoControlPreferences StudyInfoControlPreferences = new StudyInfoControlPreferences();
    /// <summary>
    /// Used to hold onto the preferences for the location of the docking panels.
    /// This is used for backwards compatibility, but is no longer needed since
    /// we support the PreviousDisplayPreferences structure.  This has been replaced
    /// by the DockingPreferencesForPreviousDisplays, but is being kept around in 
    /// case we need to migrate anything.
    /// </summary>    
    public string DockingPreferences = null;

    /// <summary>
    /// A listing of docking states based on the monitors they were last used on.
    /// </summary>
    public string[] DockingPreferencesForPreviousDisplays
    {
      get
      {
        // Each entry is stored as "key~value". The key is made only of digits and minus signs, so
        // it never contains '~'.
        return _dockPrefsDisplayLookup.Select(keyPair => keyPair.Key + "~" + keyPair.Value).ToArray();
      }
      set
      {
        foreach (string displayState in value)
        {
          // An entry whose value itself contains '~' splits into more than two parts and is
          // dropped on load.
          string[] displayParts = displayState.Split('~');

          if (displayParts.Length == 2)
          {
            // Add throws on a duplicate key. This setter also never clears the dictionary first,
            // so assigning it twice with overlapping keys fails.
            _dockPrefsDisplayLookup.Add(displayParts[0], displayParts[1]);
          }
        }

      }
    }
    private readonly Dictionary<string, string> _dockPrefsDisplayLookup = new Dictionary<string, string>();

    /// <summary>
    /// The height of the StudyBrowserControl
    /// </summary>
    public int Height;
    /// <summary>
    /// The width of the StudyBrowserControl
    /// </summary>
    public int Width;

    /// <summary>
    /// Preferences for if the worklist tab should be shown in the StudyBrowser.
    /// </summary>
    public bool WorklistTabVisible = false;
    /// <summary>
    /// Preferences for if the teaching files tab should be shown in the StudyBrowser.
    /// </summary>
    public bool TeachingFilesTabVisible = false;
    /// <summary>
    /// Preferences for if the preliminary results tab should be shown in the StudyBrowser.
    /// </summary>
    public bool PreliminaryResultsTabVisible = false;
    /// <summary>
    /// The tab that was last open in the StudyBrowser.
    /// </summary>
    public int SelectedTab;

    /// <summary>
    /// Preference is used to tell teh StudyBrowser that
    /// stat studies should be shown on top when showing patient history.
    /// </summary>
    public bool ShowStatStudiesOnTopInPatientHistory;

    /// <summary>
    /// The position of the top of the StudyBrowser user control.
    /// </summary>
    public double Top { get; set; }
    
    /// <summary>
    /// The position of the left side of the StudyBrowser user control.
    /// </summary>
    public double Left { get; set; }

    /// <summary>
    /// The window state of the StudyBrowser user control. Kept as the WinForms state (same names and
    /// values as the WPF one, so the saved preferences read the same): the preferences then load
    /// where WPF is not installed (Mono).
    /// </summary>
    public FormWindowState WindowState { get; set; }
    
    /// <summary>
    /// The UI color set that is currently used by the StudyBrowser Browser
    /// </summary>
    public string UIColorSet;

    /// <summary>
    /// The column layout of the filtered studies grid.
    /// </summary>
    public Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo[] FilteredStudiesGridLayout { get { return _gridPreferences.FilteredStudiesGridLayout.ToArray(); } set
    {
      // Assigning a layout replaces the stored columns instead of appending to them. A null value
      // throws after the list has already been cleared.
      _gridPreferences.FilteredStudiesGridLayout.Clear();
      foreach (Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo column in value)
      {
        _gridPreferences.FilteredStudiesGridLayout.Add(column);
      }
    } }
    public Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting.SortingData FilteredStudiesFirstPriority 
    { 
      get
      {
        return _gridPreferences.FilteredStudiesFirstPriority;
      } 
      set
      {
        _gridPreferences.FilteredStudiesFirstPriority = value;
      }
    }
    public Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting.SortingData FilteredStudiesSecondPriority
    {
      get
      {
        return _gridPreferences.FilteredStudiesSecondPriority;
      }
      set
      {
        _gridPreferences.FilteredStudiesSecondPriority = value;
      }
    }


    public Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo[] PatientHistoryGridLayout { get { return _gridPreferences.PatientHistoryGridLayout.ToArray(); } set
    {
      _gridPreferences.PatientHistoryGridLayout.Clear();
      foreach (Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo column in value)
      {
        _gridPreferences.PatientHistoryGridLayout.Add(column);
      }
    }
    }
    public Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting.SortingData PatientHistoryFirstPriority
    {
      get
      {
        return _gridPreferences.PatientHistoryFirstPriority;
      }
      set
      {
        _gridPreferences.PatientHistoryFirstPriority = value;
      }
    }
    public Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting.SortingData PatientHistorySecondPriority
    {
      get
      {
        return _gridPreferences.PatientHistorySecondPriority;
      }
      set
      {
        _gridPreferences.PatientHistorySecondPriority = value;
      }
    }

    public Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo[] SeriesGridLayout { get { return _gridPreferences.SeriesGridLayout.ToArray(); } 
      set
      {
        _gridPreferences.SeriesGridLayout.Clear();
        foreach (Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo column in value)
        {
          _gridPreferences.SeriesGridLayout.Add(column);
        }
      }
    }
    public Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting.SortingData SeriesFirstPriority
    {
      get
      {
        return _gridPreferences.SeriesFirstPriority;
      }
      set
      {
        _gridPreferences.SeriesFirstPriority = value;
      }
    }
    public Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting.SortingData SeriesSecondPriority
    {
      get
      {
        return _gridPreferences.SeriesSecondPriority;
      }
      set
      {
        _gridPreferences.SeriesSecondPriority = value;
      }
    }

    /// <summary>
    /// Creates the message data structure for sending settings to the StudyBrowserView
    /// </summary>
    /// <returns></returns>
    public Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views.StudyBrowserViewPreferences ToStudyBrowserViewPreferences()
    {
      string displayKey = GenerateScreenConfigurationKey();
      string dockingPreferences = null;
      // Before schema 7, only the single DockingPreferences string existed, so it serves as the
      // fallback. From schema 7 on, a missing entry for the current monitor layout leaves docking
      // null rather than reusing another layout's state.
      if (StudyBrowserViewFilterPreferences.Schema < 7)
      {
        dockingPreferences = DockingPreferences;
      }

      // A per-display entry matching the current monitor arrangement always takes precedence over
      // the legacy single string.
      if (_dockPrefsDisplayLookup.ContainsKey(displayKey))
      {
        dockingPreferences = _dockPrefsDisplayLookup[displayKey];
      }

      Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views.StudyBrowserViewPreferences preferences = new Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views.StudyBrowserViewPreferences()
      {
        DockingPreferences = dockingPreferences,
        Height = Height,
        Width = Width,
        Left = Left,
        Top = Top,
        WindowState = WindowState,

        WorklistFilterTabVisible = WorklistTabVisible,
        TeachingFilesFilterTabVisible = TeachingFilesTabVisible,
        PreliminaryResultsTabVisible = PreliminaryResultsTabVisible,

        SelectedTab = SelectedTab,
        GridPreferences = _gridPreferences,
        MaxStudies = MaxStudies,
        ShowStatStudiesOnTopInPatientHistory = ShowStatStudiesOnTopInPatientHistory,

        AutoSearch = AutoSearch,
        KeepCurrentSelectionInFilterResults = KeepCurrentSelectionInFilterResults,
        ShowDockingTabs = ShowDockingTabs,

        UITheme = UIColorSet,
        UISize = UISize
      };

      // Before schema 6, the grid layout and sort orders existed only as the old ColumnState and
      // sort strings. They are converted here and sent instead of _gridPreferences. The converted
      // columns are also copied into _gridPreferences so the migrated layout is kept when the
      // preferences are saved. Sort priorities are not copied back; they land in _gridPreferences
      // only when UpdateGridSortOrder runs.
      if(StudyBrowserViewFilterPreferences.Schema < 6)
      {
        preferences.GridPreferences = MigratePreviousGridSettings();
        CopyGridValues(preferences.GridPreferences.FilteredStudiesGridLayout, _gridPreferences.FilteredStudiesGridLayout);
        CopyGridValues(preferences.GridPreferences.PatientHistoryGridLayout, _gridPreferences.PatientHistoryGridLayout);
        CopyGridValues(preferences.GridPreferences.SeriesGridLayout, _gridPreferences.SeriesGridLayout);
      }

      return preferences;
    }

    /// <summary>
    /// Builds a key that identifies the monitor arrangement. For each screen, ordered by left edge,
    /// the key is Bottom, Top, Left, Right concatenated with no separators. A single 1920x1080
    /// screen at the origin gives "1080001920". Because there are no separators, two different
    /// layouts could in principle produce the same key. Reordering the appended fields would orphan
    /// every stored entry.
    /// </summary>
    private static string GenerateScreenConfigurationKey()
    {
      StringBuilder configurationKey = new StringBuilder();

      foreach (Screen screenInfo in System.Windows.Forms.Screen.AllScreens.OrderBy(sc => sc.Bounds.X))
      {
        configurationKey.Append(screenInfo.Bounds.Bottom);
        configurationKey.Append(screenInfo.Bounds.Top);
        configurationKey.Append(screenInfo.Bounds.Left);
        configurationKey.Append(screenInfo.Bounds.Right);
      }

      return configurationKey.ToString();
    }

    /// <summary>
    /// Trasfers the old settings into the new display prefs.
    /// </summary>
    /// <returns></returns>
    private Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views.DataGridDisplayPreferences MigratePreviousGridSettings()
    {
      Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views.DataGridDisplayPreferences migratedSettings = 
        new Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views.DataGridDisplayPreferences();

      ConvertSortPriorities(migratedSettings);

      ConvertGrids(migratedSettings);

      return migratedSettings;
    }

    /// <summary>
    /// Converts the Study, Patient History and Series Grids.
    /// </summary>
    /// <param name="migratedSettings"></param>
    private void ConvertGrids(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views.DataGridDisplayPreferences migratedSettings)
    {
      ConvertStudyColumnData(migratedSettings.FilteredStudiesGridLayout , StudyListControlPreferences.ColumnState);
      ConvertStudyColumnData(migratedSettings.PatientHistoryGridLayout, RelatedStudyListControlPreferences.ColumnState);
      ConvertSeriesColumnData(migratedSettings.SeriesGridLayout, this.SeriesListControlPreferences.ColumnState);
    }

    /// <summary>
    /// Converts the old study column settings to the new ones, 
    /// Takes into account that the new system updated the ids for
    /// many of the fields.
    /// </summary>
    /// <param name="gridLayout"></param>
    /// <param name="columnState"></param>
    public static void ConvertStudyColumnData(List<Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo> gridLayout,
                                              Meltavex.Pacs.PacsViewer.StudyBrowser.Controls.ColumnState[] columnState)
    {
      // Columns are emitted in ColumnState.Index order. DisplayIndex comes from Position, which is
      // shifted by two to leave room for the two leading columns added below.
      IOrderedEnumerable<Meltavex.Pacs.PacsViewer.StudyBrowser.Controls.ColumnState> sortedColFound =
        columnState.OrderBy(col => col.Index);

      gridLayout.Clear();

      // The older version used to hide some of these columns, but control it by the column state.
      gridLayout.Add(new Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo()
      {
        DisplayIndex = 0,
        Visible = true,
        Width = 50
      });

      gridLayout.Add(new Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo()
      {
        DisplayIndex = 1,
        Visible = true,
        Width = 50
      });

      foreach (Meltavex.Pacs.PacsViewer.StudyBrowser.Controls.ColumnState col in sortedColFound)
      {
        gridLayout.Add(new Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo()
        {
          DisplayIndex = ConvertStudyPosition(col.Position),
          Visible = col.Visible,
          Width = col.Width
        });
      }

      // Two trailing columns are added at fixed display indexes 40 and 41, hidden, with width 130.
      // Old positions plus two must stay below 40 to avoid sharing an index with these.
      gridLayout.Add(new Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo()
      {
        DisplayIndex = 40,
        Visible = false,
        Width = 130
      });

      gridLayout.Add(new Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo()
      {
        DisplayIndex = 41,
        Visible = false,
        Width = 130
      });
    }

    private static int ConvertStudyPosition(int position)
    {
      // An old position of 0 becomes display index 2, after the two fixed leading columns.
      return position + 2;
    }

    public static void ConvertSeriesColumnData(List<Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo> gridLayout,
                                              Meltavex.Pacs.PacsViewer.StudyBrowser.Controls.ColumnState[] columnState)
    {
      // Series columns keep their old Position unchanged, because the series grid has no extra
      // fixed columns.
      IOrderedEnumerable<Meltavex.Pacs.PacsViewer.StudyBrowser.Controls.ColumnState> sortedColFound =
        columnState.OrderBy(col => col.Index);

      gridLayout.Clear();
      
      foreach (Meltavex.Pacs.PacsViewer.StudyBrowser.Controls.ColumnState col in sortedColFound)
      {
        gridLayout.Add(new Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo()
        {
          DisplayIndex = col.Position,
          Visible = col.Visible,
          Width = col.Width
        });
      }
    }

    /// <summary>
    /// Changes from the old sort format to the new one.
    /// </summary>
    /// <param name="migratedSettings"></param>
    private void ConvertSortPriorities(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views.DataGridDisplayPreferences migratedSettings)
    {
      migratedSettings.FilteredStudiesFirstPriority = ConvertStudySortString(StudyListControlPreferences.SortString);
      migratedSettings.FilteredStudiesSecondPriority = ConvertStudySortString(StudyListControlPreferences.SortStringSecondary);

      migratedSettings.PatientHistoryFirstPriority = ConvertStudySortString(RelatedStudyListControlPreferences.SortString);
      migratedSettings.PatientHistorySecondPriority = ConvertStudySortString(RelatedStudyListControlPreferences.SortStringSecondary);

      migratedSettings.SeriesFirstPriority = ConvertSeriesSortString(SeriesListControlPreferences.SortString);
      migratedSettings.SeriesSecondPriority = ConvertSeriesSortString(SeriesListControlPreferences.SortStringSecondary);
    }

    public static Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting.SortingData ConvertStudySortString(string sortString)
    {
      Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting.SortingData sorting = 
        new Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting.SortingData();

      // A sort string has the form "<column> <direction>", for example "Study_Date DESC". Split
      // always yields at least one element, so the first check always passes. A null sortString
      // throws here.
      String[] sortStringParams = sortString.Split(' ');
      if (sortStringParams.Length >= 1)
      {
        sorting.SortColumn = ConvertStudySortColumnName(sortStringParams[0]);
      }
      if (sortStringParams.Length >= 2)
      {
        // Any direction word other than "ASC", compared case-insensitively, is treated as
        // descending. An empty string counts as descending too. A string with only a column name
        // leaves Direction at its default.
        sorting.Direction = String.Compare(sortStringParams[1], "ASC", StringComparison.OrdinalIgnoreCase) == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending;
      }

      return sorting;
    }


    /// <summary>
    /// Converts from the old string names to the new ones.
    /// </summary>
    /// <param name="columnName"></param>
    /// <returns></returns>
    private static string ConvertStudySortColumnName(String columnName)
    {
      // Names not listed here map to an empty string. The resulting SortingData therefore names no
      // column.
      string retVal = String.Empty;
      switch (columnName)
      {
        // Have to map the old to the new in areas where the designer put in a new one.
        // From DB field to Model Field names.
        case "Patient_ID":
          retVal = "PatientId";
          break;
        case "Priority":
          retVal = "Priority";
          break;
        case "Last_Name":
          retVal = "LastName";
          break;
        case "First_Name":
          retVal = "FirstName";
          break;
        case "Birth_Date":
          retVal = "BirthDate";
          break;
        case "Study_Date":
          retVal = "StudyDate";
          break;
        case "Custom_1":
          retVal = "Custom1";
          break;
        case "Gender":
          retVal = "Gender";
          break;
        case "Modality":
          retVal = "Modality";
          break;
        case "Anatomical_Area":
          retVal = "StudyDescription";
          break;
        case "Status":
          retVal = "Status";
          break;
        case "Image_Count":
          retVal = "ImageCount";
          break;
        case "Accession":
          retVal = "Accession";
          break;
        case "Report":
          retVal = "Report";
          break;
        case "Patient_Group":
          retVal = "PatientGroup";
          break;
        case "Data_Source":
          retVal = "Datasource";
          break;
        case "Current_User":
          retVal = "CurrentUser";
          break;
        case "Assigned_To":
          retVal = "AssignedTo";
          break;
        case "Assigned_To_Date":
          retVal = "AssignedToDate";
          break;
        case "Custom_2":
          retVal = "Custom2";
          break;
        case "Custom_3":
          retVal = "Custom3";
          break;
        case "Facility":
          retVal = "Facility";
          break;
        case "Has_Critical_Findings":
          retVal = "CriticalFindings";
          break;
        case "Has_Key_Images":
          retVal = "KeyImages";
          break;
        case "Institution":
          retVal = "InstitutionName";
          break;
        case "Teaching_File":
          retVal = "TeachingFile";
          break;
        case "Study_Of_Interest":
          retVal = "StudyOfInterest";
          break;
        case "Procedure_Status":
          retVal = "ProcedureStatus";
          break;
        case "Radiologist":
          retVal = "Radiologist";
          break;
        case "Referring_Physician":
          retVal = "ReferringPhysician";
          break;
        // The old name "FieldName" maps to "SiteCode". This is the mapping as written, not a typo
        // to correct.
        case "FieldName":
          retVal = "SiteCode";
          break;
        case "Study_UID":
          retVal = "StudyUID";
          break;
        case "Organ_System":
          retVal = "OrganSystem";
          break;
        case "Anatomic_Location":
          retVal = "AnatomicLocation";
          break;
        case "Pathologic_Category":
          retVal = "PathologicCategory";
          break;
        case "Pathologic_Entity":
          retVal = "PathologicEntity";
          break;
        case "Quality":
          retVal = "Quality";
          break;
        case "Difficulty":
          retVal = "Difficulty";
          break;
      }
      return retVal;
    }

    public static Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting.SortingData ConvertSeriesSortString(string sortString)
    {
      Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting.SortingData sorting =
        new Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting.SortingData();

      String[] sortStringParams = sortString.Split(' ');
      if (sortStringParams.Length >= 1)
      {
        sorting.SortColumn = ConvertSeriesSortColumnName(sortStringParams[0]);
      }
      if (sortStringParams.Length >= 2)
      {
        sorting.Direction = String.Compare(sortStringParams[1], "ASC", StringComparison.OrdinalIgnoreCase) == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending;
      }

      return sorting;
    }


    /// <summary>
    /// Converts from the old string names to the new ones.
    /// </summary>
    /// <param name="columnName"></param>
    /// <returns></returns>
    private static string ConvertSeriesSortColumnName(String columnName)
    {
      // Unrecognised series column names map to an empty string.
      string retVal = string.Empty;
      switch (columnName)
      {
        // Have to map the old to the new in areas where the designer put in a new one.
        // From DB field to Model Field names.
        case "SeriesNumber":
          retVal = "SeriesID";
          break;
        case "SeriesDescription":
          retVal = "Description";
          break;
        case "Modality":
          retVal = "Modality";
          break;
        case "ModifiedDate":
          retVal = "ModifiedDate";
          break;
        case "SeriesInstanceUID":
          retVal = "SeriesUID";
          break;
        case "StudyInstanceUID":
          retVal = "StudyUID";
          break;
        case "HasCriticalFindings":
          retVal = "CriticalFindings";
          break;
        case "NumberOfFiles":
          retVal = "ImageCount";
          break;
      }
      return retVal;
    }


    /// <summary>
    /// Populates the values from the new settings.
    /// </summary>
    /// <param name="preferences"></param>
    public void FromStudyBrowserViewPreferences(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views.StudyBrowserViewPreferences preferences)
    {
      string displayKey = GenerateScreenConfigurationKey();

      // Records the docking state under the current monitor arrangement. It also updates the
      // legacy single string, so an older schema reader still sees the latest state.
      _dockPrefsDisplayLookup[displayKey] = preferences.DockingPreferences;

      this.DockingPreferences = preferences.DockingPreferences;
      this.Height = preferences.Height;
      this.Width = preferences.Width;
      this.Left = preferences.Left;
      this.Top = preferences.Top;
      this.WindowState = preferences.WindowState;
    }

    /// <summary>
    /// Updates the column layout for the specified grid when the grid changes.
    /// </summary>
    /// <param name="layoutChangeMessage"></param>
    public void UpdateGridLayout(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.DataGrid.GridLayoutChangeMessage layoutChangeMessage)
    {
      // Grid types other than these three are ignored.
      switch (layoutChangeMessage.DataGridType)
      {
        case Meltavex.Pacs.StudyBrowserView.Models.DataGrids.DataGridTypeEnum.FilteredStudiesGrid:
          CopyGridValues(layoutChangeMessage.ColumnLayout, _gridPreferences.FilteredStudiesGridLayout);
          break;

        case Meltavex.Pacs.StudyBrowserView.Models.DataGrids.DataGridTypeEnum.PatientHistoryDialogRelatedStudiesGrid:
          CopyGridValues(layoutChangeMessage.ColumnLayout, _gridPreferences.PatientHistoryGridLayout);
          break;

        case Meltavex.Pacs.StudyBrowserView.Models.DataGrids.DataGridTypeEnum.SeriesView:
          CopyGridValues(layoutChangeMessage.ColumnLayout, _gridPreferences.SeriesGridLayout);
          break;
      }
    }

    /// <summary>
    /// Updates the sort orders for the specified grid when the user changes them.
    /// </summary>
    /// <param name="sortOrderMessage"></param>
    public void UpdateGridSortOrder(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.DataGrid.GridSortOrderMessage sortOrderMessage)
    {
      switch (sortOrderMessage.DataGridType)
      {
        case Meltavex.Pacs.StudyBrowserView.Models.DataGrids.DataGridTypeEnum.FilteredStudiesGrid:
          _gridPreferences.FilteredStudiesFirstPriority = sortOrderMessage.FirstPriority;
          _gridPreferences.FilteredStudiesSecondPriority = sortOrderMessage.SecondPriority;
          break;
        case Meltavex.Pacs.StudyBrowserView.Models.DataGrids.DataGridTypeEnum.PatientHistoryDialogRelatedStudiesGrid:
          _gridPreferences.PatientHistoryFirstPriority = sortOrderMessage.FirstPriority;
          _gridPreferences.PatientHistorySecondPriority = sortOrderMessage.SecondPriority;
          break;
        case Meltavex.Pacs.StudyBrowserView.Models.DataGrids.DataGridTypeEnum.SeriesView:
          _gridPreferences.SeriesFirstPriority = sortOrderMessage.FirstPriority;
          _gridPreferences.SeriesSecondPriority = sortOrderMessage.SecondPriority;
          break;
      }
    }

    /// <summary>
    /// Copies the grid settings.
    /// </summary>
    /// <param name="sourceLayout"></param>
    /// <param name="gridInfo"></param>
    private void CopyGridValues(List<Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo> sourceLayout, 
      List<Meltavex.Pacs.StudyBrowserView.Models.DataGrids.ColumnInfo> gridInfo)
    {
      // The destination list is cleared before the source is added. If both arguments are the same
      // list, it ends up empty. The ColumnInfo objects are shared by reference, not cloned.
      gridInfo.Clear();
      gridInfo.AddRange(sourceLayout);
    }
  }

  public class ToolbarButtonPreference
  {
    public ToolbarButtonPreference()
    {

    }
    public String Name;
    public Boolean BeginGroup;

    public ToolbarButtonPreference[] SubItems;
  }

  public class FloatingToolbarPreference
  {
    public FloatingToolbarPreference()
    {
    }
    public String Name;
    public Boolean Visible;
    public Point Location = Point.Empty;
    public Size Size = Size.Empty;
  }
}
