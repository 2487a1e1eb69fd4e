using System;
using System.Collections.Generic;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// Container of images in 3D can be saved to Dicom
	/// </summary>
	public interface IContainer3D : IDisposable
	{
		/// <summary>
		/// A 3D image container that can also run offscreen. It raises events so captured images
		/// and audit records reach the host.
		/// </summary>
		event EventHandler<ImageCapturedArgs> ImageCaptured;
		event EventHandler<AuditArgs> AuditCreated;

		List<LabelBase> Labels { get; set; }
		string User { get; set; }  // needed for audit trail
		bool ShowAnnotations { get; set; }  // needed to disable showing for offscreen
		string Prefs { get; set; } // Used to store serialized prefs XML when instantiating offscreen
		/// <summary>
		/// With readOnly set the annotation is added but is not meant to be edited. It defaults to
		/// editable.
		/// </summary>
		void AddSerializedAnnotation( string serializedAnnotation, bool readOnly = false );
		/// <summary>
		/// Returns the annotations in the same serialized form that AddSerializedAnnotation
		/// accepts.
		/// </summary>
		string GetSerializedAnnotations();
		void LoadImages( IEnumerable<IImageLoader> loaders );
		/// <summary>
		/// This overload also receives other containers alongside the loaders.
		/// </summary>
		void LoadImages( IEnumerable<IImageLoader> loaders, IEnumerable<IContainer3D> containers );
		IWindowLevel WindowLevelManager { get; }
	}
}
