/*
 * Two entry points taking a sequence of study patient models: one sets the study list, the other
 * updates it.
 */
using System.Collections;
using System.Collections.Generic;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    public interface IStudyListContainer
    {
        void SetStudyList(IEnumerable<StudyPatientModel> studies);
        
        void UpdateStudyList(IEnumerable<StudyPatientModel> studies);
    }
}
