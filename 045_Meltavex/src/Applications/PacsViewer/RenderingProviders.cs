/*
 * Keeps the chosen image renderer for the viewer and creates renderers of that kind. Initialize
 * maps an upper-cased setting key to a RendererType, preparing DirectX first when that key is
 * chosen, and CreateInstance or CreateImageControl then build a matching renderer from the stored
 * ProviderType. Aliases lists the keys the options page offers.
 */
using System;
using System.Collections.Generic;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer
{
	internal static class RenderingProviders
	{
		public static bool IsAvailable { get { return true; } }

		public enum RendererType : uint { GDIplus=0, DirectX=1, NovaGraphics=2, External=3 };
		/// <summary>
		/// Holds GDIplus, the enum's zero value, until Initialize succeeds.
		/// </summary>
		public static RendererType ProviderType { get;  private set; }

		private static readonly Dictionary<String, ControlItem> _aliases = new Dictionary<String, ControlItem>();
		public static Dictionary<string, ControlItem> Aliases
		{
			get
			{
				if (_aliases.Count == 0)
				{
                    // The beta check runs only when the list is first filled, so the cached list
                    // keeps whatever beta state held then.
                    if (App.Instance.IsBetaEnabled)
					    _aliases.Add("NOVAGRAPHICS", new ControlItem("Meltavex Graphics", "NOVAGRAPHICS"));

					_aliases.Add("DIRECTX",      new ControlItem("DirectX", "DIRECTX"));
					_aliases.Add("GDI+",         new ControlItem("GDI+", "GDI+"));
				}

				return _aliases;
			}
		}

        public static void Initialize(string renderMode)
        {
            // Keys are matched exactly, so callers pass the upper-cased, trimmed setting:
            // "DIRECTX" selects DirectX while "directx" throws.
            switch (renderMode)
            {
                case "NOVAGRAPHICS":
                    ProviderType = RendererType.NovaGraphics;
                    break;
                case "DIRECTX":
                    App.Instance.TestDirectXAvailability();
                    // load the settings
                    InitializeDirectX();

                    // Assigned only after the DirectX checks, so if either throws, ProviderType
                    // keeps its previous value.
                    ProviderType = RendererType.DirectX;
                    break;
                case "GDI+":
                    ProviderType = RendererType.GDIplus;
                    break;
                default:
                    throw new ApplicationException(string.Format(Strings.R_RenderingProviders0001, renderMode));
            }
        }

        public static ImageControl CreateImageControl()
        {
            return new ImageControl(CreateInstance());
        }

        public static IGraphicsRenderer CreateInstance()
        {
            IGraphicsRenderer renderer = null;

            switch (ProviderType)
            {
                case RendererType.NovaGraphics:
                    renderer = new GraphicsCoreRenderer();
                    break;
                case RendererType.DirectX:
                    renderer = new DirectXGraphicsRenderer();
                    break;
				case RendererType.GDIplus:
					renderer = new GdiGraphicsRenderer();
					break;
                default:
                    // External has no renderer here and reaches this exception.
                    throw new ApplicationException(string.Format(Strings.R_RenderingProviders0001, ProviderType.ToString()));
            }

            return renderer;
        }

        private static void InitializeDirectX()
        {   
            DirectXConfiguration.Initialize();
        }
	}
}
