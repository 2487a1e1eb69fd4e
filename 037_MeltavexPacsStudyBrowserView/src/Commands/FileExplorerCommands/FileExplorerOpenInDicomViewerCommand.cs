/*
 * Copies the selected files into a List<FileObject> and sends that list on the outgoing file
 * explorer mediator as an open-in-DICOM-viewer request; CanExecute always returns true.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.FileExplorer;

namespace Meltavex.Pacs.StudyBrowserView.Commands.FileExplorerCommands
{
    public class FileExplorerOpenInDicomViewerCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
            IList filelist = parameter as IList;
            // A null or non-IList parameter sends nothing, and any item that is not a FileObject
            // makes Cast throw.
            if (filelist != null)
                FileExplorerOutgoingMediator.Instance.NotifyColleagues(FileExplorerOutgoingMessages.OnOpenInDicomViewer, 
                    filelist.Cast<FileObject>().ToList());
        }

        public event EventHandler CanExecuteChanged;
    }
}
