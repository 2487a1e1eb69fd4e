/*
 * Chooses the image fusion provider and gives back the image box identifier that goes with it.
 * Initialize fetches the ClickOnce DirectX group that matches the process bitness, then always
 * selects the Meltavex provider. GetProviderImageBoxUID runs Initialize itself while no provider
 * is selected.
 */
using System;

using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.HangingProtocolStudyPresenter.Helpers;

namespace Meltavex.Applications.PacsViewer.AdvancedImaging
{
	static class FusionProviders
	{
		enum Provider
		{
			None,
			Meltavex
		}

		static Provider _provider;

		public static bool IsAvailable
		{
			get { return true; }
		}

		public static void Initialize()
		{
			// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so the 64-bit group is
			// fetched only for 64-bit processes.
			if (IntPtr.Size == 8 )
				App.Instance.DownloadClickOnceGroup("DirectX64", true); 
			else
				App.Instance.DownloadClickOnceGroup("DirectX", true); 

			_provider = Provider.Meltavex;
			
			if ( _provider != Provider.None) 
			{
				InitializeProvider( _provider );
			}
		}

		public static Guid GetProviderImageBoxUID()
		{
			if ( _provider == Provider.None )
			{
				Initialize();
			}

			// A new Guid is all zeros; that value is returned when no case below matches.
			var providerguid = new Guid();

			switch (_provider)
			{
				case Provider.Meltavex:
					providerguid = ImageBoxControlUIDs.ImageFusionImageBoxUID;
					break;
			}

			return providerguid;
		}

		private static void InitializeProvider( Provider provider )
		{
		}
	}
}
