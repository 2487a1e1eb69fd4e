/*
 * Carries a selection of studies to an operation, tagged with the data grid the selection came
 * from and an operation string.
 */
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection
{
    public class SelectedStudiesOperation
    {
        public IEnumerable<BrowserStudyModel> SelectedStudies;
        public DataGridTypeEnum ViewContext { get; set; }    
        public string Operation { get; set; }        
    }
}
