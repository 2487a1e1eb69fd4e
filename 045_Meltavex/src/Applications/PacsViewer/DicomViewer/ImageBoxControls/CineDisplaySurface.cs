using System;
using System.Drawing;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.Plugins.Interfaces;
using Meltavex.Pacs.StudyBrowserView.ViewModels;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Applications.PacsViewer.DicomViewer.ImageBoxControls
{
	/// <summary>
	/// Implements the cine display surface
	/// </summary>
	sealed class CineDisplaySurfaceFactory : IImageBoxDisplaySurfaceFactory
	{
		Guid _uid = new Guid("{52708E8A-2D0A-4297-8615-D1A9EA7D7341}");
		/// <summary>
		/// Never assigned, so Image returns null.
		/// </summary>
		Image _image;

		/// <summary>
		/// Gets the UID
		/// </summary>
		public Guid UID
		{
			get { return _uid; }
		}

		/// <summary>
		/// Gets the name of the plugin
		/// </summary>
		public string Name
		{
			get { return "Cine View"; }
		}

		/// <summary>
		/// Gets the description of the plugin
		/// </summary>
		public string Description
		{
			get { return "Supports automatic cine of content."; }
		}

		/// <summary>
		/// Gets an image that represents the plugin
		/// </summary>
		public Image Image
		{
			get { return _image; }
		}

		/// <summary>
		/// Creates a new instance of this plugin
		/// </summary>
		/// <returns></returns>
		public ImageBoxDisplaySurface CreateInstance()
		{
			return new CineDisplaySurface();
		}

		#region IPlugInFactory Members

		/// <summary>
		/// Explicit IPlugInFactory implementation forwarding to the typed CreateInstance, so
		/// callers of the base interface get the same surface.
		/// </summary>
		object Meltavex.Pacs.ViewerDependencies.IPlugInFactory.CreateInstance()
		{
			return CreateInstance();
		}

		#endregion
	}

	/// <summary>
	/// Implements the MIP/MPR display surface
	/// </summary>
	sealed class MipMprDisplaySurfaceFactory : IImageBoxDisplaySurfaceFactory
	{
		Guid _uid = new Guid("{02934D4D-E42F-4FEB-91C6-E66CD6F60D2A}");
		/// <summary>
		/// Never assigned, so Image returns null.
		/// </summary>
		Image _image;

		/// <summary>
		/// Gets the UID
		/// </summary>
		public Guid UID
		{
			get { return _uid; }
		}

		/// <summary>
		/// Gets the name of the plugin
		/// </summary>
		public string Name
		{
			get { return "MIP/MPR View"; }
		}

		/// <summary>
		/// Gets the description of the plugin
		/// </summary>
		public string Description
		{
			get { return "Performs MIP/MPR calculations of content."; }
		}

		/// <summary>
		/// Gets an image that represents the plugin
		/// </summary>
		public Image Image
		{
			get { return _image; }
		}

		/// <summary>
		/// Creates a new instance of this plugin
		/// </summary>
		/// <returns></returns>
		public ImageBoxDisplaySurface CreateInstance()
		{
			return new MipMprDisplaySurface();
		}

		#region IPlugInFactory Members

		object Meltavex.Pacs.ViewerDependencies.IPlugInFactory.CreateInstance()
		{
			return CreateInstance();
		}

		#endregion
	}

	/// <summary>
	/// Implements the tiled display surface
	/// </summary>
	sealed class TiledDisplaySurfaceFactory : IImageBoxDisplaySurfaceFactory
	{
		Guid _uid = new Guid("{5E2C5F35-970E-4D86-BF5A-B8B1469E0404}");
		/// <summary>
		/// Never assigned, so Image returns null.
		/// </summary>
		Image _image;

		/// <summary>
		/// Gets the UID
		/// </summary>
		public Guid UID
		{
			get { return _uid; }
		}

		/// <summary>
		/// Gets the name of the plugin
		/// </summary>
		public string Name
		{
			get { return "Tiled View"; }
		}

		/// <summary>
		/// Gets the description of the plugin
		/// </summary>
		public string Description
		{
			get { return "Presents content in a grid layout."; }
		}

		/// <summary>
		/// Gets an image that represents the plugin
		/// </summary>
		public Image Image
		{
			get { return _image; }
		}

		/// <summary>
		/// Creates a new instance of this plugin
		/// </summary>
		/// <returns></returns>
		public ImageBoxDisplaySurface CreateInstance()
		{
			return new TiledDisplaySurface();
		}

		#region IPlugInFactory Members

		object Meltavex.Pacs.ViewerDependencies.IPlugInFactory.CreateInstance()
		{
			return CreateInstance();
		}

		#endregion
	}

	/// <summary>
	/// Represents a cine display surface
	/// </summary>
	sealed class CineDisplaySurface : ImageBoxDisplaySurface
	{
		/// <summary>
		/// The constructor
		/// </summary>
		public CineDisplaySurface()
		{
		}
	}

	/// <summary>
	/// Represents a MIP/MPR display surface
	/// </summary>
	sealed class MipMprDisplaySurface : ImageBoxDisplaySurface
	{
		/// <summary>
		/// The constructor
		/// </summary>
		public MipMprDisplaySurface()
		{
		}
	}

	/// <summary>
	/// Represents a tiled display surface
	/// </summary>
	sealed class TiledDisplaySurface : ImageBoxDisplaySurface
	{
		/// <summary>
		/// The constructor
		/// </summary>
		public TiledDisplaySurface()
		{
		}
	}
}
