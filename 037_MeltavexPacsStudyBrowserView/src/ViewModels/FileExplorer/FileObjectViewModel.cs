/*
 * Keeps an observable list of file objects for the file explorer view and fills it from mediator
 * messages. The constructor builds the style objects, three commands and an empty selection list,
 * then registers two handlers. A query-studies filter message empties the list. An object-data
 * message replaces the list's contents with the file objects it carries. The view binds to the
 * collection, the commands and SelectedItems.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Meltavex.Pacs.StudyBrowserView.Commands.FileExplorerCommands;
using Meltavex.Pacs.StudyBrowserView.Helpers;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.FileExplorer;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.FileExplorer
{
    public class FileObjectViewModel : Shared.Messaging.NotifyPropertyObject 
    {
        #region 'Fields'
        private IList _selectedItems;
        #endregion

        #region 'Constructor'
        public FileObjectViewModel()
        {
            FileObjects = new ObservableCollection<FileObject>();
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();
            // IconHelper is static with a private setter, so each new instance replaces the one
            // helper shared by every instance.
            IconHelper = new IconHelper();
            SaveToDiskCommand = new FileExplorerSaveToDiskCommand();
            OpenInDicomViewerCommand = new FileExplorerOpenInDicomViewerCommand();
            OpenInDicomEditorCommand = new FileExplorerOpenInDicomEditorCommand();
            _selectedItems = new List<FileObject>();

            // Runs last, so FileObjects already exists when either handler runs.
            RegisterForMessages();
        }
        #endregion

        #region 'Methods'

        private void RegisterForMessages()
        {
            FilterMediator.Instance.Register(FilterMessages.QueryingStudies, ClearFileObjects);
            FileExplorerInternalMediator.Instance.Register(FileExplorerInternalMessages.ObjectDataRecieved, OnObjectDataReceived);
        }
        private void ClearFileObjects(object obj)
        {
            FileObjects.Clear();
        }

        private void OnObjectDataReceived(object obj)
        {
            // The list is cleared before the cast. A payload that is null, or is not an
            // IEnumerable<FileObject>, therefore leaves the list empty rather than unchanged.
            FileObjects.Clear();
            var objects = obj as IEnumerable<FileObject>;
            if (objects != null)
            {
                foreach (var fileObject in objects)
                {
                    FileObjects.Add(fileObject);
                }
            }
        }

        #endregion

        #region 'Properties'
        public static IconHelper IconHelper { get; private set; }
        public ObservableCollection<FileObject> FileObjects { get; set; }
        public CurrentColors CurrentColors { get; set; }
        public CurrentSizes CurrentSizes { get; set; }
        public FileExplorerSaveToDiskCommand SaveToDiskCommand { get; set; }
        public FileExplorerOpenInDicomViewerCommand OpenInDicomViewerCommand { get; set; }
        public FileExplorerOpenInDicomEditorCommand OpenInDicomEditorCommand { get; set; }
        #endregion

        public IList SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                // This setter has no equality check. Assigning the same list still raises the
                // notification, and null is stored as given.
                _selectedItems = value;
                RaisePropertyChanged(()=>SelectedItems);
            }
        }
    }
}
