/*
 * Preferences for patient history windows, split into shared settings (docking, grid layout,
 * grouping, schema) and per-window settings (position, size, instance number, parent window,
 * patient key).
 */
using System.Drawing;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.PACS.Services;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views
{
    public class PatientHistoryWindowSharedPreferences
    {
        /// <summary>
        /// Schema is a plain property, so a new instance has 0 until a caller sets it, for example
        /// to CurrentSchema.
        /// </summary>
        public const int CurrentSchema = 1;

        public string DockingPreferences { get; set; }
        public DataGridDisplayPreferences GridPreferences { get; set; }
        public StudyRelationship GroupByStudyRelationship { get; set; }
        public int Schema { get; set; }
    }

    public class PatientHistoryWindowInstancePreferences
    {
        public PointF Location { get; set; }
        public Size Size { get; set; }
        public int InstanceNumber { get; set; }
        public object ParentWindow { get; set; }
        public string PatientKey { get; set; }
    }
}
