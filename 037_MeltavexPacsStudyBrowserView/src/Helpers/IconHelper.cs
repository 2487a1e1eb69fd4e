/*
 * Looks up icon ControlTemplates by key in the study browser's Icons.xaml resource dictionary.
 * Each instance loads the dictionary once, when it is constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.WPFCommon.Helpers;

namespace Meltavex.Pacs.StudyBrowserView.Helpers
{
    public class IconHelper : IIconHelper
    {
        #region Member Data

        private readonly ResourceDictionary _resourceDictionary;

        #endregion
        #region Constructor

        public IconHelper()
        {
            _resourceDictionary = new ResourceDictionary {Source = new Uri(@"pack://application:,,,/Meltavex.Pacs.StudyBrowserView;component/Views/Icons/Icons.xaml", UriKind.RelativeOrAbsolute)};
        }


        #endregion

        #region Public Utility

        /// <summary>
        /// Returns null for a null or empty name or for a key that is not in the dictionary. An
        /// entry that is not a ControlTemplate makes the cast throw.
        /// </summary>
        public ControlTemplate FindIconResource(string iconName)
        {
            ControlTemplate controlTemplate = null;
            if (!String.IsNullOrEmpty(iconName))
            {
                if (_resourceDictionary.Contains(iconName))
                {
                    controlTemplate = (ControlTemplate)_resourceDictionary[iconName];
                }
            }
            return controlTemplate;
        }
        #endregion
    }
}
