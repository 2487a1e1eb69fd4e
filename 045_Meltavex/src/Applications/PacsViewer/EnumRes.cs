using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Resources;
using System.Windows.Markup;

namespace Meltavex.Applications.PacsViewer
{
    internal class EnumRes
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture; 

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first use and then reused, with no locking around creation.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new System.Resources.ResourceManager("Meltavex.Applications.PacsViewer.Strings", typeof(EnumRes).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// While this is null, ResourceManager uses the current UI culture.
        /// </summary>
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        #region GetEnumLocaleName

        /// <summary>
        /// Returns the display name for an enumerated value.  The string is returned using the .Net resource engine.
        /// </summary>
        /// <typeparam name="T">The enumerated value type</typeparam>
        /// <param name="enumItem">the enumerated value</param>
        /// <returns>Returns the localized display name of the enumerated value.</returns>
        public static string GetEnumLocaleName<T>(T enumItem)
        {
            // Empty space in resource files generated from XSD doesn't embed well in C# and VB, so we
            // replaced '_' with a space after retrieving the resource
            string resourcename = string.Format("{0}_{1}", typeof(T).Name, enumItem.ToString());
            // For a value Dark_Red of enum Shade, the key is "Shade_Dark_Red". If no resource
            // exists, the display falls back to "Dark Red".
            string resource = ResourceManager.GetString(resourcename, resourceCulture);
            if (resource != null)
            {
                return resource;
            }
            else
            {
                return enumItem.ToString().Replace('_',' ');
            }
        }

        public static string GetDistinctEnumLocaleName<T>(T enumItem)
        {
            // Empty space in resource files generated from XSD doesn't embed well in C# and VB, so we
            // replaced '_' with a space after retrieving the resource
            string resourcename = string.Format("{0}", enumItem.ToString());
            // The key is the value name alone, without the type prefix. Values of different enums
            // with the same name therefore share one resource.
            string resource = ResourceManager.GetString(resourcename, resourceCulture);
            if (resource != null)
            {
                return resource;
            }
            else
            {
                return enumItem.ToString().Replace('_', ' ');
            }
        }

        /// <summary>
        /// Returns the display names of the modality values.  The strings are returned using the .Net resource engine.
        /// </summary>
        /// <typeparam name="T">The type whose name prefixes the resource keys</typeparam>
        /// <returns>Returns the localized display names, or the value names where no resource exists.</returns>
        public static string[] GetEnumLocaleNameList<T>()
        {
            // The names always come from the Modality enum, whatever T is. T only supplies the key
            // prefix. Modality must have at least 24 names, and any beyond the first 24 are left
            // out.
            string[] resources = new string[24];
            string resource;
            
            string[] EnumValues = Enum.GetNames(typeof(Meltavex.Applications.PacsViewer.Modality));
            
            for (int count = 0; count < 24; count++)
            {
                
                resource = string.Format("{0}_{1}", typeof(T).Name, EnumValues[count]);
                resources[count] = ResourceManager.GetString(resource, resourceCulture);
                if (resources[count]==null)
                {
                    // Unlike GetEnumLocaleName, this fallback keeps underscores as they are.
                    resources[count] = EnumValues[count];
                }
            }
            return resources;
        }
        #endregion

        #region GetEnumLocaleName
        /// <summary>
        /// Returns the display name for an enumerated value, or the given default string.
        /// </summary>
        /// <typeparam name="T">The enumerated value type</typeparam>
        /// <param name="enumItem">the enumerated value</param>
        /// <param name="defaultDisplayString">Pass null to look up the localized resource</param>
        /// <returns>Returns the localized display name of the enumerated value when 'defaultDisplayString' is null, and
        /// returns the 'defaultDisplayString' otherwise.</returns>
        public static string GetEnumLocaleName<T>(T enumItem, string defaultDisplayString)
        {
            string resourcename = string.Format("{0}_{1}", typeof(T).Name, enumItem.ToString());
            string resource = ResourceManager.GetString(resourcename, resourceCulture);

            // With no resource for the key this returns null, because there is no fallback to the
            // value name here.
            if(defaultDisplayString==null)
                return resource;

            return defaultDisplayString;
        }
        #endregion

        #region GetEnumLocaleLabel
        /// <summary>
        /// Returns the display label for an enumerated value, or the given display string.
        /// </summary>
        /// <typeparam name="T">The enumerated value type</typeparam>
        /// <param name="enumItem">the enumerated value</param>
        /// <param name="displayString">Pass null to look up the localized label resource</param>
        /// <returns>Returns the localized display label of the enumerated value when 'displayString' is null, and
        /// returns the 'displayString' otherwise.</returns>
        public static string GetEnumLocaleLabel<T>(T enumItem, string displayString)
        {
            // For value Dark_Red of enum Shade, the key is "Shade_Dark_Red_Label". When it is
            // missing and displayString is null, the result is null.
            string resourcename = string.Format("{0}_{1}_Label", typeof(T).Name, enumItem.ToString());
            string resource = ResourceManager.GetString(resourcename, resourceCulture);

            if (displayString == null)
                return resource;

            return displayString;
        }
        #endregion
   }
}
