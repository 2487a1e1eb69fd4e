/*
 * Builds the per-user plugin settings path under the application data folder, ending in
 * Meltavex\NovaPacs\PluginSettings; it only returns the path and creates nothing.
 */
using System;
using System.IO;

namespace Meltavex.Pacs.Plugins.Interfaces
{
	public class CommonPluginSettings
	{
		public static string UserSettingsDirectory
		{
			get
			{
				var rootDirectoryPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
				var meltavexDirectory = Path.Combine(rootDirectoryPath, "Meltavex");
				var pacsDirectory = Path.Combine(meltavexDirectory, "NovaPacs");
				return Path.Combine(pacsDirectory, "PluginSettings");
			}
		}
	}
}
