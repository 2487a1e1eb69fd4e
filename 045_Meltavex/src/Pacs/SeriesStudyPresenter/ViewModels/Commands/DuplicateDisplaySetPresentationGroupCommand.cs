using System;
using System.Linq;
using System.ComponentModel;
using Meltavex.Common.ComponentModel;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.SeriesStudyPresenter.Models;

namespace Meltavex.Pacs.SeriesStudyPresenter.ViewModels.Commands
{
  /// <summary>
  /// A command which supports duplicating a new display set presentation
  /// group.
  /// </summary>
  internal sealed class DuplicateDisplaySetPresentationGroupCommand : Command
  {
    /// <summary>
    /// Holds a reference to the hanging protocol to which the display set
    /// presentation group should be added.
    /// </summary>
    private HangingProtocolViewModel _hangingProtocol;

    /// <summary>
    /// Holds a callback executed after the display set presentation group is
    /// duplicated.
    /// </summary>
    private Action<DisplaySetPresentationGroupPair> _callback;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="DuplicateDisplaySetPresentationGroupCommand"/> class.
    /// </summary>
    /// <param name="hangingProtocol">
    /// The hanging protocol to which the display set presentation group should
    /// be added.
    /// </param>
    /// <param name="callback">
    /// A callback executed after the display set presentation group is
    /// duplicated.
    /// </param>
    public DuplicateDisplaySetPresentationGroupCommand(
      HangingProtocolViewModel hangingProtocol,
      Action<DisplaySetPresentationGroupPair> callback)
    {
      if (hangingProtocol == null)
      {
        throw new ArgumentNullException("hangingProtocol");
      }

      _hangingProtocol = hangingProtocol;
      // The command listens for selection changes so that its enabled state follows the selected
      // group.
      _hangingProtocol.PropertyChanged += OnHangingProtocolPropertyChanged;
      _callback = callback;
    }

    /// <summary>
    /// Releases resources used by the command.
    /// </summary>
    /// <param name="disposing">
    /// If true, release both managed and unmanaged resources; otherwise,
    /// release only unmanaged resources.
    /// </param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (_hangingProtocol != null)
        {
          _hangingProtocol.PropertyChanged -= OnHangingProtocolPropertyChanged;
          _hangingProtocol = null;
        }

        _callback = null;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Called in response to a property changed event on a hanging protocol.
    /// </summary>
    /// <param name="sender">
    /// The hanging protocol raising the event.
    /// </param>
    /// <param name="e">
    /// A <see cref="PropertyChangedEventArgs"/> object that contains
    /// information about the event.
    /// </param>
    private void OnHangingProtocolPropertyChanged(
      object sender,
      PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "SelectedPresentationGroup":
        {
          RaiseCanExecuteChanged();
          break;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the command can execute.
    /// </summary>
    /// <param name="state">
    /// The command state.
    /// </param>
    /// <returns>
    /// True if the command can execute; otherwise, false.
    /// </returns>
    protected override bool OnCanExecute(object state)
    {
        if (_hangingProtocol != null)
        {
            // Protocols named DOC or ECG cannot be changed by this command.
            if (_hangingProtocol.Name == "DOC" || _hangingProtocol.Name == "ECG")
            {
                return false;
            }
        }
        return
        (App.Instance.IsAuthorized<Security.Permission>(Security.Permission.EditHardCopiesAndHanging)
        || App.Instance.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.EditHangingProtocols)
        ) && _hangingProtocol.SelectedPresentationGroup != null;
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="state">
    /// The command state.
    /// </param>
    protected override void OnExecute(object state)
    {
      // The selected group may be either layout of a pair; Single throws unless exactly one pair
      // holds it.
      var presentationGroupPair =
        _hangingProtocol.PresentationGroups.Single(
          o => (o.SingleLightboxPresentationGroup == _hangingProtocol.SelectedPresentationGroup) ||
               (o.MultiLightboxPresentationGroup == _hangingProtocol.SelectedPresentationGroup));

      var displaySetPresentationGroupPair =
        new DisplaySetPresentationGroupPair
          {
            Number = (uint)(_hangingProtocol.Model.LayoutsSequence.Count + 1)
          };

      // The single layout is cloned, so editing the copy never changes the original.
      displaySetPresentationGroupPair.SingleStudyLayout =
          presentationGroupPair.SingleLightboxPresentationGroup.Model.Clone();

      // A generated multi layout is not copied; leaving it null lets the copy regenerate its own
      // from the cloned single layout.
      displaySetPresentationGroupPair.MultiStudyLayout =
        presentationGroupPair.MultiLightboxPresentationGroup.IsAutoGenerated ?
          null : presentationGroupPair.MultiLightboxPresentationGroup.Model.Clone();

      _hangingProtocol.Model.LayoutsSequence.Add(
        displaySetPresentationGroupPair);

      if (_callback != null)
      {
        _callback.Invoke(displaySetPresentationGroupPair);
      }
    }
  }
}
