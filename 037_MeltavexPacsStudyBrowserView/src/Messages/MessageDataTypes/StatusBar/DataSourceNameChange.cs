/*
 * Message carrying a data source's old and new names; ToString renders both in one readable line.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.StatusBar
{
    public class DataSourceNameChange
    {
        public string OldName ;
        public string NewName;

        public override string ToString()
        {
            return string.Format("Data Source Name Change:  OldName = {0}, NewName= {1}", OldName, NewName);
        }
    }
}
