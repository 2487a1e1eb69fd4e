using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Pacs.Documents.Models;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Contains a list of the current set of studies loaded into the study browser. An ecapsulation 
    /// of the information exchanged through ViewerRaisedEventArgs.
    /// </summary>
    class StudyListContainer : IStudyListContainer
    {
        public StudyListContainer()
        {
        }

        public event Action<IStudyListContainer, IEnumerable<StudyPatientModel>> StudyListSet;

        public event Action<IStudyListContainer, IEnumerable<StudyPatientModel>> StudyListUpdated;

        /// <summary>
        /// The event is raised only when it has subscribers. The studies are passed on as given,
        /// null or empty included.
        /// </summary>
        public void SetStudyList(IEnumerable<StudyPatientModel> studies)
        {
            if (StudyListSet != null)
                StudyListSet((IStudyListContainer)this, studies);
        }


        /// <summary>
        /// Same as SetStudyList, but raises StudyListUpdated.
        /// </summary>
        public void UpdateStudyList(IEnumerable<StudyPatientModel> studies)
        {
            if (StudyListUpdated != null)
                StudyListUpdated((IStudyListContainer)this, studies);
        }
    }
}
