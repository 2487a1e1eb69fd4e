/*
 * Gives each default image label name the DICOM tag number it shows. Every member's value is the
 * uint of a DicomDataset.Tag, so casting a member to uint yields the tag to read. Converting a tag
 * number back to this enum yields a member with that value. Enum.ToString, Enum.Parse and
 * Enum.GetName go by these member names, so the names themselves matter as well as the numbers.
 */
using Meltavex.Libraries.Dicom;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// The tag each default image label shows, by label name. Each_Image_Size is the rows tag:
    /// DicomImageLabel.Create shows rows and columns together for it.
    /// </summary>
    public enum DicomLabelMappings : uint
    {
        /// <summary>
        /// Each cast is needed because DicomDataset.Tag is a different enum type from this
        /// uint-based one; the cast changes the type and keeps the number unchanged.
        /// </summary>
        AccessionNumber = (uint)DicomDataset.Tag.ACCESSION_NUMBER,
        AcquisitionTime = (uint)DicomDataset.Tag.ACQUISITION_TIME,
        Age = (uint)DicomDataset.Tag.PATIENT_AGE,
        /// <summary>
        /// The all-caps names here and below are kept as they stand. Renaming any member changes
        /// what ToString returns for it and what Enum.Parse accepts, even though its number stays
        /// the same.
        /// </summary>
        BODY_PART_THICKNESS = (uint)DicomDataset.Tag.BODY_PART_THICKNESS,
        COMPRESSION_FORCE = (uint)DicomDataset.Tag.COMPRESSION_FORCE,
        Contrast = (uint)DicomDataset.Tag.CONTRAST,
        ECHO_TRAIN_LEN = (uint)DicomDataset.Tag.ECHO_TRAIN_LENGTH,
        Each_Image_Size = (uint)DicomDataset.Tag.ROWS,
        EchoTime = (uint)DicomDataset.Tag.ECHO_TIME,
        ExposureTime = (uint)DicomDataset.Tag.EXPOSURE_TIME,
        FilterType = (uint)DicomDataset.Tag.FILTER_TYPE,
        FlipAngle = (uint)DicomDataset.Tag.FLIP_ANGLE,
        GantryDetectorTilt = (uint)DicomDataset.Tag.GANTRY_TILT,
        Gender = (uint)DicomDataset.Tag.PATIENT_GENDER,
        ImageNumber = (uint)DicomDataset.Tag.INSTANCE_NUMBER,
        ImagePositionPatient = (uint)DicomDataset.Tag.IMAGE_POSITION_PATIENT,
        InstitutionName = (uint)DicomDataset.Tag.INSTITUTION_NAME,
        InversionTime = (uint)DicomDataset.Tag.INVERSION_TIME,
        KVP = (uint)DicomDataset.Tag.KVP,
        Manufacturer = (uint)DicomDataset.Tag.MANUFACTURER,
        PatientDateOfBirth = (uint)DicomDataset.Tag.PATIENT_BIRTH_DATE,
        PatientID = (uint)DicomDataset.Tag.PATIENT_ID,
        PatientName = (uint)DicomDataset.Tag.PATIENT_NAME,
        PulseSequenceName = (uint)DicomDataset.Tag.PULSE_SEQUENCE_NAME,
        /// <summary>
        /// DicomTags calls this tag ReconstructionDiameter. The two types agree on the number but
        /// not on the name, so match members of the two types by number, not by name.
        /// </summary>
        RECONSTRUCTION_DIAMETER = (uint)DicomDataset.Tag.RECONSTRUCTION_DIAMETER,
        ReadingPhysiciansName = (uint)DicomDataset.Tag.PHYSICIAN_READING_STUDY,
        ReferringPhysiciansName = (uint)DicomDataset.Tag.REFERRING_PHYSICIAN,
        RepetitionTime = (uint)DicomDataset.Tag.REPETITION_TIME,
        SequenceVariant = (uint)DicomDataset.Tag.SEQUENCE_VARIANT,
        SeriesDescription = (uint)DicomDataset.Tag.SERIES_DESCRIPTION,
        SeriesNumber = (uint)DicomDataset.Tag.SERIES_NUMBER,
        SliceLocation = (uint)DicomDataset.Tag.SLICE_LOCATION,
        SliceThickness = (uint)DicomDataset.Tag.SLICE_THICKNESS,
        SpacingBetweenSlices = (uint)DicomDataset.Tag.SLICE_SPACING,
        StudyDate = (uint)DicomDataset.Tag.STUDY_DATE,
        StudyDescription = (uint)DicomDataset.Tag.STUDY_DESCRIPTION,
        StudyID = (uint)DicomDataset.Tag.STUDY_ID,
        StudyTime = (uint)DicomDataset.Tag.STUDY_TIME,
        TechnologistName = (uint)DicomDataset.Tag.TECHNICIAN,
        WindowCenter = (uint)DicomDataset.Tag.WINDOW_CENTER,
        XRayTubeCurrent = (uint)DicomDataset.Tag.XRAY_TUBE_CURRENT
    }
}
