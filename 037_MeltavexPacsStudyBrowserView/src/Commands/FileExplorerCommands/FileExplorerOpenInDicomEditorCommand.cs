/*
 * Converts the file explorer's selected items into a List<FileObject> and broadcasts that list on
 * the outgoing file explorer mediator as an open-in-DICOM-editor request; CanExecute always
 * returns true.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.FileExplorer;

namespace Meltavex.Pacs.StudyBrowserView.Commands.FileExplorerCommands
{
    public class FileExplorerOpenInDicomEditorCommand : ICommand
    {
        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
            IList fileslist = parameter as IList;
            // A parameter that is not an IList is ignored; Cast throws InvalidCastException on any
            // item that is not a FileObject.
            if (fileslist != null)
                FileExplorerOutgoingMediator.Instance.NotifyColleagues(FileExplorerOutgoingMessages.OnOpenInDicomEditor, 
                    fileslist.Cast<FileObject>().ToList());
        }
        #endregion
    }
}
