/*
 * Looks up display text for enum values in this assembly's Strings resources, through one
 * ResourceManager created on first use and a shared Culture passed to every lookup; a null Culture
 * lets the current UI culture decide.
 */
using System;
using System.Resources;

namespace Meltavex.PACS.Services
{
	public class EnumRes
	{
		private static ResourceManager resourceMan;
		private static System.Globalization.CultureInfo resourceCulture;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if ( ( resourceMan == null ) )
				{
					ResourceManager temp = new ResourceManager( "Meltavex.PACS.Services.Strings", typeof( EnumRes ).Assembly );
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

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

		public static string GetEnumLocaleName<T>( T enumItem )
		{
			// The key is TypeName_Value; when no resource exists, underscores become spaces, so a
			// value Dark_Red with no entry shows as "Dark Red".
			string resourceKeyName = string.Format( "{0}_{1}", typeof( T ).Name, enumItem.ToString( ) );
			string localeEnumName = ResourceManager.GetString( resourceKeyName, resourceCulture );
			return localeEnumName ?? enumItem.ToString( ).Replace( '_', ' ' );
		}

		public static string GetDistinctEnumLocaleName<T>( T enumItem )
		{
			// The key is the value name alone, so same-named values of different enums share one
			// entry.
			string resourceKeyName = string.Format( "{0}", enumItem.ToString( ) );
			string localeEnumName = ResourceManager.GetString( resourceKeyName, resourceCulture );
			return localeEnumName ?? enumItem.ToString( ).Replace( '_', ' ' );
		}

		public static string GetEnumLocaleName<T>( T enumItem, string defaultDisplayString )
		{
			string resourceKeyName = string.Format( "{0}_{1}", typeof( T ).Name, enumItem.ToString( ) );
			string localeEnumName = ResourceManager.GetString( resourceKeyName, resourceCulture );
			// A non-null default wins; the resource text is returned only when the default is
			// null, and it may itself be null.
			return defaultDisplayString ?? localeEnumName;
		}

		public static string GetEnumLocaleLabel<T>( T enumItem, string displayString )
		{
			string resourceKeyName = string.Format( "{0}_{1}_Label", typeof( T ).Name, enumItem.ToString( ) );
			string localeLabelName = ResourceManager.GetString( resourceKeyName, resourceCulture );
			return displayString ?? localeLabelName;
		}

	}
}
