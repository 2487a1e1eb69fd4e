/*
 * Shows one patient study from one data source as a WinForms list row. SetData copies study fields
 * into sub-items whose positions are the FieldName values. SetCachedData records how many images
 * are cached locally. Both then call Refresh, which picks the row color, the icon index into
 * SmallImageList and the image-count text. Equality and hashing rest on the study UID plus the
 * source name, and the nested Comparer sorts rows by FieldName column with type-aware rules for
 * dates, counts and priority.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.PACS.Services;
using Meltavex.PACS.Data;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.PACS.Common;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Libraries.WindowsControls;
using Strings = Meltavex.Applications.PacsViewer.Strings;

namespace Meltavex.Pacs.PacsViewer.StudyBrowser
{
    public class PatientStudyItem : ListViewItem
    {
        /// <summary>
        /// List of possible fields that are selectable in the study browser
        /// </summary>
        public enum FieldName
        {
            /// <summary>
            /// Each value is both the SubItems index written by SetData and the column number given
            /// to Comparer, so the values must stay contiguous from 0 in the order SetData inserts
            /// them; None (-1) names no column.
            /// </summary>
            None = -1,
            Data_Source = 0,
            Patient_ID = 1,
            Last_Name = 2,
            First_Name = 3,
            Birth_Date = 4,
            Gender = 5,
            Study_ID = 6,
            Study_Date = 7,
            Modality = 8,
            Anatomical_Area = 9,
            Radiologist = 10,
            Referring_Physician = 11,
            Status = 12,
            Current_User = 13,
            Image_Count = 14,
            Study_UID = 15,
            Accession = 16,
            Hospital = 17,
            Institution = 18,
            Has_Key_Images = 19,
            Has_Critical_Findings = 20,
            Teaching_File = 21,
            Custom_1 = 22,
            Custom_2 = 23,
            Custom_3 = 24,
            Report = 25,
            Notes = 26,
            Procedure_Status = 27,
            Priority = 28,
            Facility = 29,
            Assigned_To = 30,
            Assigned_To_Date = 31,
            Study_Of_Interest = 32,
        }
        #region Indices and size
        /// <summary>
        /// Created on first use by SmallImageList and shared by all items; its image order is what
        /// ImageIndex 0 and 1 in Refresh refer to.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")] // for .NET2.0 only issue
        static private ImageList s_smallImageList = null;
        #endregion

        #region Previous instance data

        /// <summary>
        /// Study record and source from the last SetData call, read by Refresh, GetContext, Equals
        /// and the comparer.
        /// </summary>
        PatientStudyInfo _patientStudy;
        DataSource _dataSource;
        /// <summary>
        /// True once SetCachedData has been given a count above zero; SetData does not reset it.
        /// </summary>
        bool _cached;
        /// <summary>
        /// _numImagesCached comes from SetCachedData and _numImagesAvailable from the study's
        /// NumImages in SetData; Refresh compares the two.
        /// </summary>
        int _numImagesCached;
        int _numImagesAvailable;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Fills the row at once, so dataSource and patientStudy must be non-null, since SetData
        /// reads members of both straight away.
        /// </summary>
        public PatientStudyItem(DataSource dataSource, PatientStudyInfo patientStudy)
        {
            SetData(dataSource, patientStudy);
        }


        #endregion

        #region Properties

        public DataSource DataSource
        {
            get { return _dataSource; }
        }

        public bool Cached
        {
            get
            {
                return _cached;
            }
        }

        public PatientStudyInfo Data
        {
            get
            {
                return _patientStudy;
            }
        }

        public bool AutoOpened { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Can be called again to refill the row for new data; the cached count and cache flag from
        /// earlier SetCachedData calls carry over.
        /// </summary>
        public void SetData(DataSource dataSource, PatientStudyInfo patientStudy)
        {
            // Store pointer to study data and source
            _dataSource = dataSource;
            _patientStudy = patientStudy;

            // A study with no image count is treated as 0 available images, which also makes
            // Refresh treat it as fully cached while nothing is cached (0 == 0).
            _numImagesAvailable = patientStudy.NumImages == null ? 0 : (int)patientStudy.NumImages;

            // User Strings
            string assignedToName = null;
            string radiologist = null;
            if (_patientStudy.PhysicianUserName != null)
            {
                // Builds "user (last, first)" with missing name parts left blank, so user name u1
                // with only last name L gives "u1 (L, )"; a null user name leaves the string null.
                // This value fills the Referring_Physician column.
                assignedToName = string.Format("{0} ({1}, {2})", _patientStudy.PhysicianUserName, _patientStudy.PhysicianLastName == null ? "" : _patientStudy.PhysicianLastName, _patientStudy.PhysicianFirstName == null ? "" : _patientStudy.PhysicianFirstName);
            }
            if (_patientStudy.RadiologistUserName != null)
            {
                radiologist = string.Format("{0} ({1}, {2})", _patientStudy.RadiologistUserName, _patientStudy.RadiologistLastName == null ? "" : _patientStudy.RadiologistLastName, _patientStudy.RadiologistFirstName == null ? "" : _patientStudy.RadiologistFirstName);
            }

            // Sub-items are inserted in ascending FieldName order, so each Insert lands at the
            // current end and its index equals the enum value; an Insert past the current count
            // would throw.
            SubItems.Clear();
            SubItems.Insert((int)FieldName.Data_Source, new ListViewSubItem(this, _dataSource.SourceName));
            SubItems.Insert((int)FieldName.Patient_ID, new ListViewSubItem(this, _patientStudy.PatientID));
            SubItems.Insert((int)FieldName.Last_Name, new ListViewSubItem(this, _patientStudy.LastName));
            SubItems.Insert((int)FieldName.First_Name, new ListViewSubItem(this, _patientStudy.FirstName));
            SubItems.Insert((int)FieldName.Birth_Date, new ListViewSubItem(this, _patientStudy.BirthTime == null ? "" : _patientStudy.BirthTime.Value.ToShortDateString()));
            SubItems.Insert((int)FieldName.Gender, new ListViewSubItem(this, _patientStudy.Gender == null ? "" : _patientStudy.Gender));
            SubItems.Insert((int)FieldName.Study_ID, new ListViewSubItem(this, _patientStudy.StudyID == null ? "" : _patientStudy.StudyID));
            SubItems.Insert((int)FieldName.Study_Date, new ListViewSubItem(this, _patientStudy.StudyDate.ToString()));
            SubItems.Insert((int)FieldName.Modality, new ListViewSubItem(this, _patientStudy.Modality));
            SubItems.Insert((int)FieldName.Anatomical_Area, new ListViewSubItem(this, _patientStudy.AnatomicalArea == null ? "" : _patientStudy.AnatomicalArea));
            SubItems.Insert((int)FieldName.Radiologist, new ListViewSubItem(this, radiologist));
            SubItems.Insert((int)FieldName.Referring_Physician, new ListViewSubItem(this, assignedToName));
            SubItems.Insert((int)FieldName.Status, new ListViewSubItem(this, Meltavex.PACS.Services.EnumRes.GetEnumLocaleName((StudyStatus)_patientStudy.Status)));
            SubItems.Insert((int)FieldName.Current_User, new ListViewSubItem(this, _patientStudy.CurrentUserUserName == null ? "" : _patientStudy.CurrentUserUserName));
            SubItems.Insert((int)FieldName.Image_Count, new ListViewSubItem(this, _numImagesAvailable.ToString()));
            SubItems.Insert((int)FieldName.Study_UID, new ListViewSubItem(this, _patientStudy.StudyUID));
            SubItems.Insert((int)FieldName.Accession, new ListViewSubItem(this, _patientStudy.Accession == null ? "" : _patientStudy.Accession));
            SubItems.Insert((int)FieldName.Hospital, new ListViewSubItem(this, _patientStudy.PatientGroup));
            SubItems.Insert((int)FieldName.Institution, new ListViewSubItem(this, _patientStudy.Institution == null ? "" : _patientStudy.Institution));
            SubItems.Insert((int)FieldName.Has_Key_Images, new ListViewSubItem(this, _patientStudy.HasKeyImages ? "X" : " "));
            // Only a HasCriticalFindings value equal to true shows X; anything else shows a blank.
            SubItems.Insert((int)FieldName.Has_Critical_Findings, new ListViewSubItem(this, _patientStudy.HasCriticalFindings == true ? "X" : " "));
            SubItems.Insert((int)FieldName.Teaching_File, new ListViewSubItem(this, _patientStudy.IsTeachingFile ? "X" : " "));
            SubItems.Insert((int)FieldName.Custom_1, new ListViewSubItem(this, _patientStudy.Custom1 == null ? "" : _patientStudy.Custom1));
            SubItems.Insert((int)FieldName.Custom_2, new ListViewSubItem(this, _patientStudy.Custom2 == null ? "" : _patientStudy.Custom2));
            SubItems.Insert((int)FieldName.Custom_3, new ListViewSubItem(this, _patientStudy.Custom3 == null ? "" : _patientStudy.Custom3));
            SubItems.Insert((int)FieldName.Report, new ListViewSubItem(this, _patientStudy.HasReport ? "X" : " "));
            // Any non-null Comments value, even an empty one, shows X.
            SubItems.Insert((int)FieldName.Notes, new ListViewSubItem(this, _patientStudy.Comments == null ? " " : "X"));
            SubItems.Insert((int)FieldName.Procedure_Status, new ListViewSubItem(this, Meltavex.PACS.Services.EnumRes.GetEnumLocaleName((ProcedureStatus)_patientStudy.ProcedureStatus)));
            SubItems.Insert((int)FieldName.Priority, new ListViewSubItem(this, Meltavex.PACS.Services.EnumRes.GetEnumLocaleName((StudyPriority)_patientStudy.Priority)));
            SubItems.Insert((int)FieldName.Facility, new ListViewSubItem(this, _patientStudy.FacilityName));
            SubItems.Insert((int)FieldName.Assigned_To, new ListViewSubItem(this, _patientStudy.AssignedToUserName == null ? "" : _patientStudy.AssignedToUserName));
            SubItems.Insert((int)FieldName.Assigned_To_Date, new ListViewSubItem(this, _patientStudy.AssignedToDate == null ? "" : _patientStudy.AssignedToDate.ToString()));
            SubItems.Insert((int)FieldName.Study_Of_Interest, new ListViewSubItem(this, _patientStudy.IsStudyOfInterest ? "X" : " "));

            // The cached font is applied only if this source caches and SetCachedData has already
            // reported cached images, so it is not set on the first SetData call from the
            // constructor.
            if (_dataSource.Cache && _cached)
            {
                this.Font = StudyViewTableControl.FONT_STYLE_CACHED_RECORD;
            }

            Refresh();
        }

        /// <summary>
        /// Gets the patient context object to be used for showing the correct patients in studybrowser
        /// </summary>
        /// <returns></returns>
        public PatientContext GetContext()
        {
            // Returns a StudyContext keyed by patient group, patient ID, accession (null becomes
            // empty) and modality.
            return new StudyContext() { PatientGroup = _patientStudy.PatientGroup, PatientID = _patientStudy.PatientID, Accession = _patientStudy.Accession == null ? "" : _patientStudy.Accession, Modality = _patientStudy.Modality };
        }

        public void SetCachedData(int numImagesCached)
        {
            // Work is done only when the count changes, so repeated reports of the same number do
            // not redraw; any count above 0 marks the item cached.
            if (_numImagesCached != numImagesCached)
            {
                _numImagesCached = numImagesCached;
                _cached = _numImagesCached > 0;
                Refresh();
            }
        }

        #region Private functions
        private void Refresh()
        {
            // Full caching means the two counts are equal, for example 12 of 12; 0 available with
            // 0 cached also counts.
            bool isFullyCached = (_numImagesAvailable == _numImagesCached);

            // Priority 1 turns the row red whatever the cache state; otherwise fully cached rows
            // are green and the rest use the system window text color.
            ForeColor = _patientStudy.Priority == 1
                    ? Color.Red
                    : (isFullyCached
                        ? Color.Green
                        : System.Drawing.SystemColors.WindowText);

            // 0 and 1 index the cached and remote icons in the order SmallImageList adds them.
            ImageIndex = isFullyCached ? 0 : 1;

            // A partial cache, such as 4 of 12 images, formats both numbers through the
            // PatientStudyItem0001 resource; otherwise the cell shows just the available count.
            SubItems[(int)FieldName.Image_Count].Text = (_cached && (_numImagesCached != _numImagesAvailable)) ? String.Format(Strings.PatientStudyItem0001, _numImagesCached, _numImagesAvailable) : _numImagesAvailable.ToString();
        }
        #endregion

        #endregion
        #region Public Functions in Videre
        public override String ToString()
        {
            return string.Format(Strings.R_PatientStudyItem0002, string.Format(Strings.R_PatientStudyItem0003, this.Data.FirstName, this.Data.LastName), this.Data.PatientID, this.Data.Accession);
        }

        public override bool Equals(object obj)
        {
            PatientStudyItem other = obj as PatientStudyItem;
            if (other != null)
            {
                // Two rows are equal when they hold the same study UID from a data source with the
                // same name; anything that is not a PatientStudyItem falls back to base.Equals.
                return object.Equals(other.Data.StudyUID, this.Data.StudyUID) && DataSource.SourceName.Equals(other.DataSource.SourceName);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Combines the two hashes with a bitwise AND; items equal under Equals share both
            // inputs and so get the same hash.
            return this.Data.StudyUID.GetHashCode() & DataSource.SourceName.GetHashCode();
        }
        #endregion


        #region Specialized Comparer
        /// <summary>
        /// Sorts PatientStudyItem rows by FieldName columns, with an optional secondary column
        /// handled by ListViewItemComparer.
        /// </summary>
        public class Comparer : ListViewItemComparer
        {
            public Comparer(FieldName column, bool ascending)
                : base((int)column, ascending)
            {
            }

            public Comparer(FieldName column, bool ascending, FieldName secondaryColumn, bool secondaryAscending)
                : base((int)column, ascending, (int)secondaryColumn, secondaryAscending)
            {
            }

            /// <summary>
            /// The special cases read study data through the as-casts, so they need
            /// PatientStudyItem rows; any other column uses the base comparison.
            /// </summary>
            protected override int CompareColumn(ListViewItem item1, ListViewItem item2, int column, bool ascending)
            {
                PatientStudyItem study1 = item1 as PatientStudyItem;
                PatientStudyItem study2 = item2 as PatientStudyItem;
                FieldName enumColumn = (FieldName)column;
                switch (enumColumn)
                {
                    case FieldName.Study_Date:
                        // Compares the stored DateTime values rather than the displayed text, and
                        // flips the sign for descending order.
                        return (ascending ? 1 : -1) * DateTime.Compare(study1.Data.StudyDate, study2.Data.StudyDate);
                    case FieldName.Patient_ID:
                        {
                            // Equal patient IDs are ordered by patient group, ignoring case, so
                            // the same ID from different groups stays sorted.
                            int comparison = base.CompareColumn(item1, item2, column, ascending);
                            if (comparison == 0)
                            {
                                comparison = (ascending ? 1 : -1) * string.Compare(study1.Data.PatientGroup, study2.Data.PatientGroup, true);
                            }
                            return comparison;
                        }
                    case FieldName.Birth_Date:
                        // A missing birth date on the first item returns -1 and on the second
                        // returns 1 before the ascending sign is applied, so these results do not
                        // change with sort direction.
                        if (study1.Data.BirthTime == null)
                        {
                            return -1;
                        }
                        else if (study2.Data.BirthTime == null)
                        {
                            return 1;
                        }
                        else
                        {
                            return (ascending ? 1 : -1) * DateTime.Compare((DateTime)study1.Data.BirthTime, (DateTime)study2.Data.BirthTime);
                        }
                    case FieldName.Image_Count:
                        int study1Images, study2Images;
                        // Missing image counts follow the same rule as birth dates: -1 or 1,
                        // independent of direction.
                        if (study1.Data.NumImages == null)
                            return -1;
                        if (study2.Data.NumImages == null)
                            return 1;
                        study1Images = Convert.ToInt32(study1.Data.NumImages);
                        study2Images = Convert.ToInt32(study2.Data.NumImages);
                        return (ascending ? 1 : -1) * study1Images.CompareTo(study2Images);
                    case FieldName.Last_Name:
                        {
                            // Equal last names fall back to first name, ignoring case.
                            int comparison = base.CompareColumn(item1, item2, column, ascending);
                            if (comparison == 0)
                            {
                                comparison = (ascending ? 1 : -1) * string.Compare(study1.Data.FirstName, study2.Data.FirstName, true);
                            }
                            return comparison;
                        }
                    case FieldName.Priority:
                        // Priority 0 is ranked as 5 and any other priority p as 2p, so ascending
                        // order runs 1 (2), 2 (4), 0 (5), 3 (6).
                        int routineVal = 5; //Routine priority value
                        int study1PriorityValue = (study1.Data.Priority == 0) ? routineVal : (study1.Data.Priority * 2);
                        int study2PriorityValue = (study2.Data.Priority == 0) ? routineVal : (study2.Data.Priority * 2);
                        return ((ascending ? 1 : -1) * study1PriorityValue.CompareTo(study2PriorityValue));
                    default:
                        return base.CompareColumn(item1, item2, column, ascending);
                }
            }
        }
        #endregion

        public static ImageList SmallImageList
        {
            get
            {
                // Built once on first access and then reused; adding the cached image first makes
                // it index 0 and the remote image index 1, matching Refresh.
                if (s_smallImageList == null)
                {
                    s_smallImageList = new ImageList();
                    s_smallImageList.Images.Add(Bitmaps.GetBitmap("PatientStudyCached16.png"));
                    s_smallImageList.Images.Add(Bitmaps.GetBitmap("PatientStudyRemote16.png"));
                }
                return s_smallImageList;
            }
        }
    }
}
