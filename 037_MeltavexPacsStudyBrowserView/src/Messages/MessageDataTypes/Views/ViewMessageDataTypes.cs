/*
 * Layout and display preference types for the file explorer and study browser views, the grid
 * settings they share, a size-and-location message, and a view visibility message. Both view
 * preference classes implement the same layout interface and each holds a
 * DataGridDisplayPreferences for the filtered studies, patient history and series grids. The file
 * explorer and grid preference classes are marked serializable; the study browser preferences
 * class is not.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Drawing;
using Meltavex.Pacs.StudyBrowserView.Interfaces;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views
{
    /// <summary>
    /// WindowState here is the WPF enum, unlike the WinForms one used by the study browser
    /// preferences.
    /// </summary>
    [Serializable]
    public class FileExplorerViewPreferences : IBrowserLayoutPreferences
    {
        public string DockingPreferences { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public WindowState WindowState { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public DataGridDisplayPreferences GridPreferences { get; set; }
        public int MaxStudies { get; set; }
        public bool KeepCurrentSelectionInFilterResults { get; set; }
        public string UITheme { get; set; }
        public int UISize { get; set; }
    }

    /// <summary>
    /// Each of the three grids has a column layout plus a first and second sort priority.
    /// </summary>
    [Serializable]
    public class DataGridDisplayPreferences
    {
        public List<ColumnInfo> FilteredStudiesGridLayout { get; set; }
        public SortingData FilteredStudiesFirstPriority { get; set; }
        public SortingData FilteredStudiesSecondPriority { get; set; }

        public List<ColumnInfo> PatientHistoryGridLayout { get; set; }
        public SortingData PatientHistoryFirstPriority { get; set; }
        public SortingData PatientHistorySecondPriority { get; set; }

        public List<ColumnInfo> SeriesGridLayout { get; set; }
        public SortingData SeriesFirstPriority { get; set; }
        public SortingData SeriesSecondPriority { get; set; }

        /// <summary>
        /// The layouts start as empty lists, never null, while all six sort priorities start null
        /// until they are set.
        /// </summary>
        public DataGridDisplayPreferences()
        {
            FilteredStudiesGridLayout = new List<ColumnInfo>();
            PatientHistoryGridLayout = new List<ColumnInfo>();
            SeriesGridLayout = new List<ColumnInfo>();
        }
    }

    /// <summary>
    /// Location is spelled out as System.Drawing.Point because both System.Windows and
    /// System.Drawing are imported and each defines a Point.
    /// </summary>
    public class StudyBrowserSizeAndLocationMessage
    {
        public System.Drawing.Point Location;
        public int Width;
        public int Height;
    }

    /// <summary>
    /// Holds everything the file explorer preferences hold, plus tab visibility, the selected tab
    /// index, auto search, docking tab display and stat-study ordering options.
    /// </summary>
    public class StudyBrowserViewPreferences : IBrowserLayoutPreferences
    {
        public string DockingPreferences { get; set; }
        public bool WorklistFilterTabVisible { get; set; }
        public bool TeachingFilesFilterTabVisible { get; set; }
        public bool PreliminaryResultsTabVisible { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        // The WinForms state (same names and values as the WPF one), so that the viewer's
        // preferences build this message where WPF is not installed (Mono).
        public System.Windows.Forms.FormWindowState WindowState { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public int SelectedTab { get; set; }
        public DataGridDisplayPreferences GridPreferences { get; set; }
        public int MaxStudies { get; set; }
        public bool AutoSearch { get; set; }
        public bool KeepCurrentSelectionInFilterResults { get; set; }
        public bool ShowDockingTabs { get; set; }
        public string UITheme { get; set; }
        public int UISize { get; set; }
        public bool ShowStatStudiesOnTopInPatientHistory { get; set; }
        public bool StatStudiesOnTop { get; set; }
        public bool SortFilteredStudiesByPriority { get; set; }
        public int DaysToEmphasizeStatStudies { get; set; }
    }

    public class ViewVisibilityData
    {
        public bool Visible { get; set; }
        public BroswerViewType ViewType { get; set; }

        /// <summary>
        /// Prints the view type's name followed by the flag, in the form "&lt;ViewType&gt;
        /// Visibility = True".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} Visibility = {1}", ViewType, Visible);
        }
    }
}
