/*
 * Moves the viewer to the next or previous image that carries annotations, wrapping around the
 * presenter's DicomFiles list. The caller passes a SearchArgs that names the image box to use and
 * the direction; any other parameter does nothing. The search position lives in
 * _currentSearchImageIdx and carries over between calls, so each execution resumes from the last
 * image found. If the found image belongs to a display set other than the selected one, the
 * documents of two image boxes are exchanged so the target set appears in the requested box, and
 * that box is then selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Pacs.SeriesStudyPresenter.Commands
{
    internal class GotoNextAnnotationCommand : Command
    {
        public class SearchArgs
        {
            public SearchArgs(Pacs.HangingProtocol.ImageBoxControl imageBox, bool searchForward = true)
            {
                ImageBox = imageBox;
                SearchForward = searchForward;
            }

            public Pacs.HangingProtocol.ImageBoxControl ImageBox { get; private set; }

            public bool SearchForward { get; private set; }
        }

        /// <summary>
        /// Each value is the step added to the index on every iteration.
        /// </summary>
        private enum SearchDirection
        {
            NEXT = 1,
            PREV = -1
        }

        SeriesStudyPresenterAdapter _presenter;
        IList<Pacs.HangingProtocol.ImageBoxControl> _imageBoxes;
        /// <summary>
        /// Starts at 0 and carries over between executions; it indexes DicomFiles, not image boxes.
        /// </summary>
        int _currentSearchImageIdx;

        public GotoNextAnnotationCommand(
            SeriesStudyPresenterAdapter presenter,
            IList<Pacs.HangingProtocol.ImageBoxControl> imageBoxes)
        {
            if (presenter == null) { throw new ArgumentNullException("presenter"); }
            if (imageBoxes == null) { throw new ArgumentException("imageBoxes"); }

            _presenter = presenter;
            _imageBoxes = imageBoxes; 
        }

        protected override bool OnCanExecute(object state)
        {
            // Only checks for a loaded study; the SearchArgs and file-list checks happen in
            // OnExecute.
            return (_presenter.Study != null);
        }

        protected override void OnExecute(object state)
        {
            if (state == null)
            {
                return;
            }

            SearchArgs args = state as SearchArgs;
            if (args == null)
            {
                return;
            }

            // If the imagebox is null don't do anything
            if (args.ImageBox == null)    
            {
                return;
            }

            // Get the DicomFilesInDisplaySet
            if ( _presenter == null ||
                _presenter.DicomFiles == null ||
                !_presenter.DicomFiles.Any()) return;

            SearchDirection increment = args.SearchForward ? SearchDirection.NEXT : SearchDirection.PREV;

            // Check to see if we are at the last image, if so, roll over to first one
            int startingValue = _currentSearchImageIdx;
            do
            {
                _currentSearchImageIdx += (int)increment;
                if (_currentSearchImageIdx >= _presenter.DicomFiles.Count())
                {
                    _currentSearchImageIdx = 0;
                }
                else if (_currentSearchImageIdx < 0)
                {
                    _currentSearchImageIdx = _presenter.DicomFiles.Count() - 1;
                }

                // Find each image with GSPS annotations in the list
                try
                {
                    // ElementAt throws ArgumentOutOfRangeException for an index past the end; the
                    // handler below catches it and ends the search.
                    ImageDocumentViewModel currentDvm = (ImageDocumentViewModel)_presenter.DicomFiles.ElementAt(_currentSearchImageIdx);
                    if ((currentDvm != null) && 
                        (currentDvm.ImageView != null) &&
                        (currentDvm.ImageView.HasAnnotations))
                    {
                        // If we are currently showing the wrong displaySet, then we need to get to the right displayset
                        DisplaySetDocumentViewModel dsdvm = GetDisplaySetForImage(currentDvm);
                        // If the image has no owning display set, or there is no selected set or
                        // matching box, the whole search stops with the index left on this image.
                        if (dsdvm == null) break;
                        if (dsdvm != _presenter.SelectedDisplaySetDocument)
                        {
                            DisplaySetDocumentViewModel currentViewDsdvm = _presenter.SelectedDisplaySetDocument;
                            if (currentViewDsdvm == null) break;

                            // Finds the box that currently shows the target set. That box receives
                            // the previously selected set, so the two boxes trade contents.
                            Pacs.HangingProtocol.ImageBoxControl currentViewImageBox = GetImageBoxForDisplaySetDocumentModel(dsdvm);
                            if (currentViewImageBox == null) break;

                            // Let the image box know what Display set to display, 
                            //      expensive method, but works well when switching split view's numbers
                            args.ImageBox.DataContext.Document = dsdvm;
                            if (currentViewImageBox.DataContext != null)
                            {
                                currentViewImageBox.DataContext.Document = currentViewDsdvm;
                            }
                            args.ImageBox.DataContext.IsSelected = true;
                        }

                        // update the first visible image, so when people click on imaging acq view again it is correct
                        if (_presenter.SelectedDisplaySetDocument != null)
                        {
                            // FindImage gives the found image's position inside the selected
                            // display-set document.
                            _presenter.SelectedDisplaySetDocument.FirstVisibleImageIdx = _presenter.SelectedDisplaySetDocument.FindImage(currentDvm);
                        }
                        // We are done when we find an image with annotations, return
                        break;
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    break;
                }
            } while (_currentSearchImageIdx != startingValue);
        }

        /// <summary>
        /// Linear scan that returns the first display-set document containing the image, or null.
        /// </summary>
        private DisplaySetDocumentViewModel GetDisplaySetForImage(ImageDocumentViewModel image)
        {
            foreach (var dsd in _presenter.DisplaySetDocumentViewModels)
            {
                if (dsd.ContainsImage(image))
                {
                    return dsd;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first image box whose DisplaySetDocument equals the given document, or null.
        /// </summary>
        private Pacs.HangingProtocol.ImageBoxControl GetImageBoxForDisplaySetDocumentModel(DisplaySetDocumentViewModel dsdvm)
        {
            foreach (var imageBox in _imageBoxes)
            {
                if ((imageBox.DisplaySetDocument == dsdvm))
                {
                    return imageBox;
                }
            }
            return null;
        }

    }
}
