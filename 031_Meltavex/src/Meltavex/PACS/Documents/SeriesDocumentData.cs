/*
 * Holds the fields of one DICOM series as bindable properties. Each setter raises PropertyChanged
 * only when its value actually changes. The row constructor checks its arguments and then copies a
 * SeriesStudyInfo row through PopulateFieldsFromSeriesRow. That method normalises Manufacturer and
 * parses the text SeriesID into SeriesNumber. Clone makes a new instance through the same setters,
 * copying every value as it stands.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.Documents
{
    public sealed class SeriesDocumentData : Model, ICloneable
    {
        private DataSource _datasource;
        private string _modality = string.Empty;
        private string _seriesDescription = string.Empty;
        private string _manufacturer = string.Empty;
        private Uid _seriesUID;
        private Uid _studyUID;
        private int _numFiles;
        private bool _isKeyImages;
        private bool _hasCriticalFindings;
        private DatasetType _seriesType;
        /// <summary>
        /// -1 means no series number, which is both the starting value and the result for a null or
        /// empty SeriesID.
        /// </summary>
        private int _seriesNumber = -1;
        private DateTime _modifiedDate = DateTime.MinValue;
        
        public SeriesDocumentData()
        {
            
        }
        
        /// <summary>
        /// Both arguments are checked for null before any field is written. Datasource is set
        /// before the row is copied.
        /// </summary>
        public SeriesDocumentData(SeriesStudyInfo seriesRow, DataSource datasource)
        {
            if (seriesRow == null)
                throw new ArgumentNullException("seriesRow");
            
            if (datasource == null)
                throw new ArgumentNullException("datasource");
            
            Datasource = datasource;
            
            PopulateFieldsFromSeriesRow(seriesRow);
        }

        public DataSource Datasource
        {
            get { return _datasource; }

            set
            {
                // Reference comparison, so only a different DataSource object counts as a change.
                if (!ReferenceEquals(value, _datasource))
                {
                    _datasource = value;
                    OnPropertyChanged("Datasource");
                }
            }
        }

        public Uid SeriesInstanceUID
        {
            get { return _seriesUID; }

            set
            {
                // SeriesInstanceUID and StudyInstanceUID compare through the Uid type's !=
                // operator.
                if (value != _seriesUID)
                {
                    _seriesUID = value;
                    OnPropertyChanged("SeriesInstanceUID");
                }
            }
        }

        public Uid StudyInstanceUID
        {
            get { return _studyUID; }

            set
            {
                if (value != _studyUID)
                {
                    _studyUID = value;
                    OnPropertyChanged("StudyInstanceUID");
                }
            }
        }



        public string Modality
        {
            get { return _modality; }

            set
            {
                if (!String.Equals(value, _modality))
                {
                    _modality = value;
                    OnPropertyChanged("Modality");
                }
            }
        }

        public DateTime ModifiedDate
        {
            get { return _modifiedDate; }

            set
            {
                // DateTime.Equals compares tick values, so dates that differ only in Kind count as
                // equal and raise no change.
                if (!value.Equals(_modifiedDate))
                {
                    _modifiedDate = value;
                    OnPropertyChanged("ModifiedDate");
                }
            }
        }

        public string SeriesDescription
        {
            get { return _seriesDescription; }

            set
            {
                if (!String.Equals(value, _seriesDescription))
                {
                    _seriesDescription = value;
                    OnPropertyChanged("SeriesDescription");
                }
            }
        }

        public string Manufacturer
        {
            get { return _manufacturer; }

            set
            {
                if (!String.Equals(value, _manufacturer))
                {
                    _manufacturer = value;
                    OnPropertyChanged("Manufacturer");
                }
            }
        }

        public int SeriesNumber
        {
            get { return _seriesNumber; }

            set
            {
                if (value != _seriesNumber)
                {
                    _seriesNumber = value;
                    OnPropertyChanged("SeriesNumber");
                }
            }
        }

        public int NumberOfFiles
        {
            get { return _numFiles; }

            set
            {
                if (value != _numFiles)
                {
                    _numFiles = value;
                    OnPropertyChanged("NumberOfFiles");
                }
            }
        }

        public bool IsKeyImages
        {
            get { return _isKeyImages; }
            set
            {
                if (value != _isKeyImages)
                {
                    _isKeyImages = value;
                    OnPropertyChanged("IsKeyImages");
                }
            }
        }

        public bool HasCriticalFindings
        {
            get
            {
                return _hasCriticalFindings;
            }
            set
            {
                if (_hasCriticalFindings != value)
                {
                    _hasCriticalFindings = value;
                    OnPropertyChanged("HasCriticalFindings");
                }
            }
        }

        public DatasetType SeriesType
        {
            get
            {
                return _seriesType;
            }
            set
            {
                if (_seriesType != value)
                {
                    _seriesType = value;
                    OnPropertyChanged("SeriesType");
                }
            }
        }

        /// <summary>
        /// Values are assigned through the public setters, so each field that differs from its
        /// current value raises PropertyChanged. Row values are used directly, apart from
        /// Manufacturer, the Type cast and the SeriesID parse.
        /// </summary>
        private void PopulateFieldsFromSeriesRow(SeriesStudyInfo seriesRow)
        {
            SeriesInstanceUID = new Uid(seriesRow.SeriesUID);
            StudyInstanceUID = new Uid(seriesRow.StudyUID);
            Modality = seriesRow.Modality;
            SeriesDescription = seriesRow.Description;
            NumberOfFiles = seriesRow.NumImages;
            IsKeyImages = seriesRow.IsKeyImages;
            // IsNullOrEmpty turns a null Manufacturer into string.Empty; an empty string is kept
            // as it is.
            Manufacturer = string.IsNullOrEmpty(seriesRow.Manufacturer) ? string.Empty : seriesRow.Manufacturer;
            HasCriticalFindings = seriesRow.HasCriticalFindings;
            // The row's Type is cast to DatasetType with no range check, so an unlisted number
            // passes through unchanged.
            SeriesType = (DatasetType)seriesRow.Type;
            ModifiedDate = seriesRow.ModifiedDate;
            // The result depends on SeriesID: "7" gives 7, null or "" leaves -1, and text that
            // cannot be parsed, such as "7a", gives 0, because int.TryParse sets its out value to
            // 0 when it fails.
            int num = -1;
            if (!string.IsNullOrEmpty(seriesRow.SeriesID))
            {
                int.TryParse(seriesRow.SeriesID, out num);
            }
            SeriesNumber = num;
        }

        /// <summary>
        /// A copy of every property made through the setters. Datasource and both Uid values are
        /// assigned as they are, so the clone refers to the same objects as the original.
        /// </summary>
        public SeriesDocumentData Clone()
        {
            return new SeriesDocumentData
                       {
                           Datasource = Datasource,
                           SeriesInstanceUID = SeriesInstanceUID,
                           StudyInstanceUID = StudyInstanceUID,
                           Modality = Modality,
                           SeriesDescription = SeriesDescription,
                           Manufacturer = Manufacturer,
                           SeriesNumber = SeriesNumber,
                           NumberOfFiles = NumberOfFiles,
                           IsKeyImages = IsKeyImages,
                           HasCriticalFindings = HasCriticalFindings,
                           SeriesType = SeriesType,
                           ModifiedDate = ModifiedDate
                       };
        }

        object ICloneable.Clone() { return Clone(); }
    }
}
