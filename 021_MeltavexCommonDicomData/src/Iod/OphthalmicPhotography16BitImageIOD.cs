/*
 * Presents a 16-bit ophthalmic photography image as a set of module views over one element list,
 * plus an indexer that reads and writes pixel frames as streams. Each module property constructs a
 * new wrapper from the same elist reference, and none is cached on this object. The parameterless
 * constructor uses those views to preset the 16-bit pixel layout and the OP modality. The frame
 * indexer later reads Rows, Columns, BitsAllocated and SamplesPerPixel through a pixel-module view
 * to locate a frame inside a single packed pixel stream.
 */
using System.IO;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Summary description for OphthalmicPhotography16BitImageIOD.
    /// </summary>
    public sealed class OphthalmicPhotography16BitImageIOD : IODLegacy
    {
        public OphthalmicPhotography16BitImageIOD()
        {
            // BitsStored equal to BitsAllocated, with HighBit one below it, marks all 16 allocated
            // bits, bits 0 through 15, as sample data.
            ImagePixelModule.BitsAllocated = 16;
            ImagePixelModule.BitsStored = 16;
            ImagePixelModule.HighBit = 15;
            GeneralSeriesModule.Modality = "OP";
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one presets nothing and keeps whatever layout
        /// and modality the list already carries.
        /// </summary>
        public OphthalmicPhotography16BitImageIOD(ElementList el)
            : base(el)
        {

        }

        /// <summary>
        /// Each read builds a new wrapper over elist, so holding on to one view is not required to
        /// see later changes made through another.
        /// </summary>
        public PatientModuleIOD PatientModule
        {
            get
            {
                return new PatientModuleIOD(elist);
            }
        }

        public SpecimenIdentificationModule SpecimenIdentification
        {
            get
            {
                return new SpecimenIdentificationModule(elist);
            }
        }

        public ClinicalTrialSubjectModuleIOD ClinicalTrialSubjectModule
        {
            get
            {
                return new ClinicalTrialSubjectModuleIOD(elist);
            }
        }

        public GeneralStudyModuleIOD GeneralStudyModule
        {
            get
            {
                return new GeneralStudyModuleIOD(elist);
            }
        }

        public PatientStudyModuleIOD PatientStudyModule
        {
            get
            {
                return new PatientStudyModuleIOD(elist);
            }
        }

        public ClinicalTrialStudyModuleIOD ClinicalTrialStudyModule
        {
            get
            {
                return new ClinicalTrialStudyModuleIOD(elist);
            }
        }

        public GeneralSeriesModuleIOD GeneralSeriesModule
        {
            get
            {
                return new GeneralSeriesModuleIOD(elist);
            }
        }

        public ClinicalTrialSeriesModuleIOD ClinicalTrialSeriesModule
        {
            get
            {
                return new ClinicalTrialSeriesModuleIOD(elist);
            }
        }

        public SynchronizationModuleIOD SynchronizationModule
        {
            get
            {
                return new SynchronizationModuleIOD(elist);
            }
        }

        public GeneralEquipmentModuleIOD GeneralEquipmentModule
        {
            get
            {
                return new GeneralEquipmentModuleIOD(elist);
            }
        }

        public GeneralImageModuleIOD GeneralImageModule
        {
            get
            {
                return new GeneralImageModuleIOD(elist);
            }
        }

        public ImagePixelModuleIOD ImagePixelModule
        {
            get
            {
                return new ImagePixelModuleIOD(elist);
            }
        }

        public CineModuleIOD CineModule
        {
            get
            {
                return new CineModuleIOD(elist);
            }
        }

        public MultiFrameModuleIOD MultiFrameModule
        {
            get
            {
                return new MultiFrameModuleIOD(elist);
            }
        }

        public OphthalmicPhotographyImageModuleIOD OphthalmicPhotographyImage
        {
            get
            {
                return new OphthalmicPhotographyImageModuleIOD(elist);
            }
        }

        public OcularRegionImagedModuleIOD OcularRegionImaged
        {
            get
            {
                return new OcularRegionImagedModuleIOD(elist);
            }
        }

        public OphthalmicPhotographyAcquisitionParametersModuleIOD OphthalmicPhotographyAcquisitionParameters
        {
            get
            {
                return new OphthalmicPhotographyAcquisitionParametersModuleIOD(elist);
            }
        }

        public OphthalmicPhotographicParametersModuleIOD OphthalmicPhotographicParameters
        {
            get
            {
                return new OphthalmicPhotographicParametersModuleIOD(elist);
            }
        }

        // Mandatory
        public SOPCommonModuleIOD SOPCommonModule
        {
            get
            {
                return new SOPCommonModuleIOD(elist);
            }
        }

        public Stream this[int frameIndex]
        {
            get
            {
                // Both indexer accessors make sure a PixelData element exists before any frame
                // work, adding it as OB and then calling UpdatePixelDataVr.
                if (!elist.Exists(VrDictionary.Tags.PixelData))
                {
                    elist.Add(new Element(VrDictionary.Tags.PixelData, VR.OB));
                    UpdatePixelDataVr();
                }
                Element e = elist.Get(VrDictionary.Tags.PixelData);
                // VM picks the layout. Zero values means no pixel data, so null is returned. More
                // than one value means one stream per frame, chosen by index. Exactly one value
                // means every frame is packed into a single stream.
                if (e.VM == 0) return null;
                else if (e.VM > 1) return e.GetValue(frameIndex) as Stream;
                else
                {
                    // The as cast yields null when the stored value is not a Stream.
                    Stream s = e.GetValue(0) as Stream;
                    ImagePixelModuleIOD iod = new ImagePixelModuleIOD(elist);
                    // Frame offset in bytes is rows × columns × bytes per sample × samples per
                    // pixel × frameIndex. For 512 × 512 pixels, 16 bits and one sample, frame 2
                    // starts at 512 × 512 × 2 × 1 × 2 = 1,048,576, and frame 0 starts at 0.
                    s.Position = iod.Rows * iod.Columns * (iod.BitsAllocated / 8) * iod.SamplesPerPixel * frameIndex;
                    return s;
                }
            }
            set
            {
                if (!elist.Exists(VrDictionary.Tags.PixelData))
                {
                    elist.Add(new Element(VrDictionary.Tags.PixelData, VR.OB));
                    UpdatePixelDataVr();
                }
                Element e = elist.Get(VrDictionary.Tags.PixelData);
                // An index at or past the current value count goes through Add, and a lower index
                // replaces the existing value with SetValue. Writing index 0 while a single packed
                // stream is stored replaces that whole stream.
                if (e.VM <= frameIndex) e.Add((object)value);
                else e.SetValue(frameIndex, value);
            }
        }
    }
}
