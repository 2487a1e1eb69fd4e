/*
 * Wraps each named DICOM tag in a small struct that carries only the tag number. Implicit
 * conversions let one value be passed wherever a uint, a DicomDataset.Tag or an
 * ImageDicomFileDocumentViewModel.Tag is expected, with no cast at the call site. All values are
 * static readonly fields built from DicomDataset.Tag members, so every conversion starts from a
 * number that layer defines. The set overlaps with DicomLabelMappings but is wider, adding UIDs,
 * frame counts and flag tags that no default label uses.
 */
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// DICOM tags by name, for the label preferences and the view models. Each one converts to
    /// the tag number (as DicomLabel.DicomTag keeps it) and to the tag enums of both DICOM layers,
    /// DicomDataset.Tag and ImageDicomFileDocumentViewModel.Tag, which share the numbers.
    /// </summary>
    public static class DicomTags
    {
        /// <summary>
        /// One tag number.
        /// </summary>
        public struct Tag
        {
            /// <summary>
            /// The only state of the struct. A default(Tag), such as an unassigned field or array
            /// element, holds 0 and converts to tag number 0 in all three forms.
            /// </summary>
            private readonly uint _value;

            /// <summary>
            /// The only constructor, so every Tag built in code starts from a DicomDataset.Tag
            /// number; the cast keeps that number unchanged.
            /// </summary>
            public Tag(DicomDataset.Tag tag)
            {
                _value = (uint)tag;
            }

            /// <summary>
            /// Returns the stored number untouched, so a Tag can be used anywhere a plain uint is
            /// wanted.
            /// </summary>
            public static implicit operator uint(Tag tag)
            {
                return tag._value;
            }

            /// <summary>
            /// Round trip: new Tag(DicomDataset.Tag.PATIENT_ID) converted back gives
            /// DicomDataset.Tag.PATIENT_ID again, because both casts keep the same number.
            /// </summary>
            public static implicit operator DicomDataset.Tag(Tag tag)
            {
                return (DicomDataset.Tag)tag._value;
            }

            /// <summary>
            /// An enum cast does no checking, so a number this enum does not define still converts,
            /// to an unnamed value, rather than throwing.
            /// </summary>
            public static implicit operator ImageDicomFileDocumentViewModel.Tag(Tag tag)
            {
                return (ImageDicomFileDocumentViewModel.Tag)tag._value;
            }
        }

        /// <summary>
        /// Static readonly fields are set once, when DicomTags is first used. Reading one copies
        /// the struct, so a caller cannot change the shared values.
        /// </summary>
        public static readonly Tag AccessionNumber = new Tag(DicomDataset.Tag.ACCESSION_NUMBER);
        public static readonly Tag AcquisitionTime = new Tag(DicomDataset.Tag.ACQUISITION_TIME);
        public static readonly Tag Age = new Tag(DicomDataset.Tag.PATIENT_AGE);
        public static readonly Tag BODY_PART_THICKNESS = new Tag(DicomDataset.Tag.BODY_PART_THICKNESS);
        public static readonly Tag COMPRESSION_FORCE = new Tag(DicomDataset.Tag.COMPRESSION_FORCE);
        public static readonly Tag Contrast = new Tag(DicomDataset.Tag.CONTRAST);
        public static readonly Tag ECHO_TRAIN_LEN = new Tag(DicomDataset.Tag.ECHO_TRAIN_LENGTH);
        public static readonly Tag EchoNumbers = new Tag(DicomDataset.Tag.ECHO_NUMBERS);
        public static readonly Tag EchoTime = new Tag(DicomDataset.Tag.ECHO_TIME);
        public static readonly Tag ExposureTime = new Tag(DicomDataset.Tag.EXPOSURE_TIME);
        public static readonly Tag FilterType = new Tag(DicomDataset.Tag.FILTER_TYPE);
        public static readonly Tag FlipAngle = new Tag(DicomDataset.Tag.FLIP_ANGLE);
        public static readonly Tag GantryDetectorTilt = new Tag(DicomDataset.Tag.GANTRY_TILT);
        public static readonly Tag Gender = new Tag(DicomDataset.Tag.PATIENT_GENDER);
        /// <summary>
        /// ImageNumber and InstanceNumber both wrap INSTANCE_NUMBER, so they convert to equal uint
        /// and enum values. ImageNumber is the one whose name matches DicomLabelMappings.
        /// </summary>
        public static readonly Tag ImageNumber = new Tag(DicomDataset.Tag.INSTANCE_NUMBER);
        public static readonly Tag ImagePositionPatient = new Tag(DicomDataset.Tag.IMAGE_POSITION_PATIENT);
        public static readonly Tag InstanceNumber = new Tag(DicomDataset.Tag.INSTANCE_NUMBER);
        public static readonly Tag InstitutionName = new Tag(DicomDataset.Tag.INSTITUTION_NAME);
        public static readonly Tag InversionTime = new Tag(DicomDataset.Tag.INVERSION_TIME);
        public static readonly Tag KVP = new Tag(DicomDataset.Tag.KVP);
        public static readonly Tag Manufacturer = new Tag(DicomDataset.Tag.MANUFACTURER);
        public static readonly Tag MeltavexIsTeachingFile = new Tag(DicomDataset.Tag.NR_TEACHING_FILE_FLAG);
        public static readonly Tag MeltavexKeyObjectFlag = new Tag(DicomDataset.Tag.NR_KEY_IMAGE_FLAG);
        public static readonly Tag NumberOfFrames = new Tag(DicomDataset.Tag.NUMBER_OF_FRAMES);
        public static readonly Tag PatientDateOfBirth = new Tag(DicomDataset.Tag.PATIENT_BIRTH_DATE);
        public static readonly Tag PatientID = new Tag(DicomDataset.Tag.PATIENT_ID);
        public static readonly Tag PatientName = new Tag(DicomDataset.Tag.PATIENT_NAME);
        public static readonly Tag PulseSequenceName = new Tag(DicomDataset.Tag.PULSE_SEQUENCE_NAME);
        public static readonly Tag ReadingPhysiciansName = new Tag(DicomDataset.Tag.PHYSICIAN_READING_STUDY);
        public static readonly Tag ReconstructionDiameter = new Tag(DicomDataset.Tag.RECONSTRUCTION_DIAMETER);
        public static readonly Tag ReferringPhysiciansName = new Tag(DicomDataset.Tag.REFERRING_PHYSICIAN);
        public static readonly Tag RepetitionTime = new Tag(DicomDataset.Tag.REPETITION_TIME);
        public static readonly Tag RepresentativeFrameNumber = new Tag(DicomDataset.Tag.REPRESENTATIVE_FRAME_NUMBER);
        /// <summary>
        /// SOPInstanceUID, the series and study UIDs, NumberOfFrames, RepresentativeFrameNumber,
        /// EchoNumbers and the two flag tags above have no member in DicomLabelMappings.
        /// </summary>
        public static readonly Tag SOPInstanceUID = new Tag(DicomDataset.Tag.SOP_INSTANCE_UID);
        public static readonly Tag SequenceVariant = new Tag(DicomDataset.Tag.SEQUENCE_VARIANT);
        public static readonly Tag SeriesDescription = new Tag(DicomDataset.Tag.SERIES_DESCRIPTION);
        public static readonly Tag SeriesInstanceUID = new Tag(DicomDataset.Tag.SERIES_INSTANCE_UID);
        public static readonly Tag SeriesNumber = new Tag(DicomDataset.Tag.SERIES_NUMBER);
        public static readonly Tag SliceLocation = new Tag(DicomDataset.Tag.SLICE_LOCATION);
        public static readonly Tag SliceThickness = new Tag(DicomDataset.Tag.SLICE_THICKNESS);
        public static readonly Tag SpacingBetweenSlices = new Tag(DicomDataset.Tag.SLICE_SPACING);
        public static readonly Tag StudyDate = new Tag(DicomDataset.Tag.STUDY_DATE);
        public static readonly Tag StudyDescription = new Tag(DicomDataset.Tag.STUDY_DESCRIPTION);
        public static readonly Tag StudyID = new Tag(DicomDataset.Tag.STUDY_ID);
        public static readonly Tag StudyInstanceUID = new Tag(DicomDataset.Tag.STUDY_INSTANCE_UID);
        public static readonly Tag StudyTime = new Tag(DicomDataset.Tag.STUDY_TIME);
        public static readonly Tag TechnologistName = new Tag(DicomDataset.Tag.TECHNICIAN);
        public static readonly Tag WindowCenter = new Tag(DicomDataset.Tag.WINDOW_CENTER);
        public static readonly Tag XRayTubeCurrent = new Tag(DicomDataset.Tag.XRAY_TUBE_CURRENT);
    }
}
