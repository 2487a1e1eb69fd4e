using System.Windows.Data;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Studies
{
    public class DesignPatientStudyGridViewModel : PatientStudyGridViewModel
    {
        public DesignPatientStudyGridViewModel() : base(1)
        {
            // Twenty generated studies. The selection below reads Studies[3], so fewer than four
            // studies would throw.
            Studies = DesignService.GenerateStudies(20);

            // Initialize collection view (for sorting/grouping)
            StudiesView = new ListCollectionView(Studies);
            // The ?. skips grouping by Priority when GroupDescriptions is null.
            StudiesView.GroupDescriptions?.Add(new PropertyGroupDescription("Priority"));

            // Set selected study to the fourth one in the collection
            SelectedStudy = Studies[3];

            // Fill out sample headers
            CustomHeader1 = "Patient Location";
            CustomHeader2 = "Patient Type";
            CustomHeader3 = "Provider";
        }
    }
}
