/*
 * Keeps the keyboard bindings of the study form and the study browser, each as a pair of maps: a
 * hashtable from Keys to item name for lookup by key, and a dictionary from item name to Keys for
 * listing and editing. Both constructors load the built-in defaults, and CopyFields copies all
 * four maps from another instance. The StudyFormKeys and StudyBrowserShortcuts arrays carry the
 * bindings as KeysMap and ShortcutMap entries whose keys are held as text. Their setters reset to
 * the defaults first, then apply each entry. Removing a binding keeps the item with Keys.None
 * rather than deleting it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.Applications.PacsViewer;
#pragma warning disable 1591

namespace Meltavex.Applications.PacsViewer.AppCore.Options
{
    public class KeyboardPreferences : PreferencesBase
    {
        /// <summary>
        /// The key-to-item maps are untyped hashtables, so looking up an unbound key yields null.
        /// </summary>
        private Hashtable _studyFormKeyToItemMap = new Hashtable(500);
        private Hashtable _studyBrowserKeyToItemMap = new Hashtable(500);
        /// <summary>
        /// The item-to-key maps keep every item that was ever bound, including those reset to
        /// Keys.None.
        /// </summary>
        private Dictionary<string, Keys> _studyFormItemToKeyMap = new Dictionary<string, Keys>();
        private Dictionary<string, Keys> _studyBrowserItemToKeyMap = new Dictionary<string, Keys>();

        /// <summary>
        /// Pairs an item name with a Keys value whose public form is a culture-invariant string;
        /// for example, Keys.A | Keys.Control reads as "Ctrl+A".
        /// </summary>
        public class KeysMap
        {
            private KeysConverter objConv = new KeysConverter();
            private Keys keys;
            public string MenuItem;

            public KeysMap() { }

            public KeysMap(Keys keys, string menuItem)
            {
                this.keys = keys;
                MenuItem = menuItem;
            }

            public string Keys
            {
                get { return objConv.ConvertToInvariantString(keys); }
                set
                {
                    try
                    {
                        // Tries the converter's own text format first.
                        keys = (Keys)objConv.ConvertFromInvariantString(value);
                    }
                    catch (ArgumentException)
                    {
                        // If the converter rejects the text, it is read as the XML serializer's
                        // form of the enum by wrapping it in a Keys element; if that also fails,
                        // the deserializer's exception propagates.
                        string begin = "<" + nameof(Keys) + ">";
                        string end = "</" + nameof(Keys) + ">";
                        StringReader stringReader = new StringReader(begin + value + end);
                        XmlSerializer serializer = new XmlSerializer(typeof(Keys));
                        keys = (Keys)serializer.Deserialize(stringReader);
                    }
                }
            }

            public Keys GetKeys()
            {
                return keys;
            }

        }

        /// <summary>
        /// Works like KeysMap, but its text uses the converter's culture-dependent conversion
        /// instead of the invariant one.
        /// </summary>
        public class ShortcutMap
        {
            private KeysConverter objConv = new KeysConverter();
            private Keys shortcut;
            public string MenuItem;

            public ShortcutMap() { }

            public ShortcutMap(Keys shortcut, string menuItem)
            {
                this.shortcut = shortcut;
                MenuItem = menuItem;
            }

            public string Shortcut
            {
                get { return objConv.ConvertToString(shortcut); }
                set
                {
                    try
                    {
                        shortcut = (Keys)objConv.ConvertFromString(value);
                    }
                    catch (ArgumentException)
                    {
                        // Fallback for text without separators: a '+' is placed before every
                        // capital letter after the first, then conversion is retried. For "AltF4",
                        // the first capital is at 0 and the next, 'F', at 3, giving "Alt+F4",
                        // which converts to Keys.F4 | Keys.Alt. A second failure propagates.
                        string str = value;
                        int index = str.IndexOfAny(upperCaseList);

                        while ((index = str.IndexOfAny(upperCaseList, index + 1)) > -1)
                        {
                            str = str.Insert(index, "+");
                            // Moves index onto the letter that the insert shifted right, so the
                            // next search starts after that letter.
                            index++;
                        }

                        shortcut = (Keys)objConv.ConvertFromString(str);
                    }
                }
            }

            /// <summary>
            /// Only A to Z count as word starts, so digits such as the "4" in "F4" never get a '+'.
            /// </summary>
            private static readonly char[] upperCaseList = {'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 
                                                            'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 
                                                            'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'};

            public Keys GetShortCut()
            {
                return shortcut;
            }
        }

        /// <summary>
        /// Both constructors start from the defaults, so a new instance always has bindings.
        /// </summary>
        public KeyboardPreferences()
        {
            InitDefaultValues();
        }

        public KeyboardPreferences(bool fireChangedEvent) : base(fireChangedEvent)
        {
            InitDefaultValues();
        }

        #region Overrides

        /// <summary>
        /// Throws InvalidCastException if otherPrefs is not a KeyboardPreferences. The hashtables
        /// are cloned and the dictionaries copied, so later edits to either instance do not reach
        /// the other; their contents are enum values and strings, so a shallow copy is enough.
        /// </summary>
        public override void CopyFields(PreferencesBase otherPrefs)
        {
            base.CopyFields(otherPrefs);
            KeyboardPreferences prefs = (KeyboardPreferences)otherPrefs;
            _studyFormKeyToItemMap = (Hashtable)(prefs._studyFormKeyToItemMap.Clone());
            _studyBrowserKeyToItemMap = (Hashtable)(prefs._studyBrowserKeyToItemMap.Clone());
            _studyBrowserItemToKeyMap = new Dictionary<string, Keys>(prefs._studyBrowserItemToKeyMap);
            _studyFormItemToKeyMap = new Dictionary<string, Keys>(prefs._studyFormItemToKeyMap);
        }

        #endregion

        #region Keyboard Functions

        /// <summary>
        /// Returns the live dictionary, not a copy: editing it changes this object's bindings but
        /// not the key-to-item hashtable.
        /// </summary>
        public Dictionary<string, Keys> GetStudyFormItemToKeyDictionary()
        {
            return _studyFormItemToKeyMap;
        }

        public string LookupItemNameForStudyForm(Keys keys)
        {
            // Returns null when no item is bound to the keys.
            return (string)_studyFormKeyToItemMap[keys];
        }

        /// <summary>
        /// Overwrites any item previously stored under these keys in the lookup table, and any keys
        /// previously stored for this item in the item table.
        /// </summary>
        public void AssignKeysForStudyForm(Keys keys, string itemName)
        {
            _studyFormKeyToItemMap[keys] = itemName;
            _studyFormItemToKeyMap[itemName] = keys;
        }

        /// <summary>
        /// Unbinds the item's keys from the lookup table but keeps the item with Keys.None, so it
        /// still appears in StudyFormKeys; an unknown item is added with Keys.None.
        /// </summary>
        public void RemoveStudyFormKeys(string itemName)
        {
            if (_studyFormItemToKeyMap.ContainsKey(itemName))
            {
                _studyFormKeyToItemMap.Remove(_studyFormItemToKeyMap[itemName]);
            }

            _studyFormItemToKeyMap[itemName] = Keys.None;
        }

        public Keys GetStudyFormKeys(string itemName)
        {
            // Unknown items report Keys.None, the same value a removed binding has.
            if (_studyFormItemToKeyMap.ContainsKey(itemName))
            {
                return _studyFormItemToKeyMap[itemName];
            }
            else
                return Keys.None;
        }

        /// <summary>
        /// This function returns the study form key shortcuts as a KeysMap array.
        /// </summary>
        public KeysMap[] StudyFormKeys
        {
            get
            {
                // The array is sized from the dictionary's count, so the loop fills exactly that
                // many entries.
                KeysMap[] keyArray = new KeysMap[_studyFormItemToKeyMap.Count];

                // The dictionary's enumerator also implements IDictionaryEnumerator, which is why
                // this cast succeeds.
                IDictionaryEnumerator enumerator =
                    (IDictionaryEnumerator)_studyFormItemToKeyMap.GetEnumerator();
                for (int i = 0; enumerator.MoveNext(); i++)
                {
                    keyArray[i] = new KeysMap((Keys)enumerator.Value, (string)enumerator.Key);
                }
                return keyArray;
            }
            set
            {
                // Resets to the defaults before applying the entries, so items missing from the
                // array get their default keys back instead of keeping their current ones.
                InitDefaultStudyFormValues();
                foreach (KeysMap entry in value)
                {
                    AssignKeysForStudyForm(entry.GetKeys(), entry.MenuItem);
                }
            }
        }

        #endregion

        #region Study Browser Shortcuts

        public Dictionary<string, Keys> GetStudyBrowserItemToKeyDictionary()
        {
            return _studyBrowserItemToKeyMap;
        }

        public string LookupItemNameForStudyBrowser(Keys shortcut)
        {
            return (string)_studyBrowserKeyToItemMap[shortcut];
        }

        public void AssignShortcutForStudyBrowser(Keys shortcut, string itemName)
        {
            // Removing first drops the item's old shortcut from the lookup table, so a rebound
            // item is no longer found under its previous keys.
            RemoveStudyBrowserShortcut(itemName);

            _studyBrowserKeyToItemMap[shortcut] = itemName;
            _studyBrowserItemToKeyMap[itemName] = shortcut;
        }

        /// <summary>
        /// Same behaviour as RemoveStudyFormKeys, applied to the browser maps.
        /// </summary>
        public void RemoveStudyBrowserShortcut(string itemName)
        {
            if (_studyBrowserItemToKeyMap.ContainsKey(itemName))
            {
                _studyBrowserKeyToItemMap.Remove(_studyBrowserItemToKeyMap[itemName]);
            }

            _studyBrowserItemToKeyMap[itemName] = Keys.None;
        }

        public Keys GetStudyBrowserShortcut(string itemName)
        {
            if (_studyBrowserItemToKeyMap.ContainsKey(itemName))
            {
                return _studyBrowserItemToKeyMap[itemName];
            }
            else
                return Keys.None;
        }

        public ShortcutMap[] StudyBrowserShortcuts
        {
            get
            {
                ShortcutMap[] shortcutArray = new ShortcutMap[_studyBrowserItemToKeyMap.Count];

                IDictionaryEnumerator enumerator =
                    (IDictionaryEnumerator)_studyBrowserItemToKeyMap.GetEnumerator();

                for (int i = 0; enumerator.MoveNext(); i++)
                {
                    shortcutArray[i] = new ShortcutMap((Keys)enumerator.Value, (string)enumerator.Key);
                }
                return shortcutArray;
            }
            set
            {
                // Same reset-then-apply rule as StudyFormKeys, so the single default Alt+F4
                // binding returns unless an entry rebinds that item.
                InitDefaultStudyBrowserValues();
                foreach (ShortcutMap entry in value)
                {
                    AssignShortcutForStudyBrowser(entry.GetShortCut(), entry.MenuItem);
                }
            }
        }

        #endregion

        private void InitDefaultValues()
        {
            InitDefaultStudyFormValues();
            InitDefaultStudyBrowserValues();
        }

        /// <summary>
        /// Clears both study-form maps before binding, so the defaults replace existing bindings
        /// rather than adding to them. The last three items use literal names instead of resource
        /// strings.
        /// </summary>
        private void InitDefaultStudyFormValues()
        {
            _studyFormKeyToItemMap.Clear();
            _studyFormItemToKeyMap.Clear();

            AssignKeysForStudyForm(Keys.Up, Strings.R_KeyboardPreferences0002);
            AssignKeysForStudyForm(Keys.Down, Strings.R_KeyboardPreferences0003);
            AssignKeysForStudyForm(Keys.Left, Strings.R_KeyboardPreferences0004);
            AssignKeysForStudyForm(Keys.Right, Strings.R_KeyboardPreferences0005);

            AssignKeysForStudyForm(Keys.Space, Strings.R_KeyboardPreferences0006);
            AssignKeysForStudyForm(Keys.F1, Strings.R_KeyboardPreferences0007);
            AssignKeysForStudyForm(Keys.F2, Strings.R_KeyboardPreferences0008);
            AssignKeysForStudyForm(Keys.F3, Strings.R_KeyboardPreferences0009);

            AssignKeysForStudyForm(Keys.F4, Strings.R_KeyboardPreferences0010);
            AssignKeysForStudyForm(Keys.F5, Strings.R_KeyboardPreferences0011);
            AssignKeysForStudyForm(Keys.F6, Strings.R_KeyboardPreferences0012);
            AssignKeysForStudyForm(Keys.F7, Strings.R_KeyboardPreferences0013);

            AssignKeysForStudyForm(Keys.F8, Strings.R_KeyboardPreferences0014);
            AssignKeysForStudyForm(Keys.F9, Strings.R_KeyboardPreferences0015);
            AssignKeysForStudyForm(Keys.F10, Strings.R_KeyboardPreferences0016);
            AssignKeysForStudyForm(Keys.F11, Strings.R_KeyboardPreferences0017);

            AssignKeysForStudyForm(Keys.F12, Strings.R_KeyboardPreferences0018);
            AssignKeysForStudyForm(Keys.Escape, Strings.R_KeyboardPreferences0019);
            AssignKeysForStudyForm(Keys.Next, Strings.R_KeyboardPreferences0020);
            AssignKeysForStudyForm(Keys.Prior, Strings.R_KeyboardPreferences0021);

            AssignKeysForStudyForm(Keys.G, Strings.R_KeyboardPreferences0022);
            // Modifiers are OR-ed into the key code, so Keys.G | Keys.Shift is a different map key
            // from Keys.G and can be bound to a different item.
            AssignKeysForStudyForm(Keys.G | Keys.Shift, Strings.R_KeyboardPreferences0023);
            AssignKeysForStudyForm(Keys.K, Strings.R_KeyboardPreferences0024);
            AssignKeysForStudyForm(Keys.A | Keys.Control, Strings.R_KeyboardPreferences0025);
            AssignKeysForStudyForm(Keys.F12 | Keys.Control | Keys.Alt, "StudyForm_GetWinLevelInfo");
            AssignKeysForStudyForm(Keys.F12 | Keys.Shift | Keys.Control, "StudyForm_AutoWindowLevelAll");
            AssignKeysForStudyForm(Keys.B | Keys.Shift | Keys.Control | Keys.Alt, "StudyForm_ShowImageBoxInfoDialog");
        }

        private void InitDefaultStudyBrowserValues()
        {
            // The browser has a single default binding, Alt+F4.
            _studyBrowserKeyToItemMap.Clear();
            _studyBrowserItemToKeyMap.Clear();
         
            AssignShortcutForStudyBrowser(Keys.F4 | Keys.Alt, Strings.R_KeyboardPreferences0001);
        }
    }


}
