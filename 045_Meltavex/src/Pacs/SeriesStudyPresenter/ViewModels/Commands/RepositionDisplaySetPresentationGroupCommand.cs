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
  /// The repisition command parameters.
  /// </summary>
  internal sealed class RepositionDisplaySetPresentationGroupCommandParams
  {
    /// <summary>
    /// The source index where the command originated.
    /// </summary>
    public uint SourceIndex;

    /// <summary>
    /// The target index where the command mutated.
    /// </summary>
    public uint TargetIndex;
  }

  /// <summary>
  /// A command which supports repositioning a display set presentation group
  /// within the collection owned by a hanging protocol.
  /// </summary>
  internal sealed class RepositionDisplaySetPresentationGroupCommand : Command
  {
    /// <summary>
    /// Holds a reference to a hanging protocol whose display set
    /// presentation group order is to be modified.
    /// </summary>
    private HangingProtocolViewModel _hangingProtocol;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="RepositionDisplaySetPresentationGroupCommand"/> class.
    /// </summary>
    /// <param name="hangingProtocol">
    /// The hanging protocol whose display set presentation group order is to
    /// be modified.
    /// </param>
    public RepositionDisplaySetPresentationGroupCommand(
      HangingProtocolViewModel hangingProtocol)
    {
      if (hangingProtocol == null)
      {
        throw new ArgumentNullException("hangingProtocol");
      }

      _hangingProtocol = hangingProtocol;
      _hangingProtocol.PropertyChanged += OnHangingProtocolPropertyChanged;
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
        var cmdParams = state as RepositionDisplaySetPresentationGroupCommandParams;
        var isValid = false;

        if (cmdParams != null)
        {
          // Both numbers must lie within 1 to the pair count and must differ.
          isValid = 
            (cmdParams.SourceIndex != cmdParams.TargetIndex) &&
            (cmdParams.SourceIndex > 0) &&
            (cmdParams.SourceIndex <= _hangingProtocol.PresentationGroups.Count()) &&
            (cmdParams.TargetIndex > 0) &&
            (cmdParams.TargetIndex <= _hangingProtocol.PresentationGroups.Count()) &&
            (_hangingProtocol.SelectedPresentationGroup != null);
        }

        return
        (App.Instance.IsAuthorized<Security.Permission>(Security.Permission.EditHardCopiesAndHanging)
        || App.Instance.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.EditHangingProtocols)
        ) && isValid;
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="state">
    /// The command state.
    /// </param>
    protected override void OnExecute(object state)
    {
      var cmdParams = state as RepositionDisplaySetPresentationGroupCommandParams;
      // Positions are matched against pair numbers, so the numbers must run from 1 to the count
      // without gaps or duplicates, or Single throws.
      var presentationGroupPair = _hangingProtocol.PresentationGroups.Single(
          o => o.Number == cmdParams.SourceIndex);

      var presentationGroupPairToSwap = _hangingProtocol.PresentationGroups.Single(
        o => o.Number == cmdParams.TargetIndex);

      var min = Math.Min(cmdParams.SourceIndex, cmdParams.TargetIndex);
      var max = Math.Max(cmdParams.SourceIndex, cmdParams.TargetIndex);

      // Only pairs between the two numbers change; the moved pair takes the target number and the
      // others shift by one toward the gap it leaves.
      var presentationGroupPairsToReposition =
        _hangingProtocol.PresentationGroups
          .Where(o => o.Number >= min && o.Number <= max)
          .OrderBy(o => o.Number);

      var j = min;
      // Checked on the first pair only: when the move is upward, the first pair is the target, and
      // it must start one number higher.
      var skipPresentationGroupPairToSwap = true;

      foreach (var presentationGroupPairToReposition in presentationGroupPairsToReposition)
      {
        if (skipPresentationGroupPairToSwap)
        {
          skipPresentationGroupPairToSwap = false;
          if (presentationGroupPairToSwap == presentationGroupPairToReposition)
          {
            // Moving 4 to 2 gives min 2: the pair at 2 becomes 3, the pair at 3 becomes 4, and the
            // pair at 4 becomes 2.
            ++j;
          }
        }

        if (presentationGroupPair == presentationGroupPairToReposition)
        {
          // Moving 2 to 4 gives min 2: the pair at 2 becomes 4, the pair at 3 becomes 2, and the
          // pair at 4 becomes 3.
          presentationGroupPair.Number = cmdParams.TargetIndex;
        }
        else
        {
          presentationGroupPairToReposition.Number = j++;
        }
      }
    }
  }
}
