/*
 * Runs a named operation on the selected studies in whichever studies grid is active. Grid and
 * selection state are static. They are updated by handlers that the static constructor registers
 * on the internal mediator, so every instance and subclass shares them. The parameter string
 * becomes the operation of a `SelectedStudiesOperation`.
 */
using System;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.SelectionCommands
{
    public class SelectedStudiesCommand : ICommand
    {
        /// <summary>
        /// Static and protected so that the series subclass builds its message with the same active
        /// grid. It starts at the enum's default value.
        /// </summary>
        protected static DataGridTypeEnum ActiveStudiesView;
        /// <summary>
        /// Static, so one selection change enables or disables every instance at once.
        /// </summary>
        private static bool _studySelected;

        public virtual bool CanExecute(object parameter)
        {
            return _studySelected;
        }

        public virtual void Execute(object parameter)
        {
            if (parameter is string)
            {
                // The operation is tagged with the grid active at this moment; non-string
                // parameters send nothing.
                var msg = new SelectedStudiesOperation {Operation = parameter as string, ViewContext = ActiveStudiesView};

                InternalMediator.Instance.NotifyColleagues(InternalMessages.ProcessSelectedStudies, msg);
            }
        }

        /// <summary>
        /// A static constructor runs once, before the first instance or static member is used. The
        /// two handlers are therefore registered exactly once, however many commands are created.
        /// </summary>
        static SelectedStudiesCommand()
        {
            InternalMediator.Instance.Register(InternalMessages.ActiveStudiesViewChanged, OnActiveStudiesViewChanged);
            InternalMediator.Instance.Register(InternalMessages.StudySelectionChanged, OnStudySelectionChanged);
        }

        private static void OnStudySelectionChanged(object obj)
        {
            // Any non-null payload counts as a selection.
            _studySelected = obj != null;
        }

        private static void OnActiveStudiesViewChanged(object obj)
        {
            // Payloads that are not a boxed `DataGridTypeEnum` are ignored, leaving the previous
            // grid in place.
            if (obj is DataGridTypeEnum)
            {
                var view = (DataGridTypeEnum) obj;
                if (view != ActiveStudiesView)
                {
                    ActiveStudiesView = view;
                }
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
