using System.ComponentModel;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.SeriesStudyPresenter.Models;

namespace Meltavex.Pacs.SeriesStudyPresenter.ViewModels
{
  /// <summary>
  /// Represents a pair of display set presentation groups to use depending
  /// on whether a lightbox is displaying a single study or multiple studies
  /// for comparison purposes.
  /// </summary>
  internal sealed class PresentationGroupPairViewModel : ViewModel<DisplaySetPresentationGroupPair>, ISelectable
  {
    /// <summary>
    /// Holds the selected state of the presentation group.
    /// </summary>
    private bool _isSelected;

    /// <summary>
    /// Controls whether other components change the selected state of the
    /// presentation group.
    /// </summary>
    private bool _ignorePropertyChangedEvents;

    /// <summary>
    /// Holds the presentation group to use when a single study is loaded.
    /// </summary>
    private PresentationGroupViewModel _singleLightboxPresentationGroup;

    /// <summary>
    /// Holds the presentation group to use when multiple studies are loaded.
    /// </summary>
    private PresentationGroupViewModel _multiLightboxPresentationGroup;

    /// <summary>
    /// Initializes a new instance of the <see cref="PresentationGroupPairViewModel"/>
    /// class.
    /// </summary>
    /// <param name="model">
    /// The display set presentation group pair to use in the user interface.
    /// </param>
    public PresentationGroupPairViewModel(DisplaySetPresentationGroupPair model)
      : base(model)
    {
      InitializeModel();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        DeinitializeModel();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the presentation group is
    /// selected.
    /// </summary>
    public bool IsSelected
    {
      get
      {
        return _isSelected;
      }
      set
      {
        if (value != _isSelected)
        {
          _isSelected = value;
          // Raised while pushing the new state into both groups, so their IsSelected change
          // notifications are not fed back into this property.
          _ignorePropertyChangedEvents = true;
          // Both groups must exist here; a model with no single study layout leaves both null and
          // this line throws.
          SingleLightboxPresentationGroup.IsSelected = _isSelected;
          MultiLightboxPresentationGroup.IsSelected = _isSelected;
          _ignorePropertyChangedEvents = false;
          // Raised only after both groups agree, so listeners never see the pair selected while a
          // group is not.
          OnPropertyChanged("IsSelected");
        }
      }
    }

    /// <summary>
    /// Gets or sets the value indicating in which order the presentation group
    /// should appear.
    /// </summary>
    public uint Number
    {
      get
      {
        return Model.Number;
      }
      set
      {
        if (value != Model.Number)
        {
          // The groups take the new number before the model, so both layouts of a pair always
          // share the pair's number.
          SingleLightboxPresentationGroup.Number = value;
          MultiLightboxPresentationGroup.Number = value;
          Model.Number = value;
          OnPropertyChanged("Number");
        }
      }
    }

    /// <summary>
    /// Gets or sets the display set presentation group to use when a single
    /// study is loaded.
    /// </summary>
    public PresentationGroupViewModel SingleLightboxPresentationGroup
    {
      get
      {
        return _singleLightboxPresentationGroup;
      }

      private set
      {
        _singleLightboxPresentationGroup = value;
        OnPropertyChanged("SingleLightboxPresentationGroup");
      }
    }

    /// <summary>
    /// Gets or sets the display set presentation group to use when multiple
    /// studies are loaded.
    /// </summary>
    public PresentationGroupViewModel MultiLightboxPresentationGroup
    {
      get
      {
        return _multiLightboxPresentationGroup;
      }

      private set
      {
        _multiLightboxPresentationGroup = value;
        OnPropertyChanged("MultiLightboxPresentationGroup");
      }
    }

    /// <summary>
    /// Called in response to a property changed event on a display set
    /// presentation group.
    /// </summary>
    /// <param name="sender">
    /// The presentation group raising the event.
    /// </param>
    /// <param name="e">
    /// A <see cref="PropertyChangedEventArgs"/> object that contains
    /// information about the event.
    /// </param>
    private void OnDisplaySetPresentationGroupPropertyChanged(
      object sender,
      PropertyChangedEventArgs e)
    {
      // Set while this pair pushes state into its own groups, so their echoed events do not
      // reapply the change.
      if (!_ignorePropertyChangedEvents)
      {
        switch (e.PropertyName)
        {
          case "IsSelected":
          {
            // A selection made on either group selects or clears the whole pair.
            DisplaySetPresentationGroupIsSelectedChanged(
              sender as PresentationGroupViewModel);
            break;
          }

          // Clearing or setting the flag on a group decides whether its layout is written back to
          // the model.
          case "IsAutoGenerated":
          {
            DisplaySetPresentationGroupIsAutoGeneratedChanged(
              sender as PresentationGroupViewModel);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Initializes the model.
    /// </summary>
    private void InitializeModel()
    {
      // A model with no single study layout leaves both groups null, because the multi group is
      // only derived from the single layout.
      if (Model.SingleStudyLayout != null)
      {
        _singleLightboxPresentationGroup = new PresentationGroupViewModel(
          Model.SingleStudyLayout);
      }

      if (Model.MultiStudyLayout != null)
      {
        _multiLightboxPresentationGroup = new PresentationGroupViewModel(
          Model.MultiStudyLayout);
      }
      else if (Model.SingleStudyLayout != null)
      {
        // With no stored multi study layout, one is derived by splitting the single layout and is
        // marked as generated so it is not written back to the model.
        _multiLightboxPresentationGroup = new PresentationGroupViewModel(
          Model.SingleStudyLayout.SplitDisplayLayout())
          {
            IsAutoGenerated = true
          };
      }

      // Each group is subscribed to only once, here, and unsubscribed in DeinitializeModel, which
      // Dispose calls.
      if (_singleLightboxPresentationGroup != null)
      {
        InitializeDisplaySetPresentationGroup(_singleLightboxPresentationGroup);
      }

      if (_multiLightboxPresentationGroup != null)
      {
        InitializeDisplaySetPresentationGroup(_multiLightboxPresentationGroup);
      }
    }

    /// <summary>
    /// Deinitializes the model.
    /// </summary>
    private void DeinitializeModel()
    {
      // Handlers are removed before disposal so a disposed group raises nothing into this pair.
      if (_singleLightboxPresentationGroup != null)
      {
        DeinitializeDisplaySetPresentationGroup(_singleLightboxPresentationGroup);
        _singleLightboxPresentationGroup.Dispose();
        _singleLightboxPresentationGroup = null;
      }

      if (_multiLightboxPresentationGroup != null)
      {
        DeinitializeDisplaySetPresentationGroup(_multiLightboxPresentationGroup);
        _multiLightboxPresentationGroup.Dispose();
        _multiLightboxPresentationGroup = null;
      }
    }

    /// <summary>
    /// Processes the initialization of a display set presentation group.
    /// </summary>
    /// <param name="dspgvm">
    /// The display set presentation group to initialize.
    /// </param>
    private void InitializeDisplaySetPresentationGroup(PresentationGroupViewModel dspgvm)
    {
      dspgvm.PropertyChanged += OnDisplaySetPresentationGroupPropertyChanged;
    }

    /// <summary>
    /// Processes the deinitialization of a display set presentation group.
    /// </summary>
    /// <param name="dspgvm">
    /// The display set presentation group to deinitialize.
    /// </param>
    private void DeinitializeDisplaySetPresentationGroup(
      PresentationGroupViewModel dspgvm)
    {
      dspgvm.PropertyChanged -= OnDisplaySetPresentationGroupPropertyChanged;
    }

    /// <summary>
    /// Called when the selected state of a display set presentation group has
    /// changed.
    /// </summary>
    /// <param name="dspgvm">
    /// The display set presentation group that changed.
    /// </param>
    private void DisplaySetPresentationGroupIsSelectedChanged(
      PresentationGroupViewModel dspgvm)
    {
      // IsSelected pushes the value back into both groups; the flag stops those echoes from
      // re-entering this handler.
      _ignorePropertyChangedEvents = true;
      IsSelected = dspgvm.IsSelected;
      _ignorePropertyChangedEvents = false;
    }

    /// <summary>
    /// Called when the auto generated state of a display set presentation
    /// group has changed.
    /// </summary>
    /// <param name="dspgvm">
    /// The display set presentation group that changed.
    /// </param>
    private void DisplaySetPresentationGroupIsAutoGeneratedChanged(
      PresentationGroupViewModel dspgvm)
    {
      // Any group other than the single one is treated as the multi one, including a null sender.
      if (SingleLightboxPresentationGroup == dspgvm)
      {
        if (dspgvm.IsAutoGenerated)
        {
          // A generated layout is not stored, so the model slot is cleared and the layout is
          // regenerated when the pair is loaded again.
          Model.SingleStudyLayout = null;
        }
        else
        {
          Model.SingleStudyLayout = dspgvm.Model;
        }
      }
      else
      {
        if (dspgvm.IsAutoGenerated)
        {
          // A null multi layout makes InitializeModel split the single layout again on the next
          // load.
          Model.MultiStudyLayout = null;
        }
        else
        {
          Model.MultiStudyLayout = dspgvm.Model;
        }
      }
    }
  }
}
