using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;

namespace Meltavex.Pacs.PacsViewer.StudyBrowser.Controls
{
    /// <summary>
    /// This is used to store the Patient History Window preferences.
    /// </summary>
    public class PatientHistoryPreferences : PreferencesBase
    {
        /// <summary>
        /// Field defaults apply when no saved preferences exist.
        /// </summary>
        public Point Location = new Point(100, 100);                //!< Form Location
        public Size Size = new Size(705, 430);                      //!< Form Size
        public ListControlPreferences StudyListControlPrefs = new ListControlPreferences();     //!< Filter List Control Preferences for study view
        public ListControlPreferences SeriesListControlPrefs = new ListControlPreferences();    //!< Filter List Control Preferences for series view
        public StudyInfoControlPreferences StudyInfoControlPrefs = new StudyInfoControlPreferences();     //!< Study info panel preferences
        public int Splitter1SplitPosition = 200;                //!< Pos of the top splitter

        /// <summary>
        /// Convert Study Browser columns from previous column settings (pre 5.7.4: 43 fields).
        /// Missing columns added at the end: Modality Worklist, Procedure Code, Motion/Cardiac.
        /// Missing columns previously existing in the Admin Fields: Pathologic Entity, Stroke.
        /// Missing columns added for offline cache: Cached, Image Downloaded.
        /// Missing columns added for study of interest: Study Of Interest
        /// </summary>
        private const int OldProcedureCodeIndex = 32, NewProcedureCodeIndex = 43, NewPathologicEntityIndex = 34, NewStudyOfInterestIndex = 40;

        /// <summary>  
        /// Study Browser total number of columns to set.
        /// 5.7.4 total: 43.
        /// 5.9.2 total: 44.
        /// </summary>
        private const int NewTotalNumberOfFields = 44;

        /// <summary>
        /// Convert into PatientHistoryWindowSharedPreferences.
        /// </summary>
        public PatientHistoryWindowSharedPreferences ToSharedpatientHistoryPreferences()
        {
            // Builds new grid preferences from the old list-control settings without changing this
            // object.
            var patientHistoryPreferences = new PatientHistoryWindowSharedPreferences();

            // The grid preferences are replaced first, so the layout filled below starts empty.
            patientHistoryPreferences.GridPreferences = new DataGridDisplayPreferences();

            // set up the Layout Info with the appropraite number of fields.
            SetupInitialFields(patientHistoryPreferences.GridPreferences.PatientHistoryGridLayout);

            // transfer Study List info to new GridPrefs in the Layout Info
            var studyListPrefs = StudyListControlPrefs;
            // Must run after SetupInitialFields, because conversion indexes into the already
            // created columns.
            ConvertStudyColumnData(patientHistoryPreferences.GridPreferences.PatientHistoryGridLayout,
                studyListPrefs.ColumnState);

            // Convert study's primary and secondary sorting info to StatusInfo's enums
            patientHistoryPreferences.GridPreferences.PatientHistoryFirstPriority =
                StudyBrowserControlPreferences.ConvertStudySortString(studyListPrefs.SortString);
            patientHistoryPreferences.GridPreferences.PatientHistorySecondPriority =
                StudyBrowserControlPreferences.ConvertStudySortString(studyListPrefs.SortStringSecondary);

            // transfer Series List info to new GridPrefs in the Layout Info
            var seriesListPrefs = SeriesListControlPrefs;
            StudyBrowserControlPreferences.ConvertSeriesColumnData(
                patientHistoryPreferences.GridPreferences.SeriesGridLayout,
                seriesListPrefs.ColumnState);

            // Convert series' primary and secondary sorting info to StatusInfo's enums
            patientHistoryPreferences.GridPreferences.SeriesFirstPriority =
                StudyBrowserControlPreferences.ConvertSeriesSortString(seriesListPrefs.SortString);
            patientHistoryPreferences.GridPreferences.SeriesSecondPriority =
                StudyBrowserControlPreferences.ConvertSeriesSortString(seriesListPrefs.SortStringSecondary);

            return patientHistoryPreferences;
        }

        /// <summary>
        /// Appends NewTotalNumberOfFields columns, each visible with DisplayIndex equal to its
        /// position, then hides 35–39 and 41–43; 34 and 40 stay visible here.
        /// </summary>
        private void SetupInitialFields(List<ColumnInfo> gridLayout)
        {
            for (var i = 0; i < NewTotalNumberOfFields; i++)
            {
                var colInfo = new ColumnInfo { Visibility = System.Windows.Visibility.Visible, DisplayIndex = i };

                // fields after the pathologic entity field are hidden by default, except study of interest
                if ((i > NewPathologicEntityIndex && i < NewStudyOfInterestIndex) || i > NewStudyOfInterestIndex)
                {
                    colInfo.Visibility = System.Windows.Visibility.Hidden;
                }
                gridLayout.Add(colInfo);
            }
        }

