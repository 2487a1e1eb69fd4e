/*
 * Resolves icon names to ControlTemplate resources from two XAML resource dictionaries in this
 * assembly, searching the primary dictionary first and the taxonomy dictionary second. A single
 * lazily created instance loads both dictionaries in its constructor, so each file is parsed once
 * and every lookup shares the result.
 */
namespace Meltavex.Pacs.OrbitalMenu.Helpers
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using Meltavex.Pacs.WPFCommon.Helpers;

    public class OrbitalIconHelper : IIconHelper
    {
        #region Static Fields

        private static OrbitalIconHelper instance;

        #endregion
        #region Fields

        private readonly ResourceDictionary _resourceDictionary;
        private readonly ResourceDictionary _alternateResourceDictionary;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Setting Source loads each dictionary at once, so a missing or invalid resource file
        /// makes construction, and with it the first read of Instance, throw.
        /// </summary>
        private OrbitalIconHelper()
        {
            this._resourceDictionary = new ResourceDictionary
                                           {
                                               Source =
                                                   new Uri(
                                                   @"pack://application:,,,/Meltavex.Pacs.OrbitalMenu;component/Views/Icons/Icons.xaml",
                                                   UriKind.RelativeOrAbsolute)
                                           };
            this._alternateResourceDictionary = new ResourceDictionary
                                           {
                                               Source =
                                                   new Uri(
                                                   @"pack://application:,,,/Meltavex.Pacs.OrbitalMenu;component/Views/Icons/TaxonomyIcons.xaml",
                                                   UriKind.RelativeOrAbsolute)
                                           };
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Creates the helper on first access and returns that same object afterwards.
        /// </summary>
        public static OrbitalIconHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new OrbitalIconHelper();
                }

                return instance;
            }
        }

        #endregion

        #region Public Methods and Operators
        /// <summary>
        /// Returns null for a null or empty name, and an empty ControlTemplate for a name found in
        /// neither dictionary, so an unknown key gives a blank icon rather than null. A key in the
        /// primary dictionary hides the same key in the alternate one, and the entry under the key
        /// must be a ControlTemplate or the cast throws.
        /// </summary>
        public ControlTemplate FindIconResource(string iconName)
        {
            ControlTemplate rV = null;

            if (!string.IsNullOrEmpty(iconName))
            {
                if (this._resourceDictionary.Contains(iconName))
                {
                    rV = (ControlTemplate)this._resourceDictionary[iconName];
                }
                else if (this._alternateResourceDictionary.Contains(iconName))
                {
                    rV = (ControlTemplate)this._alternateResourceDictionary[iconName];
                }
                else
                {
                    rV = new ControlTemplate();
                }
            }
            
            return rV;
        }
        #endregion
    }
}
