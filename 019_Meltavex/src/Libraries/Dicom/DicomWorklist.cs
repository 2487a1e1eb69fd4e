/*
 * Holds one modality worklist item as a DICOM dataset, used both as a C-FIND query identifier and
 * as each returned match. Patient, Study and Series hand out wrappers over the same dataset.
 * GetDateRange turns a DICOM date and time pair, possibly a range, into start and end DateTime
 * values. CopyTags builds a new item that carries the same tags with emptied values, walking
 * sequences recursively. SaveAs writes the dataset to disk in explicit VR little endian.
 */
using System;
using System.Text;

using Meltavex.Common.DicomData;
using System.IO;

namespace Meltavex.Libraries.Dicom
{
    public class DicomWorklist : DicomDataset
    {
        public enum QueryState
        {
            None,
            Return,
            Pending
        }
        public DicomWorklist()
            : base(new ElementList())
        {
        }

        public DicomWorklist(ElementList el)
            : base(el)
        {
        }

        /// <summary>
        /// Exposes the ElementList held by the base class; the worklist query passes this to
        /// FindRequest as the identifier.
        /// </summary>
        public ElementList GetDataSet()
        {
            return this.Dataset;
        }

        public string RequestedProcedureID
        {
            get
            {
                return GetString(Tag.REQUESTED_PROCEDURE_ID);
            }
            set
            {
                SetString(Tag.REQUESTED_PROCEDURE_ID, value);
            }
        }


        /// <summary>
        /// A new wrapper is built on every access, always over this dataset, so Patient.LastName =
        /// x writes into this item and the wrapper object need not be kept.
        /// </summary>
        public ModalityPatientData Patient
        {
            get
            {
                return new ModalityPatientData(this);
            }
        }

        public ModalityStudyData Study
        {
            get
            {
                return new ModalityStudyData(this);
            }
        }

        public ModalitySeriesData Series
        {
            get
            {
                return new ModalitySeriesData(this);
            }
        }

        /// <summary>
        /// Returns {start, end}. The date may be a DICOM range "A-B" and the time likewise; each
        /// side is split on '-' and parsed by fixed character positions. A missing start stays
        /// DateTime.MinValue. Any exception lands in the catch and returns two MinValue entries.
        /// </summary>
        public DateTime[] GetDateRange(Tag dateTag, Tag timeTag, Tag sequence)
        {
            DateTime start = new DateTime();
            DateTime end = new DateTime();

            string time = "";
            string dateTime = "";

            try
            {
                // A sequence tag of 0 means the tags are read from the top level; otherwise they
                // are read from the item GetSequence returns.
                if (sequence != 0)
                {
                    DicomDataset sds;
                    sds = GetSequence(sequence);

                    Element el;
                    el = sds.GetElement(dateTag);
                    if (el.VM > 0)
                    {
                        dateTime = (string)(el.GetValue(0));
                    }

                    el = sds.GetElement(timeTag);
                    if (el.VM > 0)
                    {
                        time = (string)(el.GetValue(0));
                    }
                }
                else
                {
                    Element el;
                    el = Dataset.Get((UInt32)dateTag);
                    if (el.VM > 0)
                    {
                        dateTime = (string)(el.GetValue(0));
                    }

                    el = Dataset.Get((UInt32)timeTag);
                    if (el.VM > 0)
                    {
                        time = (string)(el.GetValue(0));
                    }
                }

                string[] sdt = dateTime.Split('-');
                string[] stime = time.Split('-');

                // Needs at least eight characters, read as YYYY, MM and DD at offsets 0, 4 and 6;
                // shorter values leave start at MinValue.
                if ((sdt.Length > 0) && (sdt[0].Length >= 8))
                {
                    start = new DateTime(int.Parse(sdt[0].Substring(0, 4)),
                        int.Parse(sdt[0].Substring(4, 2)),
                        int.Parse(sdt[0].Substring(6, 2)));

                    // Time is applied only when it has at least six characters, read as HHMMSS.
                    // For example, 083000 adds 8 hours, 30 minutes and 0 seconds; any characters
                    // after the sixth are ignored.
                    if ((stime.Length > 0) && (stime[0].Length >= 6))
                    {
                        start = start.AddHours(int.Parse(stime[0].Substring(0, 2)));
                        start = start.AddMinutes(int.Parse(stime[0].Substring(2, 2)));
                        start = start.AddSeconds(int.Parse(stime[0].Substring(4, 2)));
                    }
                }

                // A start with no end part is open ended; the next block overrides this when a
                // dash was present.
                if (start != DateTime.MinValue)
                {
                    end = DateTime.MaxValue;
                }

                // A dash was present, so end is reset to MinValue. A value such as "A-" leaves an
                // empty end part, so end stays MinValue, while "-B" yields only an end.
                if (sdt.Length > 1)
                {
                    end = DateTime.MinValue;
                    if (sdt[1].Length >= 8)
                    {
                        end = new DateTime(int.Parse(sdt[1].Substring(0, 4)),
                            int.Parse(sdt[1].Substring(4, 2)),
                            int.Parse(sdt[1].Substring(6, 2)));

                        if ((stime.Length > 1) && (stime[1].Length >= 6))
                        {
                            end = end.AddHours(int.Parse(stime[1].Substring(0, 2)));
                            end = end.AddMinutes(int.Parse(stime[1].Substring(2, 2)));
                            end = end.AddSeconds(int.Parse(stime[1].Substring(4, 2)));
                        }
                    }
                }

                // Only a closed range is checked. A reversed range resets both bounds to MinValue.
                // Equal bounds, as with dates and no times on both sides, become a 24-hour window
                // from start.
                if ((start != DateTime.MinValue) && (end != DateTime.MinValue) && (end != DateTime.MaxValue))
                {
                    if (start > end)
                    {
                        start = new DateTime();
                        end = new DateTime();
                    }
                    if (start == end)
                    {
                        end = start.AddHours(24);
                    }
                }
            }
            catch (Exception)
            {
                start = new DateTime();
                end = new DateTime();
            }

            DateTime[] dtArray = new DateTime[2] { start, end };
            return dtArray;
        }

