namespace Meltavex.Common.DicomData.Iod
{
    using System;

    /// <summary>
    /// IOD for Referenced_Series_Sequence
    /// </summary>
    public sealed class ReferencedSeriesSequenceIOD : SQIOD
    {
        /// <summary>
        /// Creates a new Referenced Series IOD
        /// </summary>
        public ReferencedSeriesSequenceIOD()
            : base(VrDictionary.Tags.ReferencedSeriesSequence)
        {
        }

        /// <summary>
        /// Creates a new Referenced Series IOD from an existing element
        /// </summary>
        /// <exception cref="System.ArgumentNullException">e is null</exception>
        public ReferencedSeriesSequenceIOD(Element e)
            : base(e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Only the Referenced Series Sequence tag is accepted.
            if (e.Tag != VrDictionary.Tags.ReferencedSeriesSequence)
            {
                throw new ApplicationException("Invalid element for Referenced Series Sequence");
            }
        }

        /// <summary>
        /// Gets or sets the Series Date.
        /// </summary>
        public DateTime SeriesDate
        {
            get
            {
                return GetDate(VrDictionary.Tags.SeriesDate);
            }

            set
            {
                SetDate(VrDictionary.Tags.SeriesDate, value);
            }
        }

        /// <summary>
        /// Gets or sets the Series Time;
        /// </summary>
        public DateTime SeriesTime
        {
            get
            {
                return GetTime(VrDictionary.Tags.SeriesTime);
            }

            set
            {
                SetTime(VrDictionary.Tags.SeriesTime, value);
            }
        }

        /// <summary>
        /// Gets or sets the Series Date/Time.
        /// </summary>
        public DateTime SeriesDateTime
        {
            get
            {
                // Date and time come from two separate tags and are combined into one value.
                return GetCombinedDateTime(VrDictionary.Tags.SeriesDate, VrDictionary.Tags.SeriesTime);
            }

            set
            {
                // Both tags are written from one DateTime; the date part goes to SeriesDate and
                // the time part to SeriesTime.
                SetDate(VrDictionary.Tags.SeriesDate, value);
                SetTime(VrDictionary.Tags.SeriesTime, value);
            }
        }

        /// <summary>
        /// Gets or sets a series instance UID.
        /// </summary>
        public Uid SeriesInstanceUID
        {
            get
            {
                return GetUid(VrDictionary.Tags.SeriesInstanceUid, 0);
            }

            set
            {
                SetUid(VrDictionary.Tags.SeriesInstanceUid, value, 0);
            }
        }

        /// <summary>
        /// Gets or sets a Retrieve AE Title.
        /// </summary>
        public StringList RetrieveAETitle
        {
            get
            {
                // Reading adds an empty AE element if none exists, so a read changes the element.
                if (!e.Exists(VrDictionary.Tags.RetrieveAETitle))
                {
                    e.Add(new Element(VrDictionary.Tags.RetrieveAETitle, VR.AE));
                }

                // The list is built from this AE element, so entries added through it are stored
                // here.
                return (new StringList(e.GetSequenceElement(VrDictionary.Tags.RetrieveAETitle)));
            }
        }

        /// <summary>
        /// Gets the Storage Media File-set ID.
        /// </summary>
        public string StorageMediaFileSetID
        {
            get
            {
                // Read-only; this class has no setter for this value.
                return GetString(VrDictionary.Tags.StorageMediaFileSetId);
            }
        }

        /// <summary>
        /// Gets the Storage Media File-set UID.
        /// </summary>
        public Uid StorageMediaFileSetUID
        {
            get
            {
                // Read-only and index 0, the same as the other UIDs.
                return GetUid(VrDictionary.Tags.StorageMediaFileSetUid, 0);
            }
        }

        /// <summary>
        /// Gets a Referenced SOP Sequence.
        /// </summary>
        public ReferencedInstanceIOD ReferencedSOPSequence
        {
            get
            {
                // The SOP sequence is created on demand, like the other nested sequences.
                if (!e.Exists(VrDictionary.Tags.ReferencedSopSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ReferencedSopSequence, VR.SQ));
                }

                return (new ReferencedInstanceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedSopSequence)));
            }
        }
    }
}
