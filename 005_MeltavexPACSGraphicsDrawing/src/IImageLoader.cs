/*
 * Describes a source that loads images for one presentation and series, builds them into stacks
 * while reporting progress, estimates and releases memory, and writes a pixel source out as DICOM
 * bytes. It also supplies warning, study and demographics labels and the modality.
 */
using System;
using System.Collections.Generic;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IImageLoader : IDisposable
	{
		IList<IImage> Images { get; }
		IList<IImageStack> Stacks { get; }
		string PresentationId { get; }
		string SeriesUID { get; }
		int TotalPixelSources { get; }
		void BuildStacks( IProgressTracker loadProgress );
		ulong EstimateMemory();
		void ReleaseMemory();
		byte[] CreateDicomImage( IPixelSource pixelSource, PixelOrientation orientation, string seriesDescription, bool isSingleImageCapture, bool shouldCreateNewSeries, bool appendDescription = false);
		string Modality { get; }
		IList<LabelBase> GetWarningLabels();
		IList<LabelBase> GetStudyLabels();
		IList<LabelBase> GetDemographicsLabels();
	}
}
