/*
 * Names one study by UID and patient group, and carries a change to one of its properties, given
 * by name, with a new value of any type.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies
{
    public class UniqueStudyIdentifier
    {
        public string StudyUID;
        public string PatientGroup;
    }

    public class StudyPropertyUpdate
    {
        /// <summary>
        /// There is no parameterless constructor, so every update is built with all three parts;
        /// value types are boxed to fit the object property.
        /// </summary>
        public StudyPropertyUpdate(UniqueStudyIdentifier studyIdentifier, 
            string propertyName, 
            object propertyValue)
        {
            StudyIdentifier = studyIdentifier;
            PropertyName = propertyName;
            PropertyValue = propertyValue;
        }

        public UniqueStudyIdentifier StudyIdentifier { get; set; }
        public string PropertyName { get; set; }
        public object PropertyValue { get; set; }
    }
}
