/*
 * Abstract base for ECG records whose subclasses load data and save notes, reviewer and
 * measurements. The constructor fills every container with an empty instance, so the getters
 * return usable objects before Load runs. Getters return the same list objects held internally,
 * and createWaveformData adds each new waveform to that list before handing it out.
 */
using System.Collections.Generic;
using Meltavex.PACS.Graphics.Drawing.Properties;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
    public abstract class DicomECGBaseWrapper : DisposableBase, IECG
    {
        public abstract bool Load();
        public abstract void SaveNotes(IEnumerable<string> notes);
        public abstract void SaveReviewer(string firstName, string lastName);
        public abstract List<MeasurementData> SaveMeasurements(List<MeasurementData> measurements);

        /********************************************/
        /* Class Data */
        /********************************************/
        protected string _currentUserFirstName;
        /// <summary>
        /// Only subclasses can assign the current-user names; until they do, both getters return
        /// null.
        /// </summary>
        protected string _currentUserLastName;

        protected ECGGeneralInfo _generalInfo;
        protected ECGAnnotationInfo _annotationInfo;

        /// <summary>
        /// Auto-properties kept protected so subclasses can replace the whole list; WaveformDatas
        /// then returns the new instance.
        /// </summary>
        protected List<ECGWaveformData> _waveformDatas
        {
            get;
            set;
        }

        protected List<string> _notes
        {
            get;
            set;
        }

        /********************************************/
        /*                Constructors              */
        /********************************************/
        public DicomECGBaseWrapper()
        {
            _generalInfo = new ECGGeneralInfo();
            _annotationInfo = new ECGAnnotationInfo();
            _waveformDatas = new List<ECGWaveformData>();
            _notes = new List<string>();
        }

        public string CurrentUserFirstName
        {
            get { return _currentUserFirstName; }
        }

        public string CurrentUserLastName
        {
            get { return _currentUserLastName; }
        }

        public ECGGeneralInfo GeneralInfo
        {
            get { return _generalInfo; }
        }

        public ECGAnnotationInfo AnnotationInfo
        {
            get { return _annotationInfo; }
        }

        public List<ECGWaveformData> WaveformDatas
        {
            get { return _waveformDatas; }
        }

        public List<string> Notes
        {
            get { return _notes; }
        }

        /// <summary>
        /// The waveform is already in the list when returned, so the caller fills in the returned
        /// object rather than adding it again.
        /// </summary>
        public ECGWaveformData createWaveformData()
        {
            ECGWaveformData waveformData = new ECGWaveformData();
            _waveformDatas.Add(waveformData);
            return waveformData;
        }
    }
}