        /// <summary>
        /// Convert indice and widths of study into new format.
        /// </summary>
        /// Example of before: 
        /// studyListPrefs.ColumnState[x].
        /// new ColumnState(0, 0, cptModalityIndex, "Modality", 50, true),
        /// new ColumnState(1, 1, cptPatientIdIndex, "Patient ID", 65, true),
        /// new ColumnState(2, 2, cptNameLastIndex, "Last Name", 75, true),
        /// new ColumnState(3, 3, cptNameFirstIndex, "First Name", 75, true),
        /// 
        /// Above, column 0 takes the from the previous grid's column index 3
        /// 
        /// Detailed Conversion Info:
        ///     PatientHistory.gridInfo.ColumnIndice.
        ///     0  Data Source, (None)
        ///     1  Patient ID,  PID
        ///     2  Last Name,   LN
        ///     3  First Name,  FN
        ///	    4  Birth Date,  (None)
        ///	    5  Sex,         (None)
        ///     6  Study ID,    SID
        ///	    7  Study Date,  SD
        ///	    8  Modality,    MOD
        ///     9  Procedure,   ANA
        ///	    10 Radiologist, PHY
        ///	    11 Ref. Phys.,  REF
        ///	    12 Status,      ST
        ///	    13 User,        UN
        ///	    14 Cache,       I
        ///     15 Study UID,   (None)
        ///     16 Accession,   ACC
        ///     17 Fieldname 1, (None)
        ///     18 Fieldname 2, (None)
        ///     19 Hide Images. (None)
        ///     20 Key Images,  KEY
        ///     21 Critical F.  (None)
        ///     22 Teaching,    (None)
        ///     23 Custom 1,    (None)
        ///     24 Custom 2,    (None)
        ///     25 Custom 3,    (None)
        ///     26 Report,      RP
        ///     27 Notes,       N
        ///     28 Status,      WS
        ///     29 Priority,    (None)
        ///     30 Imps. Fac.,  (None)
        ///     31 Assign To,   (None)
        ///     32 Assigned On, (None)
        /// gridInfo.ColumnIndice: 
        ///     1, 3, 2, 0, 4, 5, 6, 7, 8, 10, 11, 12, 13, 9, 16, 20, 31, 27, 14, 22, 23, 24, 29
        /// gridInfo.ColumnWidths:
        ///     100, 160, 138, 98, 100, 100, 100, 99, 100, 117, 117, 106, 107, 100, 123, 37 
        ///     101, 200, 200, 200, 200, 200, 200, 200, 200, 200, 106
        /// 
        /// gridInfo.ColumnIndiceSeries:
        ///     0, 4, 2, 1, 5, 3, 6
        /// gridInfo.ColumnWidthsSeries:
        ///     200, 160, 160, 70, 60, 120, 120
        /// 
        /// Detailed Conversion Info:
        ///     Column Position Index-> (None)       →       0.Performed Procedure Step ID
        ///     First Column        →                1 →     1.Description (Perf. Proct. Step Description)
        ///     Second Colummn      →                3 →     2.Body Part
        ///     Thrid Colummn       →                2 →     3.Session Number
        ///     4th Colummn         →                0 →     4.Series Instance UID
        ///     5th Colummn         →                4 →     5.Image Count
        ///     6th Column          →                5 →     6.Notes
        ///     
        /// Notes for Payload of columnstate ->     -2 →     7.CachedImageCount
        public static void ConvertStudyColumnData(List<ColumnInfo> gridLayout, ColumnState[] columnState)
        {
            // Old states are taken in Index order, so each lands in the next new column after the
            // two fixed leading columns.
            var newStudyColState = columnState.OrderBy(col => col.Index); // 0-indexed
            
            // procedure code (PC for short) was being placed at the end of the Study Browser column list, but now we move it to the right column in the list
            ColumnState oldProcedureCodePrefs = new ColumnState { Position = -1 };

            // Positions 0 and 1 are the two leading columns with no old counterpart, fixed visible
            // at width 50.
            var index = 0;

            // The 1st two column only has visible and width states only
            var col = gridLayout[index++];
            col.Visibility = System.Windows.Visibility.Visible;
            col.Width = 50;

            col = gridLayout[index++];
            col.Visibility = System.Windows.Visibility.Visible;
            col.Width = 50;

            // index is incremented before the checks below, so they test the position of the next
            // column; the old procedure-code state still consumes a new column slot.
            foreach (var v in newStudyColState)
            {
                // get the new column state for this old column
                col = gridLayout[index++];

                // hold this column for later use.  The PC column is placed at the end of the Study Browser's columns
                if (v.Index == OldProcedureCodeIndex)
                {
                    oldProcedureCodePrefs = v;
                    continue;
                }

                // field indices 35-39 and above 40 should always be set to hidden, skipping them
                if ((index > NewPathologicEntityIndex && index < NewStudyOfInterestIndex) || index > NewStudyOfInterestIndex)
                {
                    col.Visibility = System.Windows.Visibility.Hidden;
                    continue;
                }

                // Old positions shift by 2 to allow for the two leading columns set above.
                col.DisplayIndex = v.Position + 2; // offset by an additional 2 to incorporate the underpinning icon columns (cache, key, and images, respectively off top the current tabular column "I" or "Cache").... or if i forget this, the procedure code column isn't mapped to its DisplayIndex correctly
                col.Visibility = v.Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                col.Width = v.Width;
            }

            // "Pathologic/Stroke" field index was defined and not being used, but now it is.  Is not visible by default.
            gridLayout[NewPathologicEntityIndex].Visibility = System.Windows.Visibility.Hidden;

            // apply the held procedure code column state, if one was found
            if (oldProcedureCodePrefs.Position != -1)
            {
                col = gridLayout[NewProcedureCodeIndex];
                col.DisplayIndex = oldProcedureCodePrefs.Position + 2; // offset by an additional 2 to incorporate the underpinning icon columns (cache, key, and images, respectively off top the current tabular column "I" or "Cache").... or if i forget this, the procedure code column isn't mapped to its DisplayIndex correctly
                col.Visibility = oldProcedureCodePrefs.Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                col.Width = oldProcedureCodePrefs.Width;
            }
        }      
    }
}
