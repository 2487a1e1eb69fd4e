using Meltavex.Pacs.StudyBrowserView.Commands.SelectionCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;

namespace Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands
{
    /// <summary>
    /// A button on the filtered studies view's own toolbar. It runs the operation named by the
    /// parameter on that grid's selection, whichever grid was last active.
    /// </summary>
    public class FilteredStudiesViewToolbarCommand : SelectedStudiesCommand
    {
        public override void Execute(object parameter)
        {
            if (parameter is string)
            {
                var msg = new SelectedStudiesOperation {Operation = parameter as string, ViewContext = DataGridTypeEnum.FilteredStudiesGrid};

                InternalMediator.Instance.NotifyColleagues(InternalMessages.ProcessSelectedStudies, msg);
            }
        }
    }
}
