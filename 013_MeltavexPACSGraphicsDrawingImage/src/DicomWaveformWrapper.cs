/*
 * Reads a DICOM ECG waveform dataset into the base wrapper's GeneralInfo, Notes, AnnotationInfo
 * and per-channel sample data, and writes notes, reviewers and measurements back into the same
 * in-memory dataset. Load must run before any Save method, because it creates the annotation and
 * study modules those methods change. Load copies patient, study and series fields first. It then
 * walks the waveform annotation sequence, sorting text notes from numeric measurements. Last, it
 * decodes each waveform sequence's channel definitions and interleaved samples. Saving appends
 * items to the annotation sequence: new notes follow an "<END>" marker, and measurements gain an
 * extra value, with older values kept as history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.PACS.Graphics.Drawing;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{ 
    /// <summary>
    /// The Load and Save overrides are reached through the DicomECGBaseWrapper base type, which
    /// also owns the GeneralInfo, Notes, AnnotationInfo and current-user fields filled here.
    /// </summary>
    public class DicomWaveformWrapper : DicomECGBaseWrapper
    {
        /// <summary>
        /// Only the path constructor sets this; the DicomFile constructor leaves it null.
        /// </summary>
        private string _inputPath;
        private DicomFile _dicomFile;

        /// <summary>
        /// Both module fields stay null until Load runs, so SaveNotes, SaveReviewer and
        /// SaveMeasurements need Load to have run first.
        /// </summary>
        private WaveformAnnotationModuleIOD _waveformAnnotationIod;
        private GeneralStudyModuleIOD _generalStudyIod;

        /// <summary>
        /// Maps DICOM concept code meanings to the short names used in MeasurementData. Loading
        /// uses it to shorten names, and saving uses it to match stored items back to caller data.
        /// Lookups are exact and case-sensitive, and unmapped names pass through unchanged.
        /// </summary>
        private Dictionary<string, string> MEASUREMENTS = new Dictionary<string, string>
        {
            { "Ventricular Heart Rate", "VHR" },
            { "Atrial Heart Rate", "AHR" },
            { "RR Interval", "RR" },
            { "PR Interval", "PR" },
            { "PP Interval", "PP" },
            { "P Duration", "P" },
            { "QRS Duration", "QRS" },
            { "QT Interval", "QT" },
            { "QTc Interval", "QTc" }
        };

        /// <summary>
        /// The file is read right away, so a bad path fails here rather than in Load; the
        /// current-user names stay unset on this path.
        /// </summary>
        public DicomWaveformWrapper(string path)
        {
            _inputPath = path;
            _dicomFile = DicomFile.FromFile(_inputPath);
        }

        public DicomWaveformWrapper(DicomFile dicom, string currentUserFirst, string currentUserLast)
        {
            _dicomFile = dicom;
            _currentUserFirstName = currentUserFirst;
            _currentUserLastName = currentUserLast;
        }

        /// <summary>
        /// GeneralInfo is filled before the annotations and waveforms are loaded. The method
        /// returns true whenever it completes; any failure surfaces as an exception.
        /// </summary>
        override public bool Load()
        {
            WaveformIdentificationModuleIOD wave = new WaveformIdentificationModuleIOD(_dicomFile.DataSet);
            _waveformAnnotationIod = new WaveformAnnotationModuleIOD(_dicomFile.DataSet);
            _generalStudyIod = new GeneralStudyModuleIOD(_dicomFile.DataSet);
            LoadGeneralStudyInfo(_generalStudyIod, new GeneralSeriesModuleIOD(_dicomFile.DataSet), new PatientModuleIOD(_dicomFile.DataSet));
            LoadWaveformAnnotations(_waveformAnnotationIod);
            LoadStudyGroupInfo(_dicomFile.DataSet);
            return true;
        }

        /// <summary>
        /// A null list changes nothing. An empty list still appends the "&lt;END&gt;" marker, and
        /// on the next load that marker clears every earlier note, which leaves no notes at all.
        /// </summary>
        override public void SaveNotes(IEnumerable<string> notes)
        {
            if (notes == null)
            {
                return;
            }
            // Items are added to the live sequence of the loaded dataset, so the change persists
            // only if that dataset is saved elsewhere.
            SequenceIOD<WaveformAnnotationSequenceItemIOD> items = _waveformAnnotationIod.WaveformAnnotationSequence;
            WaveformAnnotationSequenceItemIOD endOfNotes = new WaveformAnnotationSequenceItemIOD();
            endOfNotes.UnformattedTextValue = "<END>";
            items.Add(endOfNotes);
            foreach (string note in notes)
            {
                WaveformAnnotationSequenceItemIOD newItem = new WaveformAnnotationSequenceItemIOD();
                newItem.UnformattedTextValue = note;
                items.Add(newItem);
            }
        }

        /// <summary>
        /// A new reviewer is added only when Contains reports no match, so the result depends on
        /// PersonName equality. GeneralInfo is refreshed only in that case, and only if the module
        /// reports the tag as present after the add.
        /// </summary>
        override public void SaveReviewer(string firstName, string lastName)
        {
            PersonName newReviewer = new PersonName(new Element(VrDictionary.Tags.NameOfPhysiciansReadingStudy, VR.PN))
            {
                FamilyName = lastName,
                GivenName = firstName
            };

            PersonNameList reviewerList = _generalStudyIod.NameOfPhysiciansReadingStudy;
            if (!reviewerList.Contains(newReviewer))
            {
                reviewerList.Add(newReviewer);
                if(_generalStudyIod.HasNameOfPhysiciansReadingStudy)
                    GeneralInfo.PhysiciansReadingStudy = personListToList(_generalStudyIod.NameOfPhysiciansReadingStudy);
            }
        }

        /// <summary>
        /// Matched entries are removed from the caller's list, so the list is changed in place. For
        /// example, an item "QRS Duration" holding [0, 96], updated with a QRS value of 100, gets
        /// OldValue 96 and becomes [0, 96, 100]. Loading then reads 100 via Last. Any entries left
        /// unmatched become new items. The result lists each updated entry plus each added entry.
        /// </summary>
        override public List<MeasurementData> SaveMeasurements(List<MeasurementData> measurements)
        {
            List<MeasurementData> modifiedList = new List<MeasurementData>();
            foreach (WaveformAnnotationSequenceItemIOD item in _waveformAnnotationIod.WaveformAnnotationSequence)
            {
                MeasurementData gotten = getDataByName(item.ConceptNameCodeSequence.ConceptNameCodeSequence.CodeMeaning, measurements);
                // getDataByName signals "no match" with a MeasurementData whose name is empty.
                // Because a match is removed, a second item with the same concept finds nothing
                // and stays unchanged.
                if (!String.IsNullOrEmpty(gotten.Name))
                {
                    measurements.Remove(gotten);
                    gotten.OldValue = (double)item.NumericValue.Last();
                    item.NumericValue.Add(new decimal(gotten.Value));
                    if (!modifiedList.Contains(gotten))
                    {
                        modifiedList.Add(gotten);
                    }
                }
            }
            foreach (MeasurementData data in measurements)
            {
                WaveformAnnotationSequenceItemIOD newItem = new WaveformAnnotationSequenceItemIOD();
                // Entries without a name are skipped and left out of the returned list.
                if (!String.IsNullOrEmpty(data.Name))
                {
                    newItem.ConceptNameCodeSequence.ConceptNameCodeSequence.CodeMeaning = data.Name;
                    newItem.MeasurementUnitsCodeSequence.CodeValue = !String.IsNullOrEmpty(data.Units) ? data.Units : "";
                    // A zero goes in first so the real value is last, where
                    // LoadWaveformAnnotations and SaveMeasurements read it with Last.
                    newItem.NumericValue.Add(decimal.Zero);
                    newItem.NumericValue.Add(new decimal(data.Value));

                    _waveformAnnotationIod.WaveformAnnotationSequence.Add(newItem);
                    modifiedList.Add(data);
                }
            }
            return modifiedList;
        }

        /// <summary>
        /// The concept name is turned into its short form when MEASUREMENTS has it, so "QT
        /// Interval" searches for "QT". The first entry with exactly that name is returned;
        /// otherwise a default MeasurementData is returned.
        /// </summary>
        private MeasurementData getDataByName(string id, List<MeasurementData> measurements)
        {
            string searchTerm = id;
            if (MEASUREMENTS.ContainsKey(id))
            {
                searchTerm = MEASUREMENTS[id];
            }
            foreach (MeasurementData data in measurements)
            {
                if (data.Name == searchTerm)
                {
                    return data;
                }
            }


            return new MeasurementData();
        }

        /// <summary>
        /// Each field is copied only when the module reports it present, and StudyID must also be
        /// non-empty. Fields that are absent keep whatever GeneralInfo already held.
        /// </summary>
        public void LoadGeneralStudyInfo(GeneralStudyModuleIOD generalStudy, GeneralSeriesModuleIOD generalSeries, PatientModuleIOD patient)
        {
            if (generalStudy.HasStudyDate)
            {
                GeneralInfo.StudyDate = generalStudy.StudyDateTime;
            }
            if (generalStudy.HasNameOfPhysiciansReadingStudy)
            {
                GeneralInfo.PhysiciansReadingStudy = personListToList(generalStudy.NameOfPhysiciansReadingStudy);
            }
            if (generalStudy.HasReferringPhysiciansName)
            {
                GeneralInfo.ReferringPhysician = personNameToString(generalStudy.ReferringPhysiciansName);
            }
            if (generalSeries.HasOperatorsName)
            {
                GeneralInfo.Technicians = personListToList(generalSeries.OperatorsName);
            }
            if (patient.HasPatientName)
            {
                GeneralInfo.PatientName = personNameToString(patient.PatientName);
            }
            if (generalStudy.HasStudyID && !String.IsNullOrEmpty(generalStudy.StudyID))
            {
                GeneralInfo.StudyID = generalStudy.StudyID;
            }
            if (generalStudy.HasStudyInstanceUID)
            {
                GeneralInfo.StudyInstanceUID = generalStudy.StudyInstanceUID;
            }
            if (patient.HasPatientID)
            {
                GeneralInfo.PatientID = patient.PatientID;
            }
            if (patient.HasPatientBirthDate)
            {
                // Age is measured up to GeneralInfo.StudyDate, which is set above only when the
                // study date is present. Age throws ArgumentException when the birth date falls
                // after that date, which aborts Load.
                Age age = new Age(patient.PatientBirthDate, GeneralInfo.StudyDate);
                GeneralInfo.PatientDOB = patient.PatientBirthDate;
                GeneralInfo.PatientAge = age.GetRelevantAge();
            }
            if (patient.HasPatientSex)
            {
                // Only the exact codes "M" and "F" map to named genders; any other value,
                // including lower-case codes, becomes "Other".
                switch(patient.PatientSex)
                {
                    case "M":
                        GeneralInfo.PatientGender = "Male";
                        break;
                    case "F":
                        GeneralInfo.PatientGender = "Female";
                        break;
                    default:
                        GeneralInfo.PatientGender = "Other";
                        break;
                }
            }
            if (patient.HasEthnicGroup)
            {
                GeneralInfo.PatientEthnicGroup = patient.EthnicGroup;
            }
        }

        /// <summary>
        /// Every PersonName is collected into a list first and then formatted through
        /// personNametoString.
        /// </summary>
        private List<string> personListToList(PersonNameList list)
        {
            //Person name isn't derived from IEnumerable, but contains an enumeration, so we have to cast it.
            List<PersonName> temp = new List<PersonName>();
            foreach (var personName in list)
                temp.Add(personName);

            return temp.Select(personNametoString).ToList();
        }

        /// <summary>
        /// Non-blank given, middle and family parts are joined with single spaces. For example,
        /// "Ann", "" and "Lee" give "Ann Lee". Any other name parts are ignored.
        /// </summary>
        private string personNameToString(PersonName personName)
        {
            var names = new[] { personName.GivenName, personName.MiddleName, personName.FamilyName };
            names = names.Where(n => !String.IsNullOrWhiteSpace(n)).ToArray();
            return String.Join(" ", names);
        }

        /// <summary>
        /// Items are handled in sequence order, and one item can add both a note and a measurement.
        /// </summary>
        public void LoadWaveformAnnotations(WaveformAnnotationModuleIOD waveformAnnotation)
        {
            foreach(WaveformAnnotationSequenceItemIOD annotation in waveformAnnotation.WaveformAnnotationSequence)
            {
                //Unformatted Text Value is for notes
                if(annotation.HasUnformattedTextValue)
                {
                    if(!String.IsNullOrEmpty(annotation.UnformattedTextValue))
                    {
                        // The marker match is exact and case-sensitive. Clearing at each marker
                        // means only the notes after the last marker survive. This pairs with
                        // SaveNotes, which writes the marker before the new notes.
                        if(annotation.UnformattedTextValue.Equals("<END>"))
                        {
                            Notes.Clear();
                            continue;
                        }
                        Notes.Add(annotation.UnformattedTextValue);
                    }
                }

                //Numeric Value is for measurements
                if(annotation.HasConceptNameCodeSequence && annotation.HasNumericValue && annotation.NumericValue.Count > 0 && annotation.HasMeasurementUnitsCodeSequence)
                {
                    // The last numeric value is used, which is the newest one after
                    // SaveMeasurements appends.
                    FillItemInfo(annotation.ConceptNameCodeSequence.ConceptNameCodeSequence.CodeMeaning, annotation.MeasurementUnitsCodeSequence.CodeValue, (double)annotation.NumericValue.Last());
                }
            }
        }

        /// <summary>
        /// Entries are appended with no duplicate check, so repeated concepts produce repeated
        /// MeasurementData.
        /// </summary>
        public void FillItemInfo(string conceptName, string measurement, double value)
        {
            if(MEASUREMENTS.ContainsKey(conceptName))
            {
                AnnotationInfo.MeasurementDatas.Add(new MeasurementData(MEASUREMENTS[conceptName], measurement, value));
                return;
            }
            AnnotationInfo.MeasurementDatas.Add(new MeasurementData(conceptName, measurement, value));
        }

        /// <summary>
        /// Each waveform sequence item gets its own ECGWaveformData from the base class. Its
        /// channels are built before its samples are decoded.
        /// </summary>
        public void LoadStudyGroupInfo(ElementList dataSet)
        {
            WaveformModuleIOD waveformModule = new WaveformModuleIOD(dataSet);
            foreach (WaveformSequenceIOD currentSequence in waveformModule.WaveformSequence)
            {
                ECGWaveformData waveformData = createWaveformData();
                LoadChannelLabels(currentSequence, waveformData);
                LoadGroupInfo(currentSequence, waveformData);
            }
        }

        public void LoadChannelLabels(WaveformSequenceIOD data, ECGWaveformData waveformData)
        {
            //if ChannelLabel isn't defined, then try to infer it from the channel source's CodeMeaning
            string[] leadNames = { "I", "II", "III", "aVR", "aVL", "aVF", "V1", "V2", "V3", "V4", "V5", "V6", "V3R", "V4R", "V7", "V8" };
            // Without channel definitions no channels are created, but LoadGroupInfo still runs
            // for this sequence.
            if (!data.HasChannelDefinitionSequence) return;
            foreach (ChannelDefinitionSequenceIOD currentChannel in data.ChannelDefinitionSequence)
            {
                var channel = waveformData.createChannel();
                // Defaults are baseline 0, sensitivity 1 and correction factor 1. A present value
                // that fails to parse does not keep the default, because float.TryParse sets its
                // out value to 0 on failure. So an unreadable sensitivity becomes 0, not 1.
                float parseOut = 0.0f;
                if (currentChannel.HasChannelBaseline) float.TryParse(currentChannel.ChannelBaseline, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parseOut);
				channel.ChannelBaseline = parseOut;
                parseOut = 1.0f;
                if (currentChannel.HasChannelSensitivity) float.TryParse(currentChannel.ChannelSensitivity, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parseOut);
                channel.ChannelSensitivity = parseOut;
                parseOut = 1.0f;
                if (currentChannel.HasChannelSensitivityCorrectionFactor) float.TryParse(currentChannel.ChannelSensitivityCorrectionFactor, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parseOut);
                channel.ChannelSensitivityCorrectionFactor = parseOut;
                // The low and high frequencies are stored as raw strings, and either one may be
                // null when only the other is present.
                if (currentChannel.HasFilterLowFrequency || currentChannel.HasFilterHighFrequency)
                {
                    channel.Filter = new string[2] { currentChannel.FilterLowFrequency, currentChannel.FilterHighFrequency };
                }
                if (currentChannel.HasNotchFilterFrequency || currentChannel.HasNotchFilterBandwidth)
                {
                    channel.NotchFilter = new string[2] { currentChannel.NotchFilterFrequency, currentChannel.NotchFilterBandwidth };
                }

				if (currentChannel.HasChannelLabel)
				{
					channel.label = currentChannel.ChannelLabel;
				}
				else
				{
					// The source code meaning is split on spaces, and the first lead name, in
					// leadNames order, that appears as a whole token becomes the label. For
					// example, "Lead V1" gives "V1". A meaning with no matching token, or with
					// different case, gives an empty label.
					string[] csplit = currentChannel.ChannelSourceSequence.CodeMeaning.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					string[] intersect = leadNames.Intersect(csplit).ToArray();
					channel.label = (intersect.Length > 0) ? intersect[0] : "";
				}

				waveformData.Channels.Add(channel);
            }
        }

        /// <summary>
        /// Duration is samples divided by frequency, so 5000 samples at 500 Hz gives 10 seconds.
        /// float.Parse throws if the sampling frequency is not an invariant-culture number.
        /// </summary>
        public void LoadGroupInfo(WaveformSequenceIOD data, ECGWaveformData waveformData)
        {
            waveformData.NumberofChannels = data.NumberofChannels;
            waveformData.SampleFrequency = float.Parse(data.SamplingFrequency, System.Globalization.CultureInfo.InvariantCulture);
            waveformData.DurationSeconds = data.NumberofSamples / waveformData.SampleFrequency;
            if(data.HasWaveformOriginality)
            {
                waveformData.WaveformOriginality = data.WaveformOriginality;
            }
            var waveformSamples = data.WaveformData;
            // The stream is rewound so decoding always starts at the first byte, whatever earlier
            // reads left.
            waveformSamples.Seek(0, System.IO.SeekOrigin.Begin);
            long dataLength = waveformSamples.Length;

            // Samples are interleaved by channel: each time step holds one value per channel, in
            // channel order. Raw values are stored as they are, and baseline and sensitivity are
            // not applied here.
            switch (data.WaveformSampleInterpretation)
            {
                case "SB":
                    for (long j = 0, count = availableSampleCount(data.NumberofSamples, data.NumberofChannels, 1, dataLength); j < count; j++)
                    {
                        for (int i = 0; i < data.NumberofChannels; i++)
                        {
                            // The sbyte cast sign-extends, so byte 0xFF becomes -1 and 0x80
                            // becomes -128.
                            waveformData.getSamplesAt(i).Add((float)(sbyte)waveformSamples.ReadByte());
                        }
                    }
                    break;

                case "UB":
                    for (long j = 0, count = availableSampleCount(data.NumberofSamples, data.NumberofChannels, 1, dataLength); j < count; j++)
                    {
                        for (int i = 0; i < data.NumberofChannels; i++)
                        {
                            waveformData.getSamplesAt(i).Add((float)(byte)waveformSamples.ReadByte());
                        }
                    }
                    break;

                case "MB":
                case "AB":
                    throw new NotImplementedException();

                case "SS":
                    for (long j = 0, count = availableSampleCount(data.NumberofSamples, data.NumberofChannels, 2, dataLength); j < count; j++)
                    {
                        for (int i = 0; i < data.NumberofChannels; i++)
                        {
                            // Samples are little-endian, low byte first. The bytes 0x18, 0xFC form
                            // 0xFC18, which the short cast turns into -1000.
                            waveformData.getSamplesAt(i).Add((float)((short)(waveformSamples.ReadByte() | (waveformSamples.ReadByte()) << 8)));
                        }
                    }
                    break;

                case "US":
                    for (long j = 0, count = availableSampleCount(data.NumberofSamples, data.NumberofChannels, 2, dataLength); j < count; j++)
                    {
                        for (int i = 0; i < data.NumberofChannels; i++)
                        {
                            // Without the short cast the same bytes 0x18, 0xFC give 64536.
                            waveformData.getSamplesAt(i).Add((float)((waveformSamples.ReadByte() | (waveformSamples.ReadByte()) << 8)));
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// This wraps personNameToString so personListToList can pass it to Select as a method
        /// group.
        /// </summary>
        private string personNametoString(PersonName personName)
        {
            return personNameToString(personName);
        }

        /// <summary>
        /// Caps the sample count at what the byte length can hold. With 5000 samples, 12 channels,
        /// 2 bytes each and 96000 bytes, the room is 96000 / 24 = 4000, so 4000 is returned. Zero
        /// or negative inputs return 0, which keeps ReadByte from reading past the end of the data.
        /// </summary>
        private static long availableSampleCount(long sampleCount, long channelCount, int bytesPerSample, long dataLength)
        {
            if (sampleCount <= 0 || channelCount <= 0 || dataLength <= 0) return 0;
            long available = dataLength / (channelCount * bytesPerSample);
            return Math.Min(sampleCount, available);
        }

        /// <summary>
        /// Splits the time between two dates into whole years, months and days. Only the year,
        /// month and day parts of each DateTime are compared.
        /// </summary>
        public class Age
        {
            public int Years, Months, Days;
            /// <summary>
            /// Creates a new instance of Age using today as the reference date (i.e. Age will be  calculated from the timepan between the birthday and today).
            /// </summary>
            /// <param name="Bday">The birthday, aka, the start date of the age</param>
            public Age(DateTime Bday)
            {
                this.Count(Bday);
            }
            /// <summary>
            /// Creates a new instance of Age using a custom reference date, so you'll get the Age at the reference date
            /// </summary>
            /// <param name="Bday">The birthday, aka, the start date of the age</param>
            /// <param name="Cday">The custom date you wanna use to know the age at that date</param>
            public Age(DateTime Bday, DateTime Cday)
            {
                this.Count(Bday, Cday);
            }
            /// <summary>
            /// Counts up Years, Months and Days in difference between given date of birth and today
            /// </summary>
            /// <param name="Bday">Date of birth to count difference from</param>
            /// <returns>Age instance with Years, Months and Days properties set to represent exact difference</returns>
            public Age Count(DateTime Bday)
            {
                return Count(Bday, DateTime.Today);
            }
            /// <summary>
            /// Counts up Years, Months and Days in difference between given dates
            /// </summary>
            /// <param name="Bday">Date of birth to count difference from</param>
            /// <param name="Cday">Custom date to which calculate difference (i.e. current date)</param> 
            /// <returns>Age instance with Years, Months and Days properties set to represent exact difference</returns> 
            public Age Count(DateTime Bday, DateTime Cday)
            {
                // Accepts a reference date on or after the birth date, compared by year, then
                // month, then day; an earlier date throws.
                if (Cday.Year - Bday.Year > 0 ||
                    (((Cday.Year - Bday.Year) == 0) && ((Bday.Month < Cday.Month) ||
                      ((Bday.Month == Cday.Month) && (Bday.Day <= Cday.Day)))))
                {
                    int DaysInBdayMonth = DateTime.DaysInMonth(Bday.Year, Bday.Month);
                    // DaysRemain is the days left in the birth month plus the reference day. For a
                    // birth on day 20 of a 31-day month and a reference day 5 two months later, it
                    // is 11 + 5 = 16. Months then becomes 1 and Days becomes 16.
                    int DaysRemain = Cday.Day + (DaysInBdayMonth - Bday.Day);

                    if (Cday.Month > Bday.Month)
                    {
                        this.Years = Cday.Year - Bday.Year;
                        this.Months = Cday.Month - (Bday.Month + 1) + Math.Abs(DaysRemain / DaysInBdayMonth);
                        this.Days = (DaysRemain % DaysInBdayMonth + DaysInBdayMonth) % DaysInBdayMonth;
                    }
                    else if (Cday.Month == Bday.Month)
                    {
                        if (Cday.Day >= Bday.Day)
                        {
                            this.Years = Cday.Year - Bday.Year;
                            this.Months = 0;
                            this.Days = Cday.Day - Bday.Day;
                        }
                        else
                        {
                            // The same month in a later year, but before the birthday, counts 11
                            // months plus days. The days use the birth month's length: with a
                            // 30-day month, birth day 20 and reference day 5 give 30 - 15 = 15
                            // days.
                            this.Years = Cday.Year - 1 - Bday.Year;
                            this.Months = 11;
                            this.Days = DateTime.DaysInMonth(Bday.Year, Bday.Month) - (Bday.Day - Cday.Day);
                        }
                    }
                    else
                    {
                        // The reference month is earlier than the birth month, so the current year
                        // is not yet complete and one year is taken off.
                        this.Years = Cday.Year - 1 - Bday.Year;
                        this.Months = Cday.Month + (11 - Bday.Month) + Math.Abs(DaysRemain / DaysInBdayMonth);
                        this.Days = (DaysRemain % DaysInBdayMonth + DaysInBdayMonth) % DaysInBdayMonth;
                    }
                }
                else
                {
                    throw new ArgumentException("Birthday date must be earlier than current date");
                }
                return this;
            }

            public override string ToString()
            {
                return string.Format("{0}Y {1}M {2}D", Years, Months, Days);
            }

            /// <summary>
            /// Returns only the largest non-zero unit. For example, 0 years, 3 months and 10 days
            /// gives "3M", and an age of zero gives "0D".
            /// </summary>
            public string GetRelevantAge()
            {
                if (Years > 0) return string.Format("{0}Y", Years);
                if (Months > 0) return string.Format("{0}M", Months);
                return string.Format("{0}D", Days);
            }
        }
    }
}
