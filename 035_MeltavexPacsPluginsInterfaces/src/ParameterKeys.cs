/*
 * String keys for the IDictionary parameter sets passed between PACS and plugins. Because these
 * are const fields, their values are compiled into each caller, so changing one means rebuilding
 * callers.
 */
namespace Meltavex.Pacs.Plugins.Interfaces
{
    public class ParameterKeys
    {
        //Study Open/Close/Switch
        public const string AccessionNumber = "ACCESSIONNUMBER";
        public const string StudyUID = "STUDYUID";
        public const string DatasourceName = "DATASOURCENAME";
        
        public const string Username = "USERNAME";
        public const string IsCurrentStudy = "ISCURRENTSTUDY";
        public const string PatientID = "PATIENTID";
        public const string Password = "PASSWORD";
        public const string MarkReviewed = "MARKREVIEWED";
        public const string OpenNextWorklistItem = "OPENNEXTWORKLISTITEM";
    }
}
