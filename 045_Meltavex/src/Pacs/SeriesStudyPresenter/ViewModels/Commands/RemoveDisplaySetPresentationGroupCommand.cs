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
  /// A command which supports the removal of a display set presentation group
  /// from a hanging protocol.
  /// </summary>
  internal sealed class RemoveDisplaySetPresentationGroupCommand : Command
  {
    /// <summary>
    /// Holds a reference to a hanging protocol whose display set
    /// presentation group is to be removed.
    /// </summary>
    private HangingProtocolViewModel _hangingProtocol;

    /// <summary>
    /// Holds the callback executed after removing a display set presentation
    /// group.
    /// </summary>
    private Action<DisplaySetPresentationGroupPair> _callback;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="RemoveDisplaySetPresentationGroupCommand"/> class.
    /// </summary>
    /// <param name="hangingProtocol">
    /// The hanging protocol whose display set presentation group is to be
    /// removed.
    /// </param>
    /// <param name="callback">
    /// The callback to be executed after removing a display set presentation
    /// group.
    /// </param>
    public RemoveDisplaySetPresentationGroupCommand(
      HangingProtocolViewModel hangingProtocol,
      Action<DisplaySetPresentationGroupPair> callback)
    {
      if (hangingProtocol == null)
      {
        throw new ArgumentNullException("hangingProtocol");
      }

      _hangingProtocol = hangingProtocol;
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
        (_hangingProtocol.SelectedPresentationGroup != null)
        && (_hangingProtocol.PresentationGroups.Count() > 1)
        && (App.Instance.IsAuthorized<Security.Permission>(Security.Permission.EditHardCopiesAndHanging)
        || App.Instance.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.EditHangingProtocols)
        )
        ;
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="state">
    /// The command state.
    /// </param>
    protected override void OnExecute(object state)
    {
      var presentationGroupNumber = _hangingProtocol.SelectedPresentationGroup.Number;

      // The pair is matched by the number of its single layout, which
      // PresentationGroupPairViewModel keeps equal to the pair's number.
      var displaySetPresentationGroupPair =
        _hangingProtocol.Model.LayoutsSequence.FirstOrDefault(
          o => o.SingleStudyLayout.Number == presentationGroupNumber);
      _hangingProtocol.Model.LayoutsSequence.Remove(displaySetPresentationGroupPair);

      // The callback runs before renumbering, so the pairs after the removed one still have their
      // old numbers when it is called.
      if (_callback != null)
      {
        _callback.Invoke(displaySetPresentationGroupPair);
      }

      // The remaining pairs are renumbered to close the gap; removing number 2 of 4 turns 3 and 4
      // into 2 and 3.
      var presentationGroupPairsToReposition =
        _hangingProtocol.PresentationGroups
          .Where(o => o.Number > presentationGroupNumber)
          .OrderBy(o => o.Number);

      var j = presentationGroupNumber;

      foreach (var presentationGroupPairToReposition in presentationGroupPairsToReposition)
      {
        presentationGroupPairToReposition.Number = j++;
      }
    }
  }
}
