/*
 * Keeps the viewer's overlay label settings: which DICOM tags are shown in six places (study
 * label, series label and the four image corners), chosen per modality, plus colour and font size
 * per label and per label type. Each place has a Hashtable that maps a modality string to an
 * ArrayList of Field; callers read and write it as ArrayLists of Preference through the Get…/Set…
 * pairs, and the getters return built-in defaults when no list is stored for that exact modality.
 * The Preference[] properties flatten the tables into rows and rebuild them, and the XmlIgnore
 * attributes leave these arrays, not the dictionary views, as the XML-serialized form.
 * GetDicomLabels loads the label catalog from the primary archive service, fills it with defaults
 * when it is empty, and GetStringFromLabelTags matches preferences against that catalog to build a
 * one-line description of a series.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerStatistics;
using Meltavex.Pacs.Plugins;
using static Meltavex.Applications.PacsViewer.ImageLabel;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.ComponentModel;

using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using Meltavex.Pacs.WPFCommon;

namespace Meltavex.Applications.PacsViewer.AppCore.Options
{
    using PACS = Meltavex.PACS.Services;

    public class LabelPreferences : PreferencesBase
    {
        /// <summary>
        /// Only GetFontSize gives these values meaning, as offsets from
        /// SystemFonts.DefaultFont.Size: SMALLEST -4, SMALLER -2, NORMAL 0, LARGER +3, LARGEST +6.
        /// </summary>
        public enum DicomLabelFontSizes
        {
            SMALLEST,
            SMALLER,
            NORMAL, 
            LARGER, 
            LARGEST
        }
        /// <summary>
        /// Colour and font settings for one catalog label, identified by DicomTag and Modality; the
        /// parameterless constructor leaves the colour White and the font size SMALLEST, the enum's
        /// first value.
        /// </summary>
        public class DicomLabelProperties
        {
            private Color _color = Color.White;
            public DicomLabelProperties() { }

            public DicomLabelProperties(uint dicomTag, string modality, DicomLabelFontSizes fontSize, Color color)
            {
                DicomTag = dicomTag;
                Modality = modality;
                FontSize = fontSize;
                _color = color;
            }

            public uint DicomTag { get; set; }
            public string Modality { get; set; }
            public DicomLabelFontSizes FontSize { get; set; }

            /// <summary>
            /// Not written to XML; the colour is persisted through LabelColorAsInt, which reads and
            /// writes the same backing field.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public Color LabelColor
            {
                get { return _color; }
                set { _color = value; }
            }

            /// <summary>
            /// Stores the colour as a 32-bit ARGB integer, so Color.White becomes -1 (0xFFFFFFFF).
            /// Color.FromArgb gives back an unnamed colour with the same ARGB. Color equality also
            /// compares the name, so test a round-tripped value against a named colour with
            /// ToArgb().
            /// </summary>
            public int LabelColorAsInt
            {
                get { return _color.ToArgb(); }
                set { _color = Color.FromArgb(value); }
            }

            /// <summary>
            /// Every copied member is a value type or a string, so the clone shares no mutable
            /// state with the source; CopyFields uses this to deep-copy _labelProperties.
            /// </summary>
            public DicomLabelProperties Clone()
            {
                return new DicomLabelProperties(DicomTag, Modality, FontSize, LabelColor);
            }

            /// <summary>
            /// Returns a point size and never stores it. If the system default is 8.25, LARGER
            /// gives 11.25 and SMALLEST gives 4.25; the default branch handles an integer cast into
            /// the enum that matches no named value.
            /// </summary>
            public float GetFontSize()
            {
                switch (FontSize)
                {
                    case DicomLabelFontSizes.LARGEST:
                        return SystemFonts.DefaultFont.Size + 6;
                    case DicomLabelFontSizes.LARGER:
                        return SystemFonts.DefaultFont.Size + 3;
                    case DicomLabelFontSizes.NORMAL:
                        return SystemFonts.DefaultFont.Size;
                    case DicomLabelFontSizes.SMALLER:
                        return SystemFonts.DefaultFont.Size - 2;
                    case DicomLabelFontSizes.SMALLEST:
                        return SystemFonts.DefaultFont.Size - 4;
                    default:
                        return SystemFonts.DefaultFont.Size;
                }

            }
        }

        /// <summary>
        /// Display settings for a whole LabelType rather than for one tag. The constructor leaves
        /// LevelProperties null, but CopyFields reads LevelProperties.DicomTag on every element, so
        /// each entry must get a non-null value before this object is copied.
        /// </summary>
        public class DicomLabelLevelProperties
        {
            public DicomLabelLevelProperties()
            {
                Type = LabelType.INFORMATION1;
                LevelProperties = null;
            }

            public LabelType Type { get; set; }
            public DicomLabelProperties LevelProperties { get; set; }
        }

        /// <summary>
        /// The key is a modality string, with "" for entries that apply to every modality. The
        /// value is an ArrayList of Field, and an empty list is a real setting that stops the
        /// defaults from being used. The tables are created with an initial capacity of 30 and a
        /// load factor of 1.0.
        /// </summary>
        Hashtable studyLabel = new Hashtable (30, 1.00f);
        Hashtable seriesLabel = new Hashtable(30, 1.00f);
        Hashtable upperLeftImageLabels = new Hashtable (30, 1.00f);
        Hashtable upperRightImageLabels = new Hashtable (30, 1.00f);
        Hashtable lowerLeftImageLabels = new Hashtable (30, 1.00f);
        Hashtable lowerRightImageLabels = new Hashtable (30, 1.00f);
        /// <summary>
        /// The key is Modality concatenated with the decimal DicomTag, so modality "MR" with tag 42
        /// gives "MR42"; a null Modality adds nothing, so the key is then the tag alone.
        /// </summary>
        Dictionary<string, DicomLabelProperties> _labelProperties = new Dictionary<string, DicomLabelProperties>();

        /// <summary>
        /// Every new instance starts with the nine default per-type entries, so
        /// LabelLevelProperties is non-null until a caller or a deserializer assigns a different
        /// array.
        /// </summary>
        public LabelPreferences()
        {
            LabelLevelProperties = GetDefaultLabelLevelProperties();
        }

        /// <summary>
        /// Returns the live dictionary and not a copy, so callers that add or remove entries change
        /// this object's state directly.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Dictionary<string, DicomLabelProperties> LabelProperties
        {
            get { return _labelProperties; }
        }
        /// <summary>
        /// The getter returns a snapshot of the values in dictionary enumeration order; changing
        /// the returned array does not affect the dictionary.
        /// </summary>
        public DicomLabelProperties[] LabelPropertiesList
        {
            get
            {
                List<DicomLabelProperties> list = new List<DicomLabelProperties>();
                list.AddRange(_labelProperties.Values);
                return list.ToArray();
            }
            set
            {
                // A null assignment leaves the existing entries untouched instead of clearing
                // them.
                if (value == null) return;

                // The dictionary is rebuilt from scratch with keys derived as described for
                // _labelProperties. Two elements that give the same key make Dictionary.Add throw,
                // leaving only the elements added before the duplicate.
                _labelProperties.Clear();
                foreach (var p in value)
                    _labelProperties.Add(p.Modality + p.DicomTag, p);
            }
        }

        /// <summary>
        /// One entry per LabelType in the default set; CopyFields requires this array to be
        /// non-null on the source, because Array.ConvertAll throws on a null array.
        /// </summary>
        public DicomLabelLevelProperties[] LabelLevelProperties
        {
            get;
            set;
        }

        /// <summary>
        /// A public-field row used both by the getters and setters and by the serialized arrays.
        /// modality is the Hashtable key the row belongs to. dicomLabelModality must equal the
        /// Modality of a catalog entry with the same tag for GetStringFromLabelTags to show it. In
        /// the serialized arrays, tag 0 marks a modality whose list is empty.
        /// </summary>
        public class Preference
        {
            public string modality;
            public string dicomLabelModality;
            public uint tag;
            public bool newLine;

            public Preference() { }
            public Preference(string modality, string dicomLabelModality, uint tag, bool newLine)
            {
                this.modality = modality;
                this.dicomLabelModality = dicomLabelModality;
                this.tag = tag;
                this.newLine = newLine;
            }
        }

        /// <summary>
        /// The stored form of a Preference without its owning modality, because the Hashtable key
        /// already supplies it; GetListFromModality and GetArrayFromHashtable add the key back when
        /// they rebuild Preferences.
        /// </summary>
        private class Field
        {
            public string dicomLabelModality;
            public uint tag;
            public bool newLine;

            public Field(string dicomLabelModality, uint tag, bool newLine)
            {
                this.dicomLabelModality = dicomLabelModality;
                this.tag = tag;
                this.newLine = newLine;
            }
        }

        /// <summary>
        /// All six array properties follow the same pattern: the getter flattens one table through
        /// GetArrayFromHashtable, and the setter replaces the table's entire contents through
        /// LoadHashtableFromArray.
        /// </summary>
        public Preference[] StudyLabelPreferences
        {
            get
            {
                return GetArrayFromHashtable(studyLabel);
            }
            set
            {
                LoadHashtableFromArray(value, studyLabel);
            }
        }

        public Preference[] SeriesLabelPreferences
        {
            get
            {
                return GetArrayFromHashtable(seriesLabel);
            }
            set
            {
                LoadHashtableFromArray(value, seriesLabel);
            }
        }

        public Preference[] UpperLeftImageLabelPreferences
        {
            get
            {
                return GetArrayFromHashtable(upperLeftImageLabels);
            }
            set
            {
                LoadHashtableFromArray(value, upperLeftImageLabels);
            }
        }

        public Preference[] UpperRightImageLabelPreferences
        {
            get
            {
                return GetArrayFromHashtable(upperRightImageLabels);
            }
            set
            {
                LoadHashtableFromArray(value, upperRightImageLabels);
            }
        }

        public Preference[] LowerLeftImageLabelPreferences
        {
            get
            {
                return GetArrayFromHashtable(lowerLeftImageLabels);
            }
            set
            {
                LoadHashtableFromArray(value, lowerLeftImageLabels);
            }
        }

        public Preference[] LowerRightImageLabelPreferences
        {
            get
            {
                return GetArrayFromHashtable(lowerRightImageLabels);
            }
            set
            {
                LoadHashtableFromArray(value, lowerRightImageLabels);
            }
        }

        /// <summary>
        /// Takes on another instance's settings; the argument must be a LabelPreferences, or the
        /// cast below throws InvalidCastException.
        /// </summary>
        public override void CopyFields(PreferencesBase otherPrefs)
        {
            base.CopyFields(otherPrefs);

            LabelPreferences otherLabelPrefs = (LabelPreferences)otherPrefs;
            // Hashtable.Clone is shallow, so the new tables share their ArrayList values with
            // otherPrefs. This class never adds to a list it has already stored: the Set… methods
            // put in a new list, and LoadHashtableFromArray clears the table before creating new
            // lists.
            studyLabel = (Hashtable)otherLabelPrefs.studyLabel.Clone();
            seriesLabel = (Hashtable)otherLabelPrefs.seriesLabel.Clone();
            upperLeftImageLabels = (Hashtable)otherLabelPrefs.upperLeftImageLabels.Clone();
            upperRightImageLabels = (Hashtable)otherLabelPrefs.upperRightImageLabels.Clone();
            lowerLeftImageLabels = (Hashtable)otherLabelPrefs.lowerLeftImageLabels.Clone();
            lowerRightImageLabels = (Hashtable)otherLabelPrefs.lowerRightImageLabels.Clone();

            // Level properties are deep-copied element by element, so later colour or font changes
            // on either instance do not reach the other.
            LabelLevelProperties = Array.ConvertAll(otherLabelPrefs.LabelLevelProperties,
                levelProperty =>
                {
                    return new DicomLabelLevelProperties()
                    {
                        Type = levelProperty.Type,
                        LevelProperties = new DicomLabelProperties(levelProperty.LevelProperties.DicomTag, levelProperty.LevelProperties.Modality,
                        levelProperty.LevelProperties.FontSize, levelProperty.LevelProperties.LabelColor)
                    };
                }
            );

            // The entries are cloned one by one under the source's existing keys rather than
            // rebuilt from Modality and DicomTag, so a key that no longer matches its value is
            // copied as it is.
            _labelProperties.Clear();
            foreach (var k in otherLabelPrefs._labelProperties.Keys)
                _labelProperties.Add(k, otherLabelPrefs._labelProperties[k].Clone());
        }

        /// <summary>
        /// Reads the label catalog from the primary archive's label service and returns it. When
        /// the service has no labels it is filled with the defaults below and read again;
        /// afterwards the Image Index entry is added if it is missing, and any entry with tag 0 is
        /// removed from the service.
        /// </summary>
        public static List<PACS.DicomLabelInfo> GetDicomLabels()
        {
            // Each call resolves the service through App.Instance, so the primary archive data
            // source must be set up before the first call.
            PACS.IDicomLabelsData dicomLabelsData = App.Instance.DataSources.PrimaryArchive.GetMeltavexServiceInterface<PACS.IDicomLabelsData>();
            List<PACS.DicomLabelInfo> labels = dicomLabelsData.ReadDicomLabels();
            if (labels.Count == 0)
            {
                // Entries with Modality "" apply to every modality. A tag shown only for some
                // modalities gets one entry per modality, for example SliceLocation for MR, CT and
                // PT, because lookups match tag and modality together. An empty Label seeds the
                // entry with no text prefix.
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.StudyDate, Modality = "", Name = "Study Date", Label = "Study Date", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.StudyTime, Modality = "", Name = "Study Time", Label = "Study Time", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.AcquisitionTime, Modality = "", Name = "Acquisition Time", Label = "Acq. Time", Level = PACS.DicomLabelLevel.IMAGE });

                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.StudyID, Modality = "", Name = "Exam Number", Label = "EX", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.SeriesNumber, Modality = "", Name = "Series Number", Label = "SE", Level = PACS.DicomLabelLevel.SERIES });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.ImageNumber, Modality = "", Name = "Image Number", Label = "IM", Level = PACS.DicomLabelLevel.IMAGE });

                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.Manufacturer, Modality = "", Name = "Manufacturer", Label = "", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.SliceLocation, Modality = "MR", Name = "Slice Position", Label = "SP", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.SliceLocation, Modality = "CT", Name = "Slice Position", Label = "SP", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.SliceLocation, Modality = "PT", Name = "Slice Position", Label = "SP", Level = PACS.DicomLabelLevel.IMAGE });

                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.AccessionNumber, Modality = "", Name = "Accession Number", Label = "ACC#", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.PatientName, Modality = "", Name = "Patient Name", Label = "", Level = PACS.DicomLabelLevel.PATIENT });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.InstitutionName, Modality = "", Name = "Institution", Label = "", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.PatientID, Modality = "", Name = "Patient ID", Label = "ID", Level = PACS.DicomLabelLevel.PATIENT });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.Age, Modality = "", Name = "Patient Age", Label = "", Level = PACS.DicomLabelLevel.PATIENT });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.Gender, Modality = "", Name = "Patient Gender", Label = "", Level = PACS.DicomLabelLevel.PATIENT });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.PatientDateOfBirth, Modality = "", Name = "Birth Date", Label = "DOB", Level = PACS.DicomLabelLevel.PATIENT });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.ReferringPhysiciansName, Modality = "", Name = "Referring Physician", Label = "DOC", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.ReadingPhysiciansName, Modality = "", Name = "Radiologist", Label = "RAD", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.TechnologistName, Modality = "", Name = "Technologist", Label = "TECH", Level = PACS.DicomLabelLevel.STUDY });

                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.ECHO_TRAIN_LEN, Modality = "MR", Name = "Echo Train Length", Label = "ETL", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.PulseSequenceName, Modality = "MR", Name = "Pulse Sequence Name", Label = "PS", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.RepetitionTime, Modality = "MR", Name = "Repetition Time", Label = "TR", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.EchoTime, Modality = "MR", Name = "Echo Time", Label = "TE", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.InversionTime, Modality = "MR", Name = "Inversion Time", Label = "TI", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.FlipAngle, Modality = "MR", Name = "Flip Angle", Label = "Flip", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.SequenceVariant, Modality = "MR", Name = "Sequence Variant", Label = "SV", Level = PACS.DicomLabelLevel.IMAGE });

                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.COMPRESSION_FORCE, Modality = "MG", Name = "Compression Force", Label = "Compression Force", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.BODY_PART_THICKNESS, Modality = "MG", Name = "Body Part Thickness", Label = "BP Thickness", Level = PACS.DicomLabelLevel.IMAGE });

                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.GantryDetectorTilt, Modality = "CT", Name = "Gantry Tilt", Label = "Gantry Tilt", Level = PACS.DicomLabelLevel.IMAGE });

                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.ImagePositionPatient, Modality = "", Name = "Image Position", Label = "PPos", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.KVP, Modality = "CT", Name = "KVP", Label = "KVP", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.KVP, Modality = "CR", Name = "KVP", Label = "KVP", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.KVP, Modality = "DR", Name = "KVP", Label = "KVP", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.KVP, Modality = "DX", Name = "KVP", Label = "KVP", Level = PACS.DicomLabelLevel.IMAGE });

                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.XRayTubeCurrent, Modality = "CT", Name = "X-Ray Tube Current", Label = "MA's", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.XRayTubeCurrent, Modality = "CR", Name = "X-Ray Tube Current", Label = "MA's", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.XRayTubeCurrent, Modality = "DR", Name = "X-Ray Tube Current", Label = "MA's", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.XRayTubeCurrent, Modality = "DX", Name = "X-Ray Tube Current", Label = "MA's", Level = PACS.DicomLabelLevel.STUDY });

                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.ExposureTime, Modality = "CT", Name = "Exposure Time", Label = "Exposure Time", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.ExposureTime, Modality = "CR", Name = "Exposure Time", Label = "Exposure Time", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.ExposureTime, Modality = "DR", Name = "Exposure Time", Label = "Exposure Time", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.ExposureTime, Modality = "DX", Name = "Exposure Time", Label = "Exposure Time", Level = PACS.DicomLabelLevel.STUDY });

                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.FilterType, Modality = "CT", Name = "Target Filter", Label = "Target Filter", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.FilterType, Modality = "MG", Name = "Target Filter", Label = "Target Filter", Level = PACS.DicomLabelLevel.STUDY });

                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.SliceThickness, Modality = "MR", Name = "Slice Thickness", Label = "ST", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.SliceThickness, Modality = "CT", Name = "Slice Thickness", Label = "ST", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.SliceThickness, Modality = "PT", Name = "Slice Thickness", Label = "ST", Level = PACS.DicomLabelLevel.IMAGE });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.SpacingBetweenSlices, Modality = "MR", Name = "Slice Spacing", Label = "SSp", Level = PACS.DicomLabelLevel.SERIES });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.SpacingBetweenSlices, Modality = "CT", Name = "Slice Spacing", Label = "SSp", Level = PACS.DicomLabelLevel.SERIES });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.SpacingBetweenSlices, Modality = "PT", Name = "Slice Spacing", Label = "SSp", Level = PACS.DicomLabelLevel.SERIES });

                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.ReconstructionDiameter, Modality = "", Name = "FOV", Label = "FOV", Level = PACS.DicomLabelLevel.STUDY });
                // This entry uses a literal tag value rather than a DicomTags constant.
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = 0x00280011u, Modality = "", Name = "Image Width & Height", Label = "(X x Y)", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.Contrast, Modality = "", Name = "Contrast", Label = "C", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.WindowCenter, Modality = "", Name = "Window/Level", Label = "", Level = PACS.DicomLabelLevel.IMAGE });

                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.StudyDescription, Modality = "", Name = "Study Description", Label = "", Level = PACS.DicomLabelLevel.STUDY });
                dicomLabelsData.UpdateDicomLabel(new PACS.DicomLabel() { DicomTag = DicomTags.SeriesDescription, Modality = "", Name = "Series Description", Label = "", Level = PACS.DicomLabelLevel.SERIES });

                // The list is read again rather than built locally, so the result has exactly the
                // DicomLabelInfo values the service stored.
                labels = dicomLabelsData.ReadDicomLabels();
            }

            // Add the hard coded label 'Image Index'
            if(!labels.Exists(l=>l.DicomTag == 0x00010001u))
            {
                // The label is saved to the service and also appended to the list already in
                // memory, so this call's result includes it without another read; Level is cast to
                // int to fit the DicomLabelInfo field.
                PACS.DicomLabel imageIndexLabel = new PACS.DicomLabel() { DicomTag = 0x00010001u, Modality = "", Name = Strings.Image_Index, Label = Strings.Image_Index, Level = PACS.DicomLabelLevel.SERIES };
                dicomLabelsData.UpdateDicomLabel(imageIndexLabel);
                labels.Add(new PACS.DicomLabelInfo() { DicomTag = imageIndexLabel.DicomTag, Label = imageIndexLabel.Label, Level = (int)imageIndexLabel.Level, Modality = imageIndexLabel.Modality, Name = imageIndexLabel.Name } );
            }

            // Remove defunct label 'Current Study'
            var currentStudyLabel = labels.Find(l => l.DicomTag == 0);
            // The entry is removed from the service only; the list returned by this call still
            // contains it, and later calls will no longer see it.
            if(currentStudyLabel != null)
                dicomLabelsData.RemoveDicomLabel(currentStudyLabel);

            return labels;
        }


        /// <summary>
        /// Builds nine new entries on every call, one for each LabelType listed, with tag 0, a null
        /// modality and NORMAL size because they apply to a type and not to a tag. When
        /// DicomImageView.Using8BitDisplay is true all nine are White; otherwise each type gets its
        /// own colour. ANNOTATION is White in both cases.
        /// </summary>
        public static DicomLabelLevelProperties[] GetDefaultLabelLevelProperties()
        {
            return new DicomLabelLevelProperties[]
            {
                new DicomLabelLevelProperties() { Type = LabelType.INFORMATION1, LevelProperties = 
                        new DicomLabelProperties(0, null, DicomLabelFontSizes.NORMAL, DicomImageView.Using8BitDisplay ? Color.White : Color.Turquoise) },
                new DicomLabelLevelProperties() { Type = LabelType.INFORMATION2 , 
                        LevelProperties = new DicomLabelProperties(0, null, DicomLabelFontSizes.NORMAL, DicomImageView.Using8BitDisplay ? Color.White : Color.DarkCyan)},
                new DicomLabelLevelProperties() { Type = LabelType.INFORMATION3 , 
                        LevelProperties = new DicomLabelProperties(0, null, DicomLabelFontSizes.NORMAL, DicomImageView.Using8BitDisplay ? Color.White : Color.MediumOrchid)},
                new DicomLabelLevelProperties() { Type = LabelType.INFORMATION4 , 
                        LevelProperties = new DicomLabelProperties(0, null, DicomLabelFontSizes.NORMAL, DicomImageView.Using8BitDisplay ? Color.White : Color.DarkGoldenrod)},
                new DicomLabelLevelProperties() { Type = LabelType.INFORMATION5 , 
                        LevelProperties = new DicomLabelProperties(0, null, DicomLabelFontSizes.NORMAL, DicomImageView.Using8BitDisplay ? Color.White : Color.Cyan)},
                new DicomLabelLevelProperties() { Type = LabelType.NOTIFICATION , 
                        LevelProperties = new DicomLabelProperties(0, null, DicomLabelFontSizes.NORMAL, DicomImageView.Using8BitDisplay ? Color.White : Color.Yellow)},
                new DicomLabelLevelProperties() { Type = LabelType.WARNING , 
                        LevelProperties = new DicomLabelProperties(0, null, DicomLabelFontSizes.NORMAL, DicomImageView.Using8BitDisplay ? Color.White : Color.Magenta)},
                new DicomLabelLevelProperties() { Type = LabelType.ERROR , 
                        LevelProperties = new DicomLabelProperties(0, null, DicomLabelFontSizes.NORMAL, DicomImageView.Using8BitDisplay ? Color.White : Color.Red)},
                new DicomLabelLevelProperties() { Type = LabelType.ANNOTATION , 
                        LevelProperties = new DicomLabelProperties(0, null, DicomLabelFontSizes.NORMAL, Color.White)},
            };
        }

        // returns a string for the the label preference tags for the given image
        public string GetStringFromLabelTags(ArrayList labelPrefs, DisplaySetDocumentViewModel seriesDoc)
        {
            
            // An aggregate document returns its series description directly, without reading any
            // image.
            if (seriesDoc != null && seriesDoc.IsAggregate)
                return seriesDoc.DocumentData.SeriesDescription;

            // A null document or one with no images gives "", which also keeps the
            // FirstVisibleImageIdx lookup below from running on an empty series.
            if (seriesDoc == null || seriesDoc.ImageCount == 0)
                return "";

            // The initial capacity is an estimate of 15 characters per preference; the builder
            // grows as needed.
            StringBuilder buf = new StringBuilder(15 * labelPrefs.Count);

            // The shared catalog on App.Instance is used as is. A preference whose tag and
            // dicomLabelModality match no catalog entry is skipped completely, with no value and
            // no separator.
            List<PACS.DicomLabelInfo> dicomLabels = App.Instance.DicomLabels;

            // Only the first visible image supplies tag values, so image-level tags show that one
            // image's values.
            var docfile = seriesDoc[seriesDoc.FirstVisibleImageIdx];
            foreach (LabelPreferences.Preference pref in labelPrefs)
            {
                PACS.DicomLabelInfo label = dicomLabels.Find(dicomLabel => dicomLabel.DicomTag == pref.tag && dicomLabel.Modality == pref.dicomLabelModality);

                if (label != null)
                {
                    string tagString = "";
                    // If the image failed to load, tagString stays "" but the separator is still
                    // appended, and the final trim removes the leftovers. The last argument is
                    // true only when the matched catalog entry's tag equals
                    // DicomLabelMappings.PatientName.
                    if (docfile.LoadException == null)
                        docfile.ImageView.DicomImage.GetString((ImageDicomFileDocumentViewModel.Tag)pref.tag, ref tagString, label.DicomTag == (uint)DicomLabelMappings.PatientName);

                    buf.AppendFormat("{0} - ", tagString);
                }
            }

            // Values "A" and "B" build "A - B - ", which is trimmed to "A - B". TrimEnd strips
            // every trailing space and hyphen, so a last value that itself ends in '-' also loses
            // it, and a result made only of empty values becomes "".
            return buf.ToString().TrimEnd(new char[] {' ', '-' });
        }

        // returns an ArrayList of prefrences for the given modality
        public ArrayList GetStudyLabelTags(string modality)
        {
            // The stored list is returned only when the exact modality key exists, even if that
            // list is empty; otherwise the defaults are returned. Each call returns new Preference
            // objects, so callers may change them without affecting the table.
            ArrayList ret = new ArrayList();
            if ( !GetListFromModality (studyLabel, modality, ret))
                ret = GetDefaultStudyLabel();
            return ret;
        }

        // sets the study label prefrences for the given modality
        public void SetStudyLabelTags(string modality, ArrayList prefList)
        {
            // The caller's list is copied into new Field objects and replaces the whole entry for
            // that modality; storing an empty list stops the defaults from being returned until
            // the entry is set again.
            SetPrefsByModality(studyLabel, modality, prefList);
        }

        // returns an arraylist of prefrences for the given modality
        public ArrayList GetSeriesLabelTags (string modality)
        {
            ArrayList ret = new ArrayList ();
            if ( ! GetListFromModality (seriesLabel, modality, ret))
                ret = GetDefaultSeriesLabel();
            return ret;
        }

        // sets the series label prefrences for the given modality
        public void SetSeriesLabelTags(string modality, ArrayList prefList)
        {
            SetPrefsByModality(seriesLabel, modality, prefList);
        }

        // returns the arraylist of prerfences for the upper left image overlay
        public ArrayList GetUpperLeftImageLabelTags(string modality)
        {
            // GetListFromModality fills ret only when the modality key exists; otherwise ret is
            // replaced by the defaults for this modality.
            ArrayList ret = new ArrayList();
            if ( ! GetListFromModality (upperLeftImageLabels, modality, ret))
                ret = GetDefaultUpperLeftImageLabels(modality);
            return ret;
        }

        // sets the upper left image overlay arraylist of prefs.
        public void SetUpperLeftImageLabelTags(string modality, ArrayList prefList)
        {
            SetPrefsByModality(upperLeftImageLabels, modality, prefList);
        }

        // returns the arraylist of prerfences for the upper right image overlay
        public ArrayList GetUpperRightImageLabelTags(string modality)
        {
            ArrayList ret = new ArrayList();
            if ( ! GetListFromModality (upperRightImageLabels, modality, ret))
                ret = GetDefaultUpperRightImageLabels (modality);
            return ret;
        }

        // sets the upper right image overlay arraylist of prefs.
        public void SetUpperRightImageLabelTags(string modality, ArrayList prefList)
        {
            SetPrefsByModality(upperRightImageLabels, modality, prefList);
        }

        // returns the arraylist of prerfences for the lower left image overlay
        public ArrayList GetLowerLeftImageLabelTags(string modality)
        {
            ArrayList ret = new ArrayList();
            if ( ! GetListFromModality (lowerLeftImageLabels, modality, ret))
                ret = GetDefaultLowerLeftImageLabels(modality);
            return ret;
        }

        // sets the lower left image overlay arraylist of prefs.
        public void SetLowerLeftImageLabelTags(string modality, ArrayList prefList)
        {
            SetPrefsByModality(lowerLeftImageLabels, modality, prefList);
        }

        // returns the arraylist of prerfences for the lower right image overlay
        public ArrayList GetLowerRightImageLabelTags(string modality)
        {
            ArrayList ret = new ArrayList();
            if ( ! GetListFromModality (lowerRightImageLabels, modality, ret))
                ret = GetDefaultLowerRightImageLabels (modality);
            return ret;
        }

        // sets the lower right image overlay arraylist of prefs.
        public void SetLowerRightImageLabelTags(string modality, ArrayList prefList)
        {
            SetPrefsByModality(lowerRightImageLabels, modality, prefList);
        }

        // combines all the preferences from each label preference ArrayList and returns
        // an ArrayList containing only the tags being used by all label preferences.
        public List<uint> GetTagsUsedByModality(string modality)
        {
            // Combines the six effective lists, with defaults wherever no exact entry exists, and
            // keeps each tag once, in the order it first appears. Tags are compared without regard
            // to dicomLabelModality, so PatientName, which is in both the default study label and
            // the default upper-right list, is returned once.
            List<uint> tags = new List<uint>(100);
            ArrayList prefs = new ArrayList(100);
            prefs.AddRange(GetStudyLabelTags(modality));
            prefs.AddRange(GetSeriesLabelTags(modality));
            prefs.AddRange(GetUpperLeftImageLabelTags(modality));
            prefs.AddRange(GetUpperRightImageLabelTags(modality));
            prefs.AddRange(GetLowerLeftImageLabelTags(modality));
            prefs.AddRange(GetLowerRightImageLabelTags(modality));

            foreach (LabelPreferences.Preference p in prefs)
            {
                if (!tags.Contains(p.tag))
                    tags.Add(p.tag);
            }
            return tags;
        }

        /// Utilities for conversion to and from persistent storage /////

        private Preference[] GetArrayFromHashtable(Hashtable table)
        {
            // Works in two passes over the same enumerator: the first sizes the array and the
            // second fills it. Rows follow Hashtable enumeration order, not insertion order.
            IDictionaryEnumerator eTable = table.GetEnumerator();

            // count the number of prefs for all modalities
            int totalPrefs = 0;
            // An empty list still counts as one row, so a modality whose labels were all cleared
            // survives the round trip. For {"": [a, b, c], "CT": []} the array has 4 rows.
            while (eTable.MoveNext())
                totalPrefs += Math.Max(1, ((ArrayList)eTable.Value).Count);

            Preference[] arr = new Preference[totalPrefs];
            eTable.Reset();
            int i = 0;
            while (eTable.MoveNext())
            {
                string modality = (string)eTable.Key;
                if (((ArrayList)eTable.Value).Count > 0)
                {
                    foreach (LabelPreferences.Field field in ((ArrayList)eTable.Value))
                        arr[i++] = new Preference(modality, field.dicomLabelModality, field.tag, field.newLine);
                }
                else
                {
                    // The placeholder row has tag 0, which LoadHashtableFromArray reads as "create
                    // the key with an empty list" and never as a label.
                    arr[i++] = new Preference(modality, modality, 0, true);
                }
            }
            return arr;
        }

        /// <summary>
        /// Rebuilds the table by grouping rows on pref.modality. The table is cleared first, so all
        /// earlier entries are lost. A null array throws while being enumerated, after the clear
        /// has already run.
        /// </summary>
        private void LoadHashtableFromArray(Preference[] array, Hashtable table)
        {
            table.Clear();

            foreach (LabelPreferences.Preference pref in array)
            {
                string modality = pref.modality;
                ArrayList list = (ArrayList)table[modality];
                if (list == null)
                {
                    list = new ArrayList();
                    table[modality] = list;
                }
                // A tag-0 row only makes sure the modality key exists; its dicomLabelModality and
                // newLine are dropped. Together with the placeholder written by
                // GetArrayFromHashtable, this keeps empty lists empty across save and load.
                if (pref.tag != 0)
                    list.Add(new LabelPreferences.Field(pref.dicomLabelModality, pref.tag, pref.newLine));
            }
        }

        // Retrieves an arraylist of prefrences into the passed in label by the modality specified.  
        // returns true if the modality was found, false if it wasn't found.
        private bool GetListFromModality(Hashtable table, string modality, ArrayList list)
        {
            // Hashtable.Contains throws on a null key, so modality must not be null; the empty
            // string is the key for settings that apply to every modality.
            if (table.Contains(modality))
            {
                foreach (LabelPreferences.Field field in ((ArrayList)table[modality]))
                    list.Add(new Preference(modality, field.dicomLabelModality, field.tag, field.newLine));
                // Returns true only for an exact key; a stored empty list still counts as found.
                return true;
            }

            if (modality != "")
                GetListFromModality(table, "", list);

            return false;
        }

        // sets the arraylist of prefrences based on modality
        private void SetPrefsByModality(Hashtable table, string modality, ArrayList prefs)
        {
            // Converting to Field drops each Preference's own modality field, so the modality
            // argument alone decides where the list is stored.
            ArrayList list = new ArrayList(prefs.Count);

            foreach (Preference p in prefs)
                list.Add(new LabelPreferences.Field(p.dicomLabelModality, p.tag, p.newLine));

            // The new list is not the caller's ArrayList, so later changes to prefList do not
            // reach the stored setting.
            table[modality] = list;
        }

        /// <summary>
        /// The same four rows for every modality; the empty dicomLabelModality matches the catalog
        /// entries seeded with Modality "".
        /// </summary>
        private ArrayList GetDefaultStudyLabel()
        {
            return new ArrayList (new Preference[] {
                new Preference ("", "", (uint)DicomLabelMappings.PatientName, false),
                new Preference ("", "", (uint)DicomLabelMappings.StudyDate, false),
                new Preference ("", "", (uint)DicomLabelMappings.StudyTime, false),
                new Preference ("", "", (uint)DicomLabelMappings.StudyDescription, false)
            });
        }

        /// <summary>
        /// The same two rows for every modality.
        /// </summary>
        private ArrayList GetDefaultSeriesLabel()
        {
            return new ArrayList(new Preference[] {
                new Preference ("", "", (uint)DicomLabelMappings.SeriesNumber, false),
                new Preference ("", "", (uint)DicomLabelMappings.SeriesDescription, false)  
            });
        }

        /// <summary>
        /// Rows for a single modality use that modality as both the owner and dicomLabelModality,
        /// so they match the per-modality catalog entries. "CT", "MR" and "PT" get 9 rows; any
        /// other modality gets the 8 shared rows.
        /// </summary>
        private ArrayList GetDefaultUpperLeftImageLabels(string modality)
        {
            ArrayList prefs = new ArrayList();
            prefs.Add(new Preference ("", "", (uint)DicomLabelMappings.StudyDate, true));
            prefs.Add(new Preference ("", "", (uint)DicomLabelMappings.StudyTime, true));
            prefs.Add(new Preference ("", "", (uint)DicomLabelMappings.AcquisitionTime, true));
            prefs.Add(new Preference ("", "", (uint)DicomLabelMappings.StudyID, false));
            prefs.Add(new Preference ("", "", (uint)DicomLabelMappings.SeriesNumber, false));
            prefs.Add(new Preference ("", "", (uint)DicomLabelMappings.ImageNumber, true));
            prefs.Add(new Preference ("", "", (uint)DicomLabelMappings.Manufacturer, true));
            prefs.Add(new Preference ("", "", (uint)DicomLabelMappings.AccessionNumber, true));

            if (modality == "CT" || modality == "MR" || modality == "PT")
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.SliceLocation, true));

            return prefs;
        }

        /// <summary>
        /// The modality argument does not change the result; all nine rows are shared and match
        /// catalog entries with Modality "".
        /// </summary>
        private ArrayList GetDefaultUpperRightImageLabels(string modality)
        {
            return new ArrayList(new Preference[] {
                new Preference ("", "", (uint)DicomLabelMappings.PatientName, true),
                new Preference ("", "", (uint)DicomLabelMappings.InstitutionName, true),
                new Preference ("", "", (uint)DicomLabelMappings.PatientID, false),
                new Preference ("", "", (uint)DicomLabelMappings.Age, false),
                new Preference ("", "", (uint)DicomLabelMappings.Gender, true),
                new Preference ("", "", (uint)DicomLabelMappings.PatientDateOfBirth, true),
                new Preference ("", "", (uint)DicomLabelMappings.ReferringPhysiciansName, true),
                new Preference ("", "", (uint)DicomLabelMappings.ReadingPhysiciansName, true),
                new Preference ("", "", (uint)DicomLabelMappings.TechnologistName, true)
            });
        }

        /// <summary>
        /// The order of the blocks below is the order of the rows. For example, "CT" gives 10 rows
        /// (image position, gantry tilt, three exposure rows, filter, two slice rows, two size
        /// rows), "MR" gives 12, and a modality that matches no block gives 3.
        /// </summary>
        private ArrayList GetDefaultLowerLeftImageLabels(string modality)
        {
            ArrayList prefs = new ArrayList();
            prefs.Add(new Preference ("", "", (uint)DicomLabelMappings.ImagePositionPatient, true));

            // The string literal "CT" is used here, which is the same value as modality inside
            // this branch.
            if (modality == "CT")
                prefs.Add(new Preference("CT", "CT", (uint)DicomLabelMappings.GantryDetectorTilt, true));

            if (modality == "CT" || modality == "CR" || modality == "DR")
            {
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.KVP, true));
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.XRayTubeCurrent, true));
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.ExposureTime, true));
            }


            if (modality == "CT" || modality == "MG")
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.FilterType, true));

            if (modality == "MG")
            {
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.BODY_PART_THICKNESS, true));
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.COMPRESSION_FORCE, true));
            }


            if (modality == "CT" || modality == "MR" || modality == "PT")
            {
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.SliceThickness, true));
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.SpacingBetweenSlices, true));
            }

            // These two shared rows come after every modality-specific block except the MR block,
            // which follows them.
            prefs.Add(new Preference ("", "", (uint)DicomLabelMappings.RECONSTRUCTION_DIAMETER, true));
            prefs.Add(new Preference ("", "", (uint)DicomLabelMappings.Each_Image_Size, true));

            if (modality == "MR")
            {
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.SequenceVariant, true));
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.FlipAngle, true));
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.InversionTime, true));
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.EchoTime, true));
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.RepetitionTime, true));
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.PulseSequenceName, true));
                prefs.Add(new Preference(modality, modality, (uint)DicomLabelMappings.ECHO_TRAIN_LEN, true));
            }

            return prefs;
        }

        /// <summary>
        /// The same two shared rows for every modality, each set to start a new line.
        /// </summary>
        private ArrayList GetDefaultLowerRightImageLabels(string modality)
        {
            return new ArrayList (new Preference[] {
                new Preference ("", "", (uint)DicomLabelMappings.Contrast, true),
                new Preference ("", "", (uint)DicomLabelMappings.WindowCenter, true)
            });
        }
    } // end class LabelPreferences 
}