        public DicomWorklist CopyTags()
        {
            DicomWorklist d = new DicomWorklist();
            CopyDataset(this, d);
            return d;
        }

        /// <summary>
        /// Copies the tag layout of s into d with blank values. Group length elements (where tag %
        /// 0x10000 == 0) keep their parsed value only when stored as UL and are otherwise dropped.
        /// String VRs and OB get an empty string; integer and float VRs get 0. SQ recurses, UN gets
        /// an empty element, and OW and unlisted VRs are skipped.
        /// </summary>
        private void CopyDataset(DicomDataset s, DicomDataset d)
        {
            foreach (DicomData.ElementsRow er in s.GetData(false).Elements)
            {
                if ((er.Tag % 0x10000) == 0x00)
                {

                    if (er.Type == "UL")
                    {
                        d.SetInteger((DicomDataset.Tag)(er.Tag), int.Parse(er.Value));
                    }

                    continue;
                }

                string vr = er.Type;

                switch (vr)
                {
                    case "AE":
                    case "AS":
                    case "AT":
                    case "CS":
                    case "DA":
                    case "DT":
                    case "LT":
                    case "PN":
                    case "SH":
                    case "ST":
                    case "TM":
                    case "UI":
                    case "UT":
                    case "IS":
                    case "LO":
                    case "DS":
                        d.SetString((DicomDataset.Tag)(er.Tag), "");
                        break;
                    case "SQ":
                        // The nested item is built empty under the same sequence tag and filled by
                        // recursion before SetSequence attaches it to d.
                        DicomDataset cd = new DicomDataset((DicomDataset.Tag)(er.Tag));
                        DicomDataset csd = s.GetSequence((DicomDataset.Tag)(er.Tag));
                        CopyDataset(csd, cd);
                        d.SetSequence(cd);
                        break;
                    case "SL":
                        d.SetInteger((DicomDataset.Tag)(er.Tag), 0);
                        break;
                    case "UL":
                        d.SetInteger((DicomDataset.Tag)(er.Tag), 0);
                        break;
                    case "SS":
                        d.SetInteger((DicomDataset.Tag)(er.Tag), 0);
                        break;
                    case "US":
                        d.SetInteger((DicomDataset.Tag)(er.Tag), 0);
                        break;
                    case "FL":
                    case "FD":
                        d.SetInteger((DicomDataset.Tag)(er.Tag), 0);
                        break;
                    case "OB":
                        d.SetString((DicomDataset.Tag)(er.Tag), "");
                        break;
                    case "OW":
                        break;
                    case "UN":
                        d.AddElement(new Element((UInt32)(er.Tag), VR.UN));
                        break;
                }
            }
        }

        /// <summary>
        /// FileMode.Create replaces any existing file. Exceptions from opening or writing are
        /// caught and not passed on, so the caller cannot tell whether the file was written.
        /// </summary>
        public void SaveAs(string fileName)
        {
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                {
                    Meltavex.Common.DicomData.StreamWriter sw = new Meltavex.Common.DicomData.StreamWriter(fs, WellKnownTSNs.ExplicitVrLittleEndian);

                    sw.Write(Dataset);
                }
            }
            catch
            {
            }
        }

        public class ModalityPatientData : DicomDataset.PatientData
        {
            public ModalityPatientData(DicomDataset ds) :
                base(ds)
            {
            }
        }

        public class ModalityStudyData : DicomDataset.StudyData
        {
            private const DicomDataset.Tag VisitStatusID = (DicomDataset.Tag)0x00380008;

            public ModalityStudyData(DicomDataset ds) :
                base(ds)
            {
            }

            /// <summary>
            /// Reads and writes the tag held in VisitStatusID on the wrapped dataset; the getter
            /// starts from an empty string and passes it by ref to GetString.
            /// </summary>
            public string Status
            {
                get
                {
                    string status = "";
                    dicomDataset.GetString(VisitStatusID, ref status);
                    return status;
                }
                set
                {
                    dicomDataset.SetString(VisitStatusID, value);
                }
            }
        }

        public class ModalitySeriesData : DicomDataset.SeriesData
        {
            public ModalitySeriesData(DicomDataset dicomDataset) :
                base(dicomDataset)
            {
                dicomDataset.GetSequence(Tag.SCHEDULED_PROCEDURE_STEP_SEQUENCE);
            }
        }

    }
}
