/*
 * Holds hanging-protocol preferences: body-part protocol settings, modality and anatomical-area
 * aliases, favorite views, a pool of protocol displays, hanging protocols and per-modality
 * favorites, plus monitor and layout options. The hashtable-backed data is exposed as arrays that
 * are built fresh on each get, and each array setter rebuilds its table from scratch, so callers
 * exchange copies rather than the live tables. The display pool, the protocol lists and the
 * favorites dictionary are created empty on first read, so their getters do not return null.
 * Assigning DisplaysPool converts each display set's old single-attribute series filter into
 * filter operations. EnumSettings passes the body-part settings to a callback, then empties them
 * along with the anatomical-area aliases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.HangingProtocolStudyPresenter;
using Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete;
using Meltavex.Applications.PacsViewer;

#pragma warning disable 1591

namespace Meltavex.Applications.PacsViewer.AppCore.Options
{
    /// <summary>
    /// Handles the hanging protocols and modalities.
    /// </summary>
    public class HangingProtocolPreferences : PreferencesBase
    {
        /// <summary>
        /// Maps each BodyPart to its StudyHangingProtocol, so a body part can appear only once.
        /// </summary>
        private Hashtable _settings = new Hashtable(2);
        /// <summary>
        /// Both alias tables map an alias string to its real name.
        /// </summary>
        private Hashtable _modalityAliases = new Hashtable(10);
        private Hashtable _anatomicalAreaAliases = new Hashtable(10);
        private ArrayList _favoriteViews = new ArrayList();
        private List<HangingProtocol> _hangingProtocols;
        private SerializableDictionary<string, List<HangingProtocolDisplay>> _modalityFavorites;

        private int[] _monitors = { 0 };

        private bool _newStudiesOnLeft = true;
        public Size _favoriteViewsFormSize = new Size(440, 414);

        public HangingProtocolPreferences()
        {

        }

        #region Properties

        public int[] Monitors
        {
            set { _monitors = value; }
            get { return _monitors; }
        }

        public bool NewStudiesOnLeft
        {
            set { _newStudiesOnLeft = value; }
            get { return _newStudiesOnLeft; }
        }

        public Size FavoriteViewsFormSize
        {
            get { return _favoriteViewsFormSize; }
            set { _favoriteViewsFormSize = value; }
        }
        #endregion
        public Setting[] BodyPartSettings
        {
            get
            {
                // Copies the entries into a list so they can be sorted by Setting's own ordering,
                // because the hashtable keeps no order.
                ArrayList settings = new ArrayList(_settings.Count);

                IDictionaryEnumerator enumerator = _settings.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    settings.Add(new Setting((BodyPart)enumerator.Key, (StudyHangingProtocol)enumerator.Value));
                }

                settings.Sort();

                // The result has exactly one entry per body part, in sorted order.
                Setting[] bodyPartSettings = new Setting[_settings.Count];

                for (int i = 0; i < bodyPartSettings.Length; i++)
                {
                    bodyPartSettings[i] = (Setting)settings[i];
                }

                return bodyPartSettings;
            }
            set
            {
                // Replaces rather than merges, so body parts missing from the array are dropped.
                // Hashtable.Add throws ArgumentException if two settings share a body part.
                _settings = new Hashtable(value.Length);

                foreach (Setting setting in value)
                {
                    _settings.Add(setting.bodyPart, setting.studyProtocol);
                }
            }
        }



        public Alias[] ModalityAliases
        {
            get
            {
                // The returned aliases follow the hashtable's enumeration order and are not
                // sorted.
                Alias[] aliases = new Alias[_modalityAliases.Count];

                IDictionaryEnumerator enumerator = _modalityAliases.GetEnumerator();

                for (int i = 0; i < aliases.Length && enumerator.MoveNext(); i++)
                {
                    aliases[i] = new Alias((string)enumerator.Key, (string)enumerator.Value);
                }

                return aliases;
            }
            set
            {
                // Uses the indexer, so a repeated alias keeps the realName of its last entry: two
                // entries for alias "MR" leave only the second.
                _modalityAliases = new Hashtable(value.Length);

                foreach (Alias alias in value)
                {
                    _modalityAliases[alias.alias] = alias.realName;
                }
            }
        }

        public Alias[] AnatomicalAreaAliases
        {
            get
            {
                Alias[] aliases = new Alias[_anatomicalAreaAliases.Count];

                IDictionaryEnumerator enumerator = _anatomicalAreaAliases.GetEnumerator();

                for (int i = 0; i < aliases.Length && enumerator.MoveNext(); i++)
                {
                    aliases[i] = new Alias((string)enumerator.Key, (string)enumerator.Value);
                }

                return aliases;
            }
            set
            {
                // Follows the same rules as ModalityAliases: the table is rebuilt, and the last
                // duplicate alias wins.
                _anatomicalAreaAliases = new Hashtable(value.Length);

                foreach (Alias alias in value)
                {
                    _anatomicalAreaAliases[alias.alias] = alias.realName;
                }
            }
        }


        public FavoriteView[] FavoriteViews
        {
            get
            {
                // Returns a new array, so changing it leaves the stored list alone; each element
                // is cast back from the untyped ArrayList.
                FavoriteView[] views = new FavoriteView[_favoriteViews.Count];

                for (int i = 0; i < views.Length; i++)
                {
                    views[i] = (FavoriteView)_favoriteViews[i];
                }

                return views;
            }
            set
            {
                // A null array simply leaves the list empty.
                _favoriteViews.Clear();

                if (value != null)
                {
                    foreach (FavoriteView view in value)
                    {
                        _favoriteViews.Add(view);
                    }
                }
            }
        }

        HangingProtocolDisplay[] _displaysPool;

        public HangingProtocolDisplay[] DisplaysPool
        {
            get
            {
                // Created lazily, so readers get an empty array instead of null, even after null
                // was assigned.
                if (_displaysPool == null)
                {
                    _displaysPool = new HangingProtocolDisplay[0];
                }

                return _displaysPool;
            }
            set
            {
                _displaysPool = value;

                // Conversion runs only here, once for every display set of every display in the
                // new pool; display sets added to these objects later are not converted.
                if (_displaysPool != null)
                {
                    foreach(HangingProtocolDisplay pool in _displaysPool)
                    {
                        foreach(DisplaySet ds in pool.DisplaySetsSequence)
                        {
                            UpdateFiltersToNewFormat(ds);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves a display set's old filter, an attribute tag plus a list of values in
        /// SeriesFilter, into FilterOperations. Only Series Description and Series Number are
        /// translated. For every tag, the old filter is then cleared and its attribute set to 0, so
        /// a filter on any other tag is discarded. Because the attribute is 0 afterwards, a second
        /// call adds nothing.
        /// </summary>
        private void UpdateFiltersToNewFormat(DisplaySet ds)
        {
            // (0008,103E) Series Description, (0020,0011) Series Number
            if ((ds.SeriesFilterAttribute == 0x0008103Eu) || (ds.SeriesFilterAttribute == 0x00200011u))
            {
                // Each value becomes its own MemberOf operation. For example, the values "AX" and
                // "COR" on Series Description become two operations.
                foreach (string val in ds.SeriesFilter)
                {
                    FilterOperation f = new FilterOperation();
                    f.SelectorAttribute = new SelectorAttribute();
                    f.SelectorAttribute.Attribute = ds.SeriesFilterAttribute;
                    // The value representation is looked up in the shared dictionary for the
                    // filter's tag.
                    f.SelectorAttribute.AttributeVR = VRDictionary.Vr(ds.SeriesFilterAttribute);
                    f.SelectorAttribute.Values.Add(val);
                    f.Operator = FilterByOperator.MemberOf;
                    ds.FilterOperations.Add(f);
                }
            }
            ds.SeriesFilter.Clear();
            ds.SeriesFilterAttribute = 0;
        }

        /// <summary>
        /// A single dictionary instance is shared by all preference objects.
        /// </summary>
        private static VrDictionary VRDictionary = new VrDictionary();

        /// <summary>
        /// Backs the obsolete HpList; nothing here copies it into or out of HangingProtocols.
        /// </summary>
        HangingProtocol[] _hpList;

        [Obsolete("Use HangingProtocols property.")]
        public HangingProtocol[] HpList
        {
            get
            {
                if (_hpList == null)
                {
                    _hpList = new HangingProtocol[0];
                }

                return _hpList;
            }
            set
            {
                _hpList = value;
            }
        }

        public List<HangingProtocol> HangingProtocols
        {
            get
            {
                // Created on first read, and the live list is returned, so callers can add
                // protocols to it directly.
                if (_hangingProtocols == null)
                {
                    _hangingProtocols = new List<HangingProtocol>();
                }

                return _hangingProtocols;
            }
            set
            {
                _hangingProtocols = value;
            }
        }

        public SerializableDictionary<string, List<HangingProtocolDisplay>> ModalityFavorites
        {
            get
            {
                // Created on first read; the live dictionary is returned, so changes made through
                // it are kept.
                if (_modalityFavorites == null)
                {
                    _modalityFavorites = new SerializableDictionary<string, List<HangingProtocolDisplay>>();
                }
                return _modalityFavorites;
            }
            set
            {
                _modalityFavorites = value;
            }
        }

        /// <summary>
        /// Backs the obsolete ModalityFavoritesList, independent of ModalityFavorites.
        /// </summary>
        GuidArrayHolder[] _modalityFavoritesList;
        [Obsolete("Use ModalityFavorites property.")]
        public GuidArrayHolder[] ModalityFavoritesList
        {
            get
            {
                if (_modalityFavoritesList == null)
                {
                    _modalityFavoritesList = new GuidArrayHolder[0];
                }
                return _modalityFavoritesList;
            }
            set
            {
                _modalityFavoritesList = value;
            }
        }
        
        public DialogPreferences  HPEditFormPrefs { get; set; }

        public DialogPreferences HPDisplaySetEditFormPrefs { get; set; }
        
        public delegate bool EnumSettingsCallback(Setting setting);

        /// <summary>
        /// Passes each body part setting to the callback, then clears the settings
        /// and the anatomical area aliases.
        /// </summary>
        /// <param name="callback">Called for each setting; returning false stops the enumeration.</param>
        public void EnumSettings(EnumSettingsCallback callback)
        {
            // A null callback is rejected before anything is cleared.
            if (callback == null)
            {
                throw new ArgumentNullException(Strings.R_HangingProtocolPreferences0003);
            }

            // Settings are visited in hashtable order, not in the sorted order that
            // BodyPartSettings returns.
            IDictionaryEnumerator enumerator = _settings.GetEnumerator();

            while (enumerator.MoveNext())
            {
                if (!callback(new Setting((BodyPart)enumerator.Key, (StudyHangingProtocol)enumerator.Value)))
                {
                    break;
                }
            }

            // Clearing runs even when the callback stopped early, so settings the callback never
            // saw are dropped too.
            _settings.Clear();
            _anatomicalAreaAliases.Clear();
        }
    }
}
