/*
 * Selects the MPR viewer provider from the configured vendor name and maps it to the image box
 * identifier that displays it. Initialize downloads the ClickOnce group the chosen vendor needs
 * and stores the provider. GetProviderImageBoxUID reads that stored provider but does not
 * initialize anything itself. Aliases supplies display names for vendor choices.
 */
using System;
using System.Collections.Generic;
using Meltavex.Pacs.HangingProtocolStudyPresenter.Helpers;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Services;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer.AdvancedImaging
{
	public static class ViewerMprProviders
	{
		private enum Provider
		{
			None,
			Voxar,
			CalSci,
			Meltavex
		}

		private static Provider _provider = Provider.None;

		/// <summary>
		/// Starts out empty; the Aliases getter fills it the first time it is read.
		/// </summary>
		private static Dictionary<string, ControlItem> _aliases = new Dictionary<string, ControlItem>();

		public static Dictionary<string, ControlItem> Aliases
		{
			get
			{
				// The alias table is filled on first read. It lists only Voxar and none, even
				// though Initialize also accepts "MELTAVEX".
				if (_aliases.Count == 0)
				{
					_aliases.Add("VOXAR", new ControlItem(Strings.MprProviders0001, "VOXAR"));
					_aliases.Add("", new ControlItem(Strings.MprProviders0002, ""));
				}
				return _aliases;
			}
		}

		public static bool IsAvailable
		{
			get
			{
				// Both conditions are required: a non-blank MPR vendor setting and the MPR viewer
				// permission.
				return !string.IsNullOrEmpty(App.Instance.AppSettings.VendorForMpr.ToUpper().Trim())
				       && App.Instance.IsAuthorized(NovaPacsPermission.UseMprViewer);
			}
		}

		public static void Initialize()
		{
			// Matching ignores case and surrounding spaces. A blank name leaves the provider as
			// None, and an unrecognised name throws with the configured value in the message.
			switch (App.Instance.AppSettings.VendorForMpr.ToUpper().Trim())
			{
				case "VOXAR":
					App.Instance.DownloadClickOnceGroup("MPR_Voxar", true);
					_provider = Provider.Voxar;
					break;
				case "MELTAVEX":
					if (IntPtr.Size == 8 )
						App.Instance.DownloadClickOnceGroup("DirectX64", true); 
					else
						App.Instance.DownloadClickOnceGroup("DirectX", true); 
					_provider = Provider.Meltavex;
					break;
				case "":
					_provider = Provider.None;
					break;
				default:
					throw new ApplicationException(string.Format(Strings.R_3DProviders0001, App.Instance.AppSettings.VendorForMpr));
			}
			if (_provider != Provider.None)
			{
				InitializeProvider(_provider);
			}
		}

		/// <summary>
		/// Until Initialize has selected Voxar or Meltavex, this returns the all-zero Guid.
		/// </summary>
		public static Guid GetProviderImageBoxUID()
		{
			var providerguid = new Guid();

			switch (_provider)
			{
				case Provider.Voxar:
					providerguid = ImageBoxControlUIDs.VoxarImageBoxUID;
					break;
				case Provider.Meltavex:
					providerguid = ImageBoxControlUIDs.NR3dImageBoxUID;
					break;
			}

			return providerguid;
		}

		private static void InitializeProvider(Provider provider)
		{
		}
	}
}
