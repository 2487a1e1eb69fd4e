using System.Collections.Generic;
using System.Resources;

namespace Meltavex.PACS.Services
{
	/// <summary>
	/// This class is meant to translate from NovaPacsPermission enum to
	/// a display string that is properly localized and readable by users.
	/// </summary>
	public class PermissionLocalizer
	{

		/// <summary>
		/// A new ResourceManager is built on every call. Returns null when the enum name has no
		/// resource entry.
		/// </summary>
		public static string Localize( NovaPacsPermission permission )
		{
			ResourceManager stringResourceMan = new ResourceManager( "Meltavex.PACS.Services.Strings", typeof( Strings ).Assembly );
			return stringResourceMan.GetString( permission.ToString() );

		}

		/// <summary>
		/// Returns null for a key that is missing from the resources.
		/// </summary>
		public static string Localize( string permission )
		{
			ResourceManager stringResourceMan = new ResourceManager( "Meltavex.PACS.Services.Strings", typeof( Strings ).Assembly );
			return stringResourceMan.GetString( permission );

		}

		/// <summary>
		/// Unlike the single-string overload, missing entries fall back to the key itself, so the
		/// result has one entry per input. A null array throws.
		/// </summary>
		public static string[] Localize( string[] permissions )
		{
			List<string> list = new List<string>( );
			ResourceManager stringResourceMan = new ResourceManager( "Meltavex.PACS.Services.Strings", typeof( Strings ).Assembly );
			foreach ( string s in permissions )
			{
				list.Add( stringResourceMan.GetString( s ) ?? s );
			}
			return list.ToArray( );
		}
	}
}
