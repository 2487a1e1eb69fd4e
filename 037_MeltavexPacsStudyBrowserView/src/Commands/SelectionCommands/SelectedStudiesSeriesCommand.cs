/*
 * Extends the selected-studies command so that a study selection and a series selection are both
 * needed. When executed, it sends a `SelectedStudiesSeriesOperation` built from the shared active
 * grid. The series flag is per instance, while the study flag and grid are the base class's static
 * state.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.SelectionCommands
{
    public class SelectedStudiesSeriesCommand : SelectedStudiesCommand
    {
        /// <summary>
        /// Set by the lambda registered in the constructor; it is false until a `SeriesSelected`
        /// message arrives.
        /// </summary>
        private bool _seriesSelected;

        public SelectedStudiesSeriesCommand()
        {
            // Each instance registers its own handler, so every constructed instance adds another
            // registration.
            InternalMediator.Instance.Register(InternalMessages.SeriesSelected, o => {_seriesSelected = o != null;});
        }

        public override bool CanExecute(object parameter)
        {
            // For example, if a study is selected but the last `SeriesSelected` payload was null,
            // the result is false.
            return base.CanExecute(parameter) && _seriesSelected;
        }

        public override void Execute(object parameter)
        {
            if (parameter is string)
            {
                // Same flow as the base `Execute`, but with the series operation type.
                var msg = new SelectedStudiesSeriesOperation {Operation = parameter as string, ViewContext = ActiveStudiesView};

                InternalMediator.Instance.NotifyColleagues(InternalMessages.ProcessSelectedStudies, msg);
            }
        }

        /// <summary>
        /// `new` hides the base event, but both add and remove still go to
        /// `CommandManager.RequerySuggested`, so behaviour is the same through either type.
        /// </summary>
        public new event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
