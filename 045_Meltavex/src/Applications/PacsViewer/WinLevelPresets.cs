/*
 * Keeps one set of window/level presets per modality abbreviation in a hashtable, and fills in
 * built-in defaults for MR, XA, CT, CR and SC whenever they are absent. Each Presets entry holds
 * parallel arrays of menu names, window values and level values, indexed by preset slot. Both the
 * constructor and the Preferences setter finish with AddDefaultPresets. As a result, entries the
 * caller supplies replace the defaults for their modality, while any missing defaults come back.
 * Lookup, single-entry replacement and cloning all work on that same table.
 */
namespace Meltavex.Applications.PacsViewer
{
using System.Collections;
using System.Xml.Serialization;
using Meltavex.Pacs.PacsViewer;

/// <summary>
/// Summary description for WinLevelPresets.
/// </summary>
public class WinLevelPresets
{
    /// <summary>
    /// Keyed by modality abbreviation string, with a Presets object as each value; the Hashtable
    /// indexer yields null for an absent key, which AddDefaultPresets relies on.
    /// </summary>
    private Hashtable modalityWinLevelPresets = new Hashtable( 20, 1 );

    /// <summary>Initializes constructor for window level presets</summary>
    public WinLevelPresets()
    {
        // Starts the table with the built-in defaults only.
        AddDefaultPresets();
    }

    /// <summary>
    /// Provides an array of user preferences
    /// </summary>
    public Presets[] Preferences
    {
        get
        {
            // The array follows the hashtable's enumeration order, which is not the order in which
            // entries were added.
            IDictionaryEnumerator dictEnum = modalityWinLevelPresets.GetEnumerator();
            Presets[] array = new Presets[ modalityWinLevelPresets.Count ];

            int i = 0;
            while ( dictEnum.MoveNext() )
            {
                array[ i++ ] = (Presets)dictEnum.Value;
            }

            return array;
        }

        set
        {
            // Replaces the whole table, so entries missing from the new array are dropped before
            // the defaults are re-added below; the value must not be null.
            modalityWinLevelPresets.Clear();

            foreach ( Presets preset in value )
            {
                // A Hashtable key cannot be null, so presets without a modality are skipped; when
                // two presets share a modality, the later one wins.
                if ( preset.Modality != null )
                {
                    modalityWinLevelPresets[ preset.Modality ] = preset;
                }
            }

            // Runs after the copy so that the given presets take priority over the defaults; e.g.
            // a CT entry in the value keeps its own numbers, while an array lacking MR gets MR
            // back at 346/260.
            AddDefaultPresets();
        }
    }

    /// <summary>
    /// Utility method to look up window/level presets for the given Modality.  If
    /// the given Modality does not have presets, it returns null.
    /// </summary>
    /// <param name="modality">DICOM modality</param>
    /// <returns>Window/level presets for the given Modality</returns>
    public Presets LookupPresetsByModality( string modality ) 
    {
        Presets modalityPresets = null;

        // A null modality makes ContainsKey throw, so callers must pass a non-null abbreviation.
        if ( modalityWinLevelPresets.ContainsKey( modality ) )
        {
            modalityPresets = (Presets)modalityWinLevelPresets[ modality ];
        }

        return modalityPresets;
    }

    /// <summary>
    /// Sets the window level presets class
    /// </summary>
    public void SetPresets( Presets p )
    {
        // Check permission to change this value.
        App.Instance.Authorize(Meltavex.PACS.Services.NovaPacsPermission.WinLevelSettings);

        // Replaces any existing entry for the same modality, and only runs once the authorization
        // call has returned.
        modalityWinLevelPresets[ p.Modality ] = p;
    }

    /// <summary>
    /// Clones the current object's values
    /// </summary>
    /// <returns>Returns a new instance of WinLevelPresets</returns>
    public WinLevelPresets Clone() 
    {
        // The new object starts with the defaults from its constructor; the setter then clears
        // them and refills the table from this instance's entries plus any missing defaults.
        return new WinLevelPresets{ Preferences = this.Preferences };
    }


