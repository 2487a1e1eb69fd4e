/*
 * Presents a PET image data set as a set of module objects, all reading and writing the one
 * element list that the ImageIOD base class holds in elist. Each accessor builds a new module
 * wrapper over that same list on every get.
 */
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod 
{
	/// <summary>
	/// IOD for PET Images
	/// </summary>
	public sealed class PETImageIOD : ImageIOD
	{

		#region Module Accessors

		/// <summary>
		/// Leaves the base class to set up elist; the element-list constructor below passes an
		/// existing list to the base class instead.
		/// </summary>
		public PETImageIOD()
		{
		}

		public PETImageIOD(ElementList el)
			:base ( el )
		{
		}

		/// <summary>
		/// Every module accessor from here on constructs a fresh wrapper per call, so two reads
		/// give two objects over the same elist.
		/// </summary>
		public NMPETPatientOrientationModuleIOD NMPETPatientOrientationModule
		{
			get { return new NMPETPatientOrientationModuleIOD(this.elist); }
		}

		public PETSeriesModuleIOD PETSeriesModule
		{
			get { return new PETSeriesModuleIOD(this.elist); }
		}

		public PETIsotopeModuleIOD PETIsotopeModule
		{
			get { return new PETIsotopeModuleIOD(this.elist); }
		}


		public PETMultiGatedAcquisitionModuleIOD PETMultiGatedAcquisitionModule
		{
			get { return new PETMultiGatedAcquisitionModuleIOD(this.elist); }
		}

		public FrameOfReferenceModuleIOD FrameOfReferenceModule
		{
			get { return new FrameOfReferenceModuleIOD(this.elist); }
		}

		public ImagePlaneModuleIOD ImagePlaneModule
		{
			get { return new ImagePlaneModuleIOD(this.elist); }
		}

		public PETImageModuleIOD PETImageModule
		{
			get { return new PETImageModuleIOD(this.elist); }
		}

		public OverlayPlaneModuleIOD OverlayPlaneModule
		{
			get { return new OverlayPlaneModuleIOD(this.elist); }
		}

		public VOILUTModuleIOD VOILUTModule
		{
			get { return new VOILUTModuleIOD(this.elist); }
		}


		#endregion
	}
}
