using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Pacs.Documents.Interfaces;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Views
{
    /// <summary>
    /// This class is responsible for building virtual SR (Secondary Reconstruction) slabs
    /// from an <see cref="ImageDicomFileDocument"/> consisting of volumetrically acquired slices.
    /// </summary>
    public class SlabBuilder : ISlabController
    {
        private bool disposed = false;
        
        /// <summary>
        /// Slab thickness is specified in millimeters.
        /// </summary>
        private List<Decimal> _sliceThicknesses;
        private ImageDicomFileDocumentViewModel _image;
        private List<IDicomImageView> _views;

        private uint _slabThickness;

        /// <summary>
        /// Initializes an instance of <see cref="SlabBuilder"/>, parameterized by an <see cref="ImageDicomFileDocumentViewModel"/>
        /// base for SR building.
        /// </summary>
        /// <param name="image"></param>
        public SlabBuilder(ImageDicomFileDocumentViewModel image)
        {
            // Set before the lists exist; this also raises SlabThicknessChanged, which has no
            // subscribers yet.
            SlabThickness = 0;
            _sliceThicknesses = new List<Decimal>();
            _image = image;
            InitializeSlabBuilder();
            // The capacity is only a hint; views are appended as frames are first created.
            _views = new List<IDicomImageView>(image.Model.GetIOD<Meltavex.Common.DicomData.Iod.MultiFrameModuleIOD>().NumberOfFrames);
        }

        /// <summary>
        /// Produces a list of <see cref="IDicomImageView"/> objects corresponding to SR slabs.
        /// 
        /// Slabs are calculated based on the Slab Thickness.
        /// 
        /// <remarks>
        /// These <see cref="ImageBuffer"/> objects may be passed directly into an ImageLoader prior to rendering.
        /// </remarks>
        /// </summary>
        /// <returns>A list of <see cref="IDicomImageView"/> objects</returns>
        public List<IDicomImageView> BuildSlabFrames(Func<ImageDicomFileDocumentViewModel, int, bool, DicomImageView> createViewMethod)
        {
            if(disposed)
            {
                throw new ObjectDisposedException("SlabBuilder", "Cannot execute BuildSlabFrames on a disposed object.");
            }

            // A thickness of zero means one frame per slab.
            if (SlabThickness == 0)
            {
                return BuildSingleFrameSlabs(createViewMethod);
            }
            return BuildMultiFrameSlabs(createViewMethod);

        }

        private List<IDicomImageView> BuildMultiFrameSlabs(Func<ImageDicomFileDocumentViewModel, int, bool, DicomImageView> createViewMethod)
        {
            decimal accumulatorSliceThickness = 0;
            int startFrame = 0;
            List<IDicomImageView> frames = new List<IDicomImageView>();
            
            // Runs to NumFrames inclusive so the final partial group is still emitted as a slab.
            for (int i = 0; i <= _image.NumFrames; i++)
            {
                // A slab closes once accumulated thickness reaches the target, e.g. 1.5 mm slices
                // with a 5 mm target close after four frames (6 mm).
                if (accumulatorSliceThickness >= (Decimal) SlabThickness || i == _image.NumFrames)
                {
                    frames.Add(CreateSlabFrame(_image, startFrame, i, createViewMethod));
                    startFrame = i;
                    accumulatorSliceThickness = (Decimal) 0;
                }

                if (i >= _image.NumFrames)
                {
                    break;
                }
                // With no thickness data nothing accumulates, so the whole image becomes one slab.
                if (_sliceThicknesses.Count != 0)
                {
                    // A single thickness is shared by all frames; otherwise each frame uses its
                    // own entry, which assumes one entry per frame.
                    if (_sliceThicknesses.Count == 1)
                    {
                        accumulatorSliceThickness = accumulatorSliceThickness + _sliceThicknesses[0];
                    }
                    else
                    {
                        accumulatorSliceThickness = accumulatorSliceThickness + _sliceThicknesses[i];
                    }
                }
            }
            return frames;
        }

        private List<IDicomImageView> BuildSingleFrameSlabs(Func<ImageDicomFileDocumentViewModel, int, bool, DicomImageView> createViewMethod)
        {
            List<IDicomImageView> frames = new List<IDicomImageView>();
            for (int i = 0; i < _image.NumFrames; i++)
            {
                frames.Add(CreateSlabFrame(_image, i, i + 1, createViewMethod));
            }
            return frames;
        }

        /// <summary>
        /// This property limits the amount of series images to composite into a single SR slab image.
        /// The thickness value is represented as millimeters.
        /// </summary>
        public uint SlabThickness
        {
            get { return _slabThickness; }
            set
            {
                _slabThickness = value;
                FireSlabThicknessChanged();
            }
        }

        public event Action SlabThicknessChanged;
        private void FireSlabThicknessChanged()
        {
            if(SlabThicknessChanged != null)
            {
                SlabThicknessChanged();
            }
        }

        /// <summary>
        /// Indicates whether slabs can be created using the documents rendering engine
        /// </summary>
        public bool CanCreateSlabs
        {
            get
            {
                if(RenderingProviders.ProviderType == RenderingProviders.RendererType.External)
                {
                    return false;
                }
                // Needs thickness data and more than one frame.
                return _sliceThicknesses.Count > 0 && _image.NumFrames > 1;
            }
        }

        /// <summary>
        /// Build an SR image from a set of frames in an <see cref="ImageDicomFileDocumentViewModel"/>
        /// </summary>
        /// <param name="image"></param>
        /// <param name="startFrame"></param>
        /// <param name="endFrame"></param>
        /// <param name="createViewMethod"></param>
        /// <returns></returns>
        private IDicomImageView CreateSlabFrame(ImageDicomFileDocumentViewModel image, int startFrame, int endFrame, Func<ImageDicomFileDocumentViewModel, int, bool, DicomImageView> createViewMethod)
        {
            if(image == null)
            {
                throw new ArgumentNullException("image cannot be null");
            }

            List<IDicomImageView> imageViewFrames = new List<IDicomImageView>(endFrame - startFrame);

            for (int i = startFrame; i < endFrame; i++)
            {
                IDicomImageView imView;
                // Reuses a cached view when present; new views are appended, so the cache index
                // matches the frame index only when frames are first requested in ascending order.
                if (_views.Count > i && _views[i] != null)
                {
                    imView = _views[i];
                }
                else
                {
                    imView = image.CreateView(createViewMethod.Invoke, i, false);
                    _views.Add(imView);
                }

                imageViewFrames.Add(imView);  
            }

            return new SlabImageView(image, imageViewFrames, false, SlabThickness);
        }

        /// <summary>
        /// This methods initializes the slab builder by prepopulating the slice thicknesses properties
        /// </summary>
        private void InitializeSlabBuilder()
        {
            Meltavex.Common.DicomData.Iod.MultiFrameFunctionalGroupsModuleIOD multiFrameIOD = _image.Model.GetIOD<Meltavex.Common.DicomData.Iod.MultiFrameFunctionalGroupsModuleIOD>();

            // Per-frame thicknesses take priority; shared groups are read only when no per-frame
            // value was found.
            if (multiFrameIOD.HasPerFrameFunctionalGroupsSequence)
            {
                foreach (Meltavex.Common.DicomData.Iod.MultiFrameFunctionalGroupsMacroModuleIOD frame in multiFrameIOD.PerframeFunctionalGroupsSequence)
                {
                    if (frame.HasPixelMeasuresSequence)
                    {
                        Meltavex.Common.DicomData.Iod.PixelMeasuresIOD pixelMeasures = frame.PixelMeasuresSequence.FirstOrDefault();
                        if (pixelMeasures != null && pixelMeasures.HasSliceThickness)
                        {
                            _sliceThicknesses.Add(pixelMeasures.SliceThickness);
                        }
                    }
                }
            }
            if (multiFrameIOD.HasSharedFunctionalGroupsSequence)
            {
                if (_sliceThicknesses.Count == 0)
                {
                    foreach (Meltavex.Common.DicomData.Iod.MultiFrameFunctionalGroupsMacroModuleIOD frame in multiFrameIOD.SharedFunctionalGroupsSequence)
                    {
                        if (frame.HasPixelMeasuresSequence)
                        {
                            Meltavex.Common.DicomData.Iod.PixelMeasuresIOD pixelMeasures = frame.PixelMeasuresSequence.FirstOrDefault();
                            if (pixelMeasures != null && pixelMeasures.HasSliceThickness)
                            {
                                _sliceThicknesses.Add(pixelMeasures.SliceThickness);
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_views != null)
                {
                    foreach (var view in _views)
                    {
                        ((IDisposable)view).Dispose();
                    }
                }
            }
            disposed = true;
        }
    }
}
