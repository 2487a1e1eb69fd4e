/*
 * Holds the identifying and file details of one DICOM instance, together with the DataSource it
 * came from, as a property-change-notifying object derived from Model. Details are the SOP and
 * series UIDs, instance number, size, version, voice-annotation flag and modified date. It is
 * filled in one of two ways. The two-argument constructor checks both arguments, stores the data
 * source, then copies a DatasetsSeriesInfo row through Initialize. The parameterless constructor
 * is followed by property setters, which is how Clone builds its copy. Every setter stores the
 * value and calls OnPropertyChanged only when the new value differs from the stored one under !=.
 */
using Meltavex.PACS.Services;
using Meltavex.PACS.Data;
using Meltavex.Common.DicomData;

using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.Documents
{
    /// <summary>
    /// Represents the document data for a PACS.Net dicom file.
    /// Document Data is meant to be a data only object.
    /// This is used when having to share document between Model and RR library for document crud operations.
    /// </summary>
    public sealed class DicomFileDocumentData : Model, ICloneable
    {
        #region Private Fields
        private DataSource _datasource;
        private Uid _sopInstanceUID;
        private Uid _seriesInstanceUID;
        private int _instanceNumber;
        /// <summary>
        /// Set explicitly to DateTime.MinValue, which is also the default for DateTime, so an
        /// instance that never received a date reports MinValue.
        /// </summary>
        private DateTime _modifiedDate = DateTime.MinValue;
        private byte _version;
        private bool _hasVoiceAnnotation;
        private long _fileSize;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DicomFileDocumentData"/> class.
        /// </summary>
        public DicomFileDocumentData()
        {
        }

        /// <summary>
        /// Builds the instance from a DatasetsSeriesInfo row; both arguments are required, and a
        /// null one raises ArgumentNullException naming it before any property is set.
        /// </summary>
        public DicomFileDocumentData(DatasetsSeriesInfo datasetRow, DataSource datasource)
        {
            if (datasetRow == null)
            {
                throw new ArgumentNullException("datasetRow");
            }
            if (datasource == null)
            {
                throw new ArgumentNullException("datasource");
            }

            // The data source comes from the argument, not the row, because Initialize never sets
            // Datasource; this assignment and each row value copied by Initialize go through the
            // setters, so each one that differs from its default raises a change notification.
            this.Datasource = datasource;
            Initialize(datasetRow);
        }        
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the Datasource for the dataset.
        /// </summary>
        public DataSource Datasource
        {
            get { return this._datasource; }
            set
            {
                // The inequality check means assigning the value already held raises no
                // OnPropertyChanged; the other seven setters use the same pattern with their own
                // property name.
                if (value != this._datasource)
                {
                    this._datasource = value;
                    this.OnPropertyChanged("Datasource");
                }
            }
        }

        public Uid SOPInstanceUID
        {
            get { return this._sopInstanceUID; }
            set
            {
                if (value != this._sopInstanceUID)
                {
                    this._sopInstanceUID = value;
                    this.OnPropertyChanged("SOPInstanceUID");
                }
            }
        }

        public Uid SeriesInstanceUID
        {
            get { return this._seriesInstanceUID; }
            set
            {
                if (value != this._seriesInstanceUID)
                {
                    this._seriesInstanceUID = value;
                    this.OnPropertyChanged("SeriesInstanceUID");
                }
            }
        }

        public long FileSize
        {
            get { return this._fileSize; }
            set
            {
                if (value != this._fileSize)
                {
                    this._fileSize = value;
                    this.OnPropertyChanged("FileSize");
                }
            }
        }

        public byte FileVersion
        {
            get { return this._version; }
            set
            {
                if (value != this._version)
                {
                    this._version = value;
                    this.OnPropertyChanged("FileVersion");
                }
            }
        }

        public bool HasVoiceAnnotation
        {
            get { return this._hasVoiceAnnotation; }
            set
            {
                if (value != this._hasVoiceAnnotation)
                {
                    this._hasVoiceAnnotation = value;
                    this.OnPropertyChanged("HasVoiceAnnotation");
                }
            }
        }

        public int InstanceNumber
        {
            get { return this._instanceNumber; }
            set
            {
                if (value != this._instanceNumber)
                {
                    this._instanceNumber = value;
                    this.OnPropertyChanged("InstanceNumber");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ModifiedDate for the Documents.
        /// </summary>
        public DateTime ModifiedDate
        {
            get { return this._modifiedDate; }
            set
            {
                if (value != this._modifiedDate)
                {
                    this._modifiedDate = value;
                    this.OnPropertyChanged("ModifiedDate");
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Create a copy of the current Document
        /// </summary>
        /// <returns>A copy of the current Document</returns>
        public DicomFileDocumentData Clone()
        {
            // Builds the copy through the parameterless constructor and the public setters. The
            // copy starts from defaults, and each copied value that differs from its default
            // raises OnPropertyChanged on the new object. Datasource and the two Uid values are
            // assigned as they are, and no nested copy is made here.
            return new DicomFileDocumentData()
            {
                Datasource = this.Datasource,
                FileSize = this.FileSize,
                FileVersion = this.FileVersion,
                HasVoiceAnnotation = this.HasVoiceAnnotation,
                InstanceNumber = this.InstanceNumber,
                ModifiedDate = this.ModifiedDate,
                SeriesInstanceUID = this.SeriesInstanceUID,
                SOPInstanceUID = this.SOPInstanceUID
            };
        }

        /// <summary>
        /// Explicit ICloneable implementation, so callers holding the interface get the same copy
        /// typed as object, while code using the class directly gets the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Copies the datasets series info into this instance.
        /// </summary>
        /// <param name="datasetRow">The datasets series info.</param>
        private void Initialize(DatasetsSeriesInfo datasetRow)
        {
            // Each UID string from the row is wrapped in a new Uid; the remaining fields are
            // copied one to one with no range checks.
            this.SOPInstanceUID = new Uid(datasetRow.InstanceUID);
            this.SeriesInstanceUID = new Uid(datasetRow.SeriesUID);
            // A row with no file size yields 0, so FileSize cannot tell an unknown size from an
            // empty file.
            this.FileSize = !datasetRow.FileSize.HasValue ? 0 : datasetRow.FileSize.Value;            
            this.FileVersion = datasetRow.Version;
            this.HasVoiceAnnotation = datasetRow.HasVoiceAnnotation;
            this.InstanceNumber = datasetRow.InstanceNumber;
            this.ModifiedDate = datasetRow.ModifiedDate;
        }
        #endregion
    }
}
