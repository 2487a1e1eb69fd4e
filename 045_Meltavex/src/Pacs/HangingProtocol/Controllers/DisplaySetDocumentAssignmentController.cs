using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocol.Controllers
{
  /// <remarks>
  /// This class maps DisplaySetDocumentViewModel objects to current DisplaySetDefinitionViewModel objects.
  /// </remarks>
  internal sealed class DisplaySetDocumentAssignmentController : Model, IDisplaySetDocumentAssignmentController
  {
    #region Fields

    /// <summary>
    /// The presentation group whose display sets are being filled with documents.
    /// </summary>
    private DisplaySetPresentationGroupDefinitionViewModel _presentationGroup;
    /// <summary>
    /// Documents added through MapDisplaySetDocumentToDisplaySet; this controller owns them and
    /// disposes them when they are unmapped or the group changes.
    /// </summary>
    private IList<DisplaySetDocumentViewModel> _userMappedDocuments;

    #endregion

    #region Fields to support properties

    private IObservableList<DisplaySetDocumentMap> _displaySetDocumentMaps;
    private IObservableList<DisplaySetDocumentViewModel> _displaySetDocuments;

    #endregion

    /// <see cref="Model.Dispose"/>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // remove event handlers
        DisplaySetPresentationGroup = null;

        // Runs after the group has been detached, so the maps are already cleared and only the
        // documents' handlers are left to remove.
        AllDisplaySetDocumentsRemoved();

        // clear references to model objects
        _displaySetDocuments = null;
        _displaySetDocumentMaps = null;
      }

      base.Dispose(disposing);
    }

    #region Properties

    public DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup
    {
      get
      {
        return _presentationGroup;
      }
      set
      {
        // The old group is always detached before the new one is attached; assigning null detaches
        // only.
        if (value != _presentationGroup)
        {
          if (_presentationGroup != null)
          {
            DeinitializeDisplaySetPresentationGroup(_presentationGroup);
          }

          if ((_presentationGroup = value) != null)
          {
            InitializeDisplaySetPresentationGroup(_presentationGroup);
          }
        }
      }
    }

    /// <inheritdoc />
    public IEnumerable<DisplaySetDocumentViewModel> DisplaySetDocuments
    {
      get
      {
        return InternalDisplaySetDocuments;
      }
    }

    /// <inheritdoc />
    public IObservableEnumerable<DisplaySetDocumentMap> DisplaySetDocumentMaps
    {
      get
      {
        return InternalDisplaySetDocumentMaps;
      }
    }

    private IObservableList<DisplaySetDocumentViewModel> InternalDisplaySetDocuments
    {
      get
      {
        if (_displaySetDocuments == null)
        {
          _displaySetDocuments = new ThreadSafeObservableCollection<DisplaySetDocumentViewModel>();
        }

        return _displaySetDocuments;
      }
    }

    private IObservableList<DisplaySetDocumentMap> InternalDisplaySetDocumentMaps
    {
      get
      {
        if (_displaySetDocumentMaps == null)
        {
          _displaySetDocumentMaps = new ThreadSafeObservableCollection<DisplaySetDocumentMap>();
        }

        return _displaySetDocumentMaps;
      }
    }

    private IList<DisplaySetDocumentViewModel> InternalUserMappedDocuments
    {
      get
      {
        if (_userMappedDocuments == null)
        {
          _userMappedDocuments = new List<DisplaySetDocumentViewModel>();
        }

        return _userMappedDocuments;
      }
    }

    #endregion

    #region Methods

    /// <inheritdoc />
    public void AddDisplaySetDocument(DisplaySetDocumentViewModel displaySet)
    {
      if (displaySet == null)
        throw new ArgumentNullException("displaySet");

      DisplaySetDocumentAdded(displaySet);
    }

    /// <inheritdoc />
    public void RemoveDisplaySetDocument(DisplaySetDocumentViewModel displaySet)
    {
      if (displaySet == null)
        throw new ArgumentNullException("displaySet");

      DisplaySetDocumentRemoved(displaySet);
    }

    /// <inheritdoc />
    public void ClearDisplaySetDocuments()
    {
      AllDisplaySetDocumentsRemoved();
    }

    /// <inheritdoc />
    public bool MapDisplaySetDocumentToDisplaySet(
      DisplaySetDefinitionViewModel dsvm,                                                
      DisplaySetDocumentViewModel dsdvm)
    {
      // At most one map may exist per display set, otherwise SingleOrDefault throws.
      DisplaySetDocumentMap map = (from o in InternalDisplaySetDocumentMaps where o.DisplaySet == dsvm select o).SingleOrDefault();

      if (map != null)
      {
        if (!map.MappedDocuments.Contains(dsdvm))
        {
          InsertDocumentIntoMap(map, dsdvm);
        }

        // Documents already known are not registered again, so a repeated call neither adds a
        // second handler nor takes ownership of the document.
        if (!InternalDisplaySetDocuments.Contains(dsdvm))
        {
          InternalDisplaySetDocuments.Add(dsdvm);
          InternalUserMappedDocuments.Add(dsdvm);
          dsdvm.PropertyChanged += OnDisplaySetDocumentPropertyChanged;
        }
      }

      // Returns false, without any change, when the display set has no map in the current group.
      return map != null;
    }

    #endregion

    #region Event Handlers

    private void OnDisplaySetPresentationGroupPropertyChanging(object sender,
      PropertyChangingEventArgs e)
    {
      switch (e.PropertyName)
      {
        // PropertyChanging fires before the sequence is replaced, so the old sequence can be
        // unhooked while it is still reachable.
        case "DisplaySetsSequence":
          if (DisplaySetPresentationGroup.DisplaySetsSequence != null)
          {
            // remove the display sets
            DeinitializeDisplaySets(DisplaySetPresentationGroup);
          }
          break;
      }
    }

    /// <summary>
    /// Called when a property is changed within the <see cref="DisplaySetPresentationGroup"/>.
    /// </summary>
    private void OnDisplaySetPresentationGroupPropertyChanged(object sender,
        PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        // Hooks the new sequence once it is in place, the counterpart of the PropertyChanging
        // handler.
        case "DisplaySetsSequence":
          if (DisplaySetPresentationGroup.DisplaySetsSequence != null)
          {
            // create new display sets
            InitializeDisplaySets(DisplaySetPresentationGroup);
          }
          break;
      }
    }

    /// <summary>
    /// Called when the presentation group's <see cref="DisplaySetsSequence"/>
    /// collection has been changed (e.g. added, removed or reset).
    /// </summary>
    private void OnDisplaySetPresentationGroupDisplaySetsCollectionChanged(
      object sender, NotifyCollectionChangedEventArgs e)
    {
      // Removals run before additions, so a Replace event drops the old map before a map is built
      // for the new display set.
      if (e.OldItems != null)
      {
        // display sets were removed
        foreach (DisplaySetDefinitionViewModel displaySet in e.OldItems)
        {
          DisplaySetRemovedFromPresentationGroup(displaySet);
        }
      }

      if (e.NewItems != null)
      {
        // display sets were added
        foreach (DisplaySetDefinitionViewModel displaySet in e.NewItems)
        {
          DisplaySetAddedToPresentationGroup(displaySet);
        }
      }

      // A Reset has no old items, so all maps are dropped here.
      if (e.Action == NotifyCollectionChangedAction.Reset)
      {
        AllDisplaySetsRemovedFromPresentationGroup();
      }
    }

    private void OnDisplaySetDocumentPropertyChanged(object sender,
        PropertyChangedEventArgs e)
    {
      var dsdvm = sender as DisplaySetDocumentViewModel;

      switch (e.PropertyName)
      {
        case "ExcludeFromLayout":
          DisplaySetDocumentExludeFromLayoutPropertyChanged(dsdvm);
          break;
      }
    }

    #endregion

    #region Initialize/Deinitialize

    /// <summary>
    /// Initializes the specified <paramref name="dspgvm"/>.
    /// </summary>
    /// <param name="dspgvm">The view model of the presentation group to initialize.</param>
    private void InitializeDisplaySetPresentationGroup(DisplaySetPresentationGroupDefinitionViewModel dspgvm)
    {
      // On a group change, view positions are reset and every document except key images is
      // brought back into the layout; key images keep their exclusion.
      foreach (DisplaySetDocumentViewModel dsdvm in InternalDisplaySetDocuments)
      {
        dsdvm.ResetViewPositions();

        if (!dsdvm.DocumentData.IsKeyImages)
        {
          dsdvm.ExcludeFromLayout = false;
        }
      }

      InitializeDisplaySets(dspgvm);

      dspgvm.PropertyChanged += OnDisplaySetPresentationGroupPropertyChanged;
      dspgvm.PropertyChanging += OnDisplaySetPresentationGroupPropertyChanging;
    }

    /// <summary>
    /// Deinitializes the specified <paramref name="dspgvm"/>.
    /// </summary>
    /// <param name="dspgvm">The view model of the presentation group to deinitialize.</param>
    private void DeinitializeDisplaySetPresentationGroup(DisplaySetPresentationGroupDefinitionViewModel dspgvm)
    {
      dspgvm.PropertyChanged -= OnDisplaySetPresentationGroupPropertyChanged;
      dspgvm.PropertyChanging -= OnDisplaySetPresentationGroupPropertyChanging;

      DeinitializeDisplaySets(dspgvm);

      // remove the injected display set document view models
      foreach (DisplaySetDocumentViewModel dsdvm in InternalUserMappedDocuments)
      {
        InternalDisplaySetDocuments.Remove(dsdvm);

        dsdvm.PropertyChanged -= OnDisplaySetDocumentPropertyChanged;
        dsdvm.Dispose();
      }

      InternalUserMappedDocuments.Clear();
    }

    /// <summary>
    /// Initializes the <paramref name="pgvm">specified presentation group</paramref> view model.
    /// </summary>
    /// <param name="pgvm">The presentation group to initialize.</param>
    /// <remarks>
    /// Hooks up to events necessary to maintain the display set models
    /// and the display set document models that are mapped to it.
    /// </remarks>
    private void InitializeDisplaySets(DisplaySetPresentationGroupDefinitionViewModel pgvm)
    {
      foreach (DisplaySetDefinitionViewModel displaySet in pgvm.DisplaySetsSequence)
      {
        DisplaySetAddedToPresentationGroup(displaySet);
      }

      pgvm.DisplaySetsSequence.CollectionChanged +=
          OnDisplaySetPresentationGroupDisplaySetsCollectionChanged;
    }

    /// <summary>
    /// Deinitializes the <paramref name="pgvm">specified presentation group</paramref> view model.
    /// </summary>
    /// <param name="pgvm">The presentation group to deinitialize.</param>
    /// <remarks>
    /// Unhooks events.
    /// </remarks>
    private void DeinitializeDisplaySets(DisplaySetPresentationGroupDefinitionViewModel pgvm)
    {
      pgvm.DisplaySetsSequence.CollectionChanged -=
          OnDisplaySetPresentationGroupDisplaySetsCollectionChanged;

      AllDisplaySetsRemovedFromPresentationGroup();
    }

    #endregion

    #region OnCollectionChanged or OnPropertyChanged

    /// <summary>
    /// Additional initialization when display set has been added to presentation group.
    /// </summary>
    /// <param name="dsvm"></param>
    /// <remarks>
    /// Set the display set when a <see cref="DisplaySetDefinitionViewModel"/> is added.
    /// </remarks>
    private void DisplaySetAddedToPresentationGroup(DisplaySetDefinitionViewModel dsvm)
    {
      // The map is filled before it is added, so observers of the map list see it already
      // populated.
      var dsdm = new DisplaySetDocumentMap(dsvm);

      AssignDisplaySetDocumentsToDisplaySet(dsdm);
      InternalDisplaySetDocumentMaps.Add(dsdm);
    }

    private void DisplaySetRemovedFromPresentationGroup(DisplaySetDefinitionViewModel dsvm)
    {
      // Single throws if the removed display set has no map, or has more than one.
      DisplaySetDocumentMap dsdm =
          (from o in InternalDisplaySetDocumentMaps where o.DisplaySet == dsvm select o).Single();

      InternalDisplaySetDocumentMaps.Remove(dsdm);
      dsdm.MappedDocuments.Clear();
      dsdm.Dispose();
    }

    private void AllDisplaySetsRemovedFromPresentationGroup()
    {
      // A copy is taken because the live list is cleared before the maps are disposed.
      List<DisplaySetDocumentMap> copy = InternalDisplaySetDocumentMaps.ToList();

      InternalDisplaySetDocumentMaps.Clear();
      foreach (DisplaySetDocumentMap map in copy)
      {
        map.MappedDocuments.Clear();
        map.Dispose();
      }
    }

    private void DisplaySetDocumentAdded(DisplaySetDocumentViewModel dsdvm)
    {
      InternalDisplaySetDocuments.Add(dsdvm);

      // Documents excluded from the layout stay in the document list but are put into no map.
      if (!dsdvm.ExcludeFromLayout)
      {
        AssignDisplaySetDocumentToDisplaySets(dsdvm);
      }

      dsdvm.PropertyChanged += OnDisplaySetDocumentPropertyChanged;
    }

    private void DisplaySetDocumentRemoved(DisplaySetDocumentViewModel dsdvm)
    {
      InternalDisplaySetDocuments.Remove(dsdvm);

      dsdvm.PropertyChanged -= OnDisplaySetDocumentPropertyChanged;

      if (!dsdvm.ExcludeFromLayout)
      {
        UnassignDisplaySetDocumentFromDisplaySets(dsdvm);
      }
    }

    private void AllDisplaySetDocumentsRemoved()
    {
      foreach (DisplaySetDocumentMap item in InternalDisplaySetDocumentMaps)
      {
        item.MappedDocuments.Clear();
      }

      foreach (var item in InternalDisplaySetDocuments)
      {
        item.PropertyChanged -= OnDisplaySetDocumentPropertyChanged;
      }

      InternalDisplaySetDocuments.Clear();
    }

    private void DisplaySetDocumentExludeFromLayoutPropertyChanged(
        DisplaySetDocumentViewModel dsdvm)
    {
      if (dsdvm.ExcludeFromLayout)
      {
        UnassignDisplaySetDocumentFromDisplaySets(dsdvm);
      }
      else
      {
        AssignDisplaySetDocumentToDisplaySets(dsdvm);
      }
    }

    #endregion

    #region Assigning to Display Sets (Maps)

    private void AssignDisplaySetDocumentToDisplaySets(DisplaySetDocumentViewModel dsdvm)
    {
      // First looks for the map whose display set is exactly the document's own.
      DisplaySetDocumentMap map = (from o in InternalDisplaySetDocumentMaps
                                   where o.DisplaySet == dsdvm.Model.DisplaySet
                                   select o).SingleOrDefault();
      // Without an exact match, the document goes into every map that admits other display sets
      // and has the same image set number, sorted by series number.
      if (map == null)
      {
        // Key images need to be mapped to separate hanging protocol display slots
        // even if the key images have the same series number as non-key images.
        // Issue #24336
        foreach (var m in InternalDisplaySetDocumentMaps)
        {
          if (m.DisplaySet.AllowOtherDisplaySetsInImageBoxes
            && m.DisplaySet.ImageSetNumber == dsdvm.Model.DisplaySet.ImageSetNumber)
          {
            InsertDocumentIntoMap(m, dsdvm);
          }
        }
      }
      else
      {
        // Handles old sequences in which DisplaySet says ImageSet 1 but key images are
        // in series missed 3060 ! Issue #24336
        map.MappedDocuments.Insert(0, dsdvm);
      }
    }

    private void UnassignDisplaySetDocumentFromDisplaySets(DisplaySetDocumentViewModel dsdvm)
    {
      foreach (var dsdm in InternalDisplaySetDocumentMaps)
      {
        dsdm.MappedDocuments.Remove(dsdvm);
      }

      // remove it also from the document list
      if (InternalUserMappedDocuments.Contains(dsdvm))
      {
        InternalDisplaySetDocuments.Remove(dsdvm);

        InternalUserMappedDocuments.Remove(dsdvm);

        dsdvm.Dispose();
      }
    }

    /// <summary>
    /// Fills a new map from all current documents. Exact matches go to the front, so when several
    /// match, the last one iterated ends up first.
    /// </summary>
    private void AssignDisplaySetDocumentsToDisplaySet(DisplaySetDocumentMap dsdm)
    {
      foreach (var dsdvm in InternalDisplaySetDocuments)
      {
        // DisplaySet says ImageSet 1 and so do images are in series 3060 !
        // Issue #24336
        if (dsdvm.Model.DisplaySet == dsdm.DisplaySet)
        {
          // Insert display set document view models 
          // that are mapped to this presentation group to the front
          dsdm.MappedDocuments.Insert(0, dsdvm);
        }
        else if (dsdm.DisplaySet.AllowOtherDisplaySetsInImageBoxes
           && dsdvm.Model.DisplaySet.ImageSetNumber == dsdm.DisplaySet.ImageSetNumber)
        {
          // Key images need to be mapped to separate hanging protocol display slots
          // even if the key images have the same series number as non-key images.
          // Issue #24336
          InsertDocumentIntoMap(dsdm, dsdvm);
        }
      }
    }

    /// <summary>
    /// Inserts a document before the first mapped document with a higher series number. Equal
    /// numbers keep arrival order; for example, inserting series 5 into 3, 5, 7 places it before 7.
    /// A document of the map's own display set goes to index 0.
    /// </summary>
    private void InsertDocumentIntoMap(DisplaySetDocumentMap dsdm, DisplaySetDocumentViewModel dsdvm)
    {
      int i = 0;
      int n = dsdm.MappedDocuments.Count;
      bool hasInserted = false;

      if (dsdm.DisplaySet == dsdvm.Model.DisplaySet)
      {
        n = 0;
      }
      else
      {
        int sn = dsdvm.DocumentData.SeriesNumber;
        for (int j = i; j < n; ++j)
        {
          int isn = dsdm.MappedDocuments[j].DocumentData.SeriesNumber;
          if (sn < isn)
          {
            hasInserted = true;
            dsdm.MappedDocuments.Insert(j, dsdvm);
            break;
          }
        }
      }

      // if the insert position wasn't found then add to end
      if (!hasInserted)
      {
        dsdm.MappedDocuments.Insert(n, dsdvm);
      }
    }

    #endregion
  }
}
