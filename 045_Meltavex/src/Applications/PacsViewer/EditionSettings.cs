/*
 * Keeps a per-machine "Registered" flag in the settings of the licensed edition, which is resolved
 * from the application's service provider when this class is first used.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Practices.Unity;
using Meltavex.Common.Configuration;


namespace Meltavex.Applications.PacsViewer
{
	internal class EditionSettings
	{
		private static readonly ApplicationSettings _settings = new ApplicationSettings(Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider.Resolve<Meltavex.Pacs.ViewerDependencies.ILicenseManager>().Edition);

		public static bool Registered
		{
			get
			{
				try
				{
					// The flag reads true only when the stored value parses as a date; the default
					// "not yet" throws and yields false.
					DateTime.Parse(_settings.Machine.GetString("Registered", "not yet"));
					return true;
				}
				catch
				{
					return false;
				}
			}
			set
			{
				_settings.Machine.SetString("Registered", value ? DateTime.Now.ToString("s") : "not yet");
			}
		}
	}
}
