/*
 * Holds list view settings: the grouping relationship, per-column state, primary and secondary
 * sort strings, and the view mode. Defaults are no columns, empty sorts and the Details view.
 */
namespace Meltavex.Applications.PacsViewer.AppCore.Options {

    public class ListControlPreferences : PreferencesBase {
        public Meltavex.PACS.Services.StudyRelationship GroupByRelationship;
        public Meltavex.Pacs.PacsViewer.StudyBrowser.Controls.ColumnState[] ColumnState = new Meltavex.Pacs.PacsViewer.StudyBrowser.Controls.ColumnState[0];
        public string SortString = "";
        public string SortStringSecondary = "";
        public ListControlViewMode ViewMode = ListControlViewMode.Details;
    }
}
