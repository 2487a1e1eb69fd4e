/*
 * Keeps, for one display set, a filtered and sorted list of DICOM file documents that mirrors the
 * file collection of whichever image-set content controller is attached. Assigning
 * ImageSetContentController detaches the previous controller, which blanks the image box labels
 * and empties the list. It then attaches the new one: it copies its image set label to every image
 * box, replays its current files through DicomFileAdded while holding its collection lock, and
 * subscribes to later changes. Each added file is kept only if it passes the display set's filter,
 * and it is placed by the display set's sorting operations. Removals and resets in the source are
 * mirrored here, and Dispose detaches the controller before dropping its references.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Pacs.HangingProtocol.Controllers
{
  internal sealed class DisplaySetContentController : Model, IDisplaySetContentController
  {
    #region Fields

    /// <summary>
    /// Source of files; swapping it through the property is what moves the event subscription, so
    /// it is not assigned directly.
    /// </summary>
    private IImageSetContentController _imageSetContentController;
    /// <summary>
    /// Created lazily by InternalDicomFiles and nulled on dispose, so reads after Dispose get a
    /// fresh empty list.
    /// </summary>
    private IObservableList<DicomFileDocument> _dicomFiles;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DisplaySetContentController"/> class.
    /// </summary>
    /// <param name="displaySet">The display set.</param>
    /// <exception cref="ArgumentNullException">
    /// Thrown when either <paramref name="displaySet"/> is <see langword="null"/>.
    /// </exception>
    public DisplaySetContentController(DisplaySetDefinitionViewModel displaySet)
    {
      if (displaySet == null)
      {
        throw new ArgumentNullException("displaySet");
      }

      DisplaySet = displaySet;
    }

    #endregion

    #region Methods

    /// <see cref="Model.Dispose"/>
    protected override void Dispose(bool disposing)
    {
      // Setting ImageSetContentController to null goes through the setter, which unsubscribes from
      // the old controller and clears the list before the display set reference is dropped.
      if (disposing)
      {
        // remove event handlers
        ImageSetContentController = null;

        // Cleared after the controller is detached because DeinitializeImageSetContentController
        // still reads DisplaySet.ImageBoxesSequence.
        DisplaySet = null;
        _dicomFiles = null;
      }

      base.Dispose(disposing);
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// A Replace action carries both OldItems and NewItems, so it becomes a removal followed by a
    /// filtered, sorted re-add.
    /// </summary>
    private void OnImageSetContentControllerDicomFilesCollectionChanged(
      object ender, NotifyCollectionChangedEventArgs e)
    {
      if (e.OldItems != null)
      {
        // dicom files were removed
        foreach (DicomFileDocument dicomFile in e.OldItems)
        {
          DicomFileRemoved(dicomFile);
        }
      }

      if (e.NewItems != null)
      {
        // dicom files were added
        foreach (DicomFileDocument dicomFile in e.NewItems)
        {
          DicomFileAdded(dicomFile);
        }
      }

      // A Reset empties the whole mirror, whatever the source still holds.
      if (e.Action == NotifyCollectionChangedAction.Reset)
      {
        AllDicomFilesRemoved();
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the display set view model.
    /// </summary>
    public DisplaySetDefinitionViewModel DisplaySet
    {
      get;
      private set;
    }

    public IObservableEnumerable<DicomFileDocument> DicomFiles
    {
      get
      {
        return InternalDicomFiles;
      }
    }

    /// <inheritdoc /> 
    public IImageSetContentController ImageSetContentController
    {
      get
      {
        return _imageSetContentController;
      }
      set
      {
        // Reassigning the same controller does nothing, so handlers are never subscribed twice.
        if (value != _imageSetContentController)
        {
          if (_imageSetContentController != null)
          {
            DeinitializeImageSetContentController(_imageSetContentController);
          }

          // Assigns first and then tests, so null detaches without attaching anything.
          if ((_imageSetContentController = value) != null)
          {
            InitializeImageSetContentController(_imageSetContentController);
          }
        }
      }
    }

    private IObservableList<DicomFileDocument> InternalDicomFiles
    {
      get
      {
        if (_dicomFiles == null)
        {
          _dicomFiles = new ThreadSafeObservableCollection<DicomFileDocument>();
        }

        return _dicomFiles;
      }
    }

    #endregion

    #region Methods

    private void InitializeImageSetContentController(IImageSetContentController controller)
    {
      foreach (ImageBoxDefinitionViewModel imageBox in DisplaySet.ImageBoxesSequence)
      {
        imageBox.ImageSetLabel = controller.TimeBasedImageSet.ImageSetLabel;
      }

      // need a lock here to prevent a deadlock with the primary image box
      // inside the control registry;
      // the lock guarantees that no other thread can alter the dicom files
      // while we are initializing;
      // This fixed issue #25048;
      AcquireLock(controller.DicomFiles);
      try
      {
        foreach (DicomFileDocument dicomFile in controller.DicomFiles)
        {
          DicomFileAdded(dicomFile);
        }

        // Subscribing inside the same locked region as the replay loop means no change can land
        // between the copy and the subscription.
        controller.DicomFiles.CollectionChanged +=
            OnImageSetContentControllerDicomFilesCollectionChanged;
      }
      finally
      {
        // release the previously acquired lock
        ReleaseLock(controller.DicomFiles);
      }
    }

    private void DeinitializeImageSetContentController(IImageSetContentController controller)
    {
      foreach (ImageBoxDefinitionViewModel imageBox in DisplaySet.ImageBoxesSequence)
      {
        imageBox.ImageSetLabel = String.Empty;
      }

      // Unsubscribes under the source's lock, matching the way the subscription was made.
      AcquireLock(controller.DicomFiles);
      try
      {
        controller.DicomFiles.CollectionChanged -=
          OnImageSetContentControllerDicomFilesCollectionChanged;
      }
      finally
      {
        ReleaseLock(controller.DicomFiles);
      }

      // Runs after unsubscribing, so late events from the old controller cannot refill the list.
      AllDicomFilesRemoved();
    }

    private void DicomFileAdded(DicomFileDocument df)
    {
      // Files outside the display set's filter are silently ignored, which also makes
      // DicomFileRemoved a no-op for them.
      if (DicomFileFilterComparer.IsMemberOf(DisplaySet.Model, df.DicomFile))
      {
        AcquireLock(InternalDicomFiles);
        try
        {
          int index = GetInsertIndex(DisplaySet.Model.SortingOperationsSequence, df);
          // A negative index means no sort order applies or the list is empty, so the file goes at
          // the end.
          if (index < 0)
          {
            InternalDicomFiles.Add(df);
          }
          else
          {
            InternalDicomFiles.Insert(index, df);
          }
        }
        finally
        {
          // release the previously acquired lock
          ReleaseLock(InternalDicomFiles);
        }
      }
    }

    private void DicomFileRemoved(DicomFileDocument df)
    {
      // Files never admitted by the filter are not found (index -1) and nothing is removed.
      int index = InternalDicomFiles.IndexOf(df);
      if (index >= 0)
      {
        DicomFileDocument dicomFile = InternalDicomFiles[index];
        AcquireLock(InternalDicomFiles);
        try
        {
          InternalDicomFiles.Remove(dicomFile);
        }
        finally
        {
          ReleaseLock(InternalDicomFiles);
        }
      }
    }

    private void AllDicomFilesRemoved()
    {
      List<DicomFileDocument> toRemove = InternalDicomFiles.ToList();

      AcquireLock(InternalDicomFiles);
      try
      {
        InternalDicomFiles.Clear();
      }
      finally
      {
        ReleaseLock(InternalDicomFiles);
      }
    }

    private int GetInsertIndex(SortingOperationsSequence sos, DicomFileDocument df)
    {
      int insertIndex = -1;
      // With no sorting operations, files keep arrival order; for the first file any position is
      // the same.
      if (sos.Count > 0 && InternalDicomFiles.Count > 0)
      {
        // sort all images including the new one
        var sorter = new DicomFileComparer(sos);
        // Example: the list holds A and C and the new file B sorts between them, so the sorted
        // copy is A, B, C and B's index 1 becomes its insert position; this holds while the list
        // is kept in the same order.
        var sortedList = new List<DicomFileDocument>(InternalDicomFiles) { df };

        sortedList.Sort(sorter);

        // get the index of the new image; use it as the insert index
        insertIndex = sortedList.IndexOf(df);
      }

      return insertIndex;
    }

    #endregion
  }
}