	/// <summary> 
    /// Add default presets for the modalities which need them.
    /// </summary> 
    private void AddDefaultPresets()
    {
        // Each default is added only when its key is missing, so an entry that is already present
        // is never overwritten.
        if ( modalityWinLevelPresets["MR"] == null )
        {
            modalityWinLevelPresets["MR"] = new Presets( "MR", 346, 260 );
        }

        if ( modalityWinLevelPresets["XA"] == null )
        {
            modalityWinLevelPresets["XA"] = new Presets( "XA", 1521, 2914 );
        }

        if ( modalityWinLevelPresets["CT"] == null )
        {
            // Starts with 500/500 in all 12 slots and then overwrites the first five, so slots 5
            // to 11 keep 500/500 and their generic names.
            Presets ctPresets = new Presets( "CT", 500, 500 );
            ctPresets.MenuItemNames[0]  = Strings.WinLevelPresets_Brain;
            ctPresets.Windows[0] = 150;
            ctPresets.Levels[0]  = 30;

            ctPresets.MenuItemNames[1]  = Strings.WinLevelPresets_Brain2;
            ctPresets.Windows[1] = 60;
            ctPresets.Levels[1]  = 41;

            ctPresets.MenuItemNames[2]  = Strings.WinLevelPresets_Bone;
            ctPresets.Windows[2] = 2000;
            ctPresets.Levels[2]  = 300;

            ctPresets.MenuItemNames[3]  = Strings.WinLevelPresets_Lung;
            ctPresets.Windows[3] = 1500;
            ctPresets.Levels[3]  = -500;

            ctPresets.MenuItemNames[4]  = Strings.WinLevelPresets_Soft_Tissue;
            ctPresets.Windows[4] = 300;
            ctPresets.Levels[4]  = 30;

            modalityWinLevelPresets["CT"] = ctPresets;
        }

        if ( modalityWinLevelPresets["CR"] == null )
        {
            // Same pattern: only slots 0 and 1 get named values, and the other ten stay at
            // 500/500.
            Presets crPresets = new Presets( "CR", 500, 500 );
            crPresets.MenuItemNames[0]  = Strings.WinLevelPresets_Bone;
            crPresets.Windows[0] = 460;
            crPresets.Levels[0]  = 481;

            crPresets.MenuItemNames[1]  = Strings.WinLevelPresets_Lung;
            crPresets.Windows[1] = 1230;
            crPresets.Levels[1]  = 760;

            modalityWinLevelPresets["CR"] = crPresets;
        }


        if ( modalityWinLevelPresets["SC"] == null )
        {
            Presets scPresets = new Presets( "SC", 500, 500 );
            scPresets.MenuItemNames[0]  = Strings.WinLevelPresets_Digitized;
            scPresets.Windows[0] = 1521;
            scPresets.Levels[0]  = 2914;
            
            scPresets.MenuItemNames[1]  = Strings.WinLevelPresets_Frame_Grabbed;
            scPresets.Windows[1] = 127;
            scPresets.Levels[1]  = 122;

            modalityWinLevelPresets["SC"] = scPresets;
        }
   }

    /// <summary> Inner class </summary>
    /// <remarks>Can't make this one a GenericDataType because of the arrays this class holds.</remarks>
    public class Presets
    {
        /// <summary>
        /// The three arrays are parallel, so slot i of each belongs to the same menu entry of this
        /// modality.
        /// </summary>
        private string   modality;
        private string[] menuItemNames;
        private int[]    windows;
        private int[]    levels;

        /// <summary>
        /// Leaves every field null, so the arrays must be assigned before any slot is read.
        /// </summary>
        public Presets() {}

        public Presets( string modality, int window, int level )
        {
            int i = 0;
            // Twelve slots per modality; the form's preset drop-down offers indices 0 to 11 into
            // these arrays.
            int num = 12;

            this.modality = modality;
            this.menuItemNames = new string[num];
            this.windows = new int[num];
            this.levels  = new int[num];

            for ( i = 0; i < num; i++ )
            {
                // Names come from the resources StudyForm_WLPreset1 through StudyForm_WLPreset12,
                // and every window and level takes the same value; e.g. ("MR", 346, 260) gives
                // twelve slots of 346/260.
                menuItemNames[i] = Strings.ResourceManager.GetString( "StudyForm_WLPreset" + (i + 1) );

                this.windows[i]  = window;
                this.levels[i]   = level;
            }
        }

        public Presets( string modality, string[] menuItemNames, int[] windows, int[] levels )
        {
            this.modality      = modality;
            // Stores the given arrays themselves rather than copies, so later changes to those
            // arrays show up in this object.
            this.menuItemNames = menuItemNames;
            this.windows       = windows;
            this.levels        = levels;
        }

        public string Modality
        {
            get { return modality; }
            set { modality = value; }   
        }

        public string[] MenuItemNames
        {
            get { return menuItemNames; }
            set { menuItemNames = value; }         
        }

        public int[] Windows
        {
            get { return windows; }
            set { windows = value; }                
        }

        public int[] Levels
        {
            get { return levels; }
            set { levels = value; }
        }
    }
}

}
