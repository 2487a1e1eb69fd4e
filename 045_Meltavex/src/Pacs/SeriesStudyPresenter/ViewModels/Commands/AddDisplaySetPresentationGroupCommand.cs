using System;
using Meltavex.Common.ComponentModel;
using Meltavex.PACS.Services;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.SeriesStudyPresenter.Models;

namespace Meltavex.Pacs.SeriesStudyPresenter.ViewModels.Commands
{
  /// <summary>
  /// A command that supports adding a display set presentation group to a
  /// hanging protocol.
  /// </summary>
  internal sealed class AddDisplaySetPresentationGroupCommand : Command
  {
    /// <summary>
    /// Holds a reference to a hanging protocol whose display set
    /// presentation groups are to be modified.
    /// </summary>
    private HangingProtocolViewModel _hangingProtocol;

    /// <summary>
    /// Holds the callback which is executed after the display set
    /// presentation group is successfully added.
    /// </summary>
    private Action<DisplaySetPresentationGroupPair> _callback;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="AddDisplaySetPresentationGroupCommand"/> class.
    /// </summary>
    /// <param name="hangingProtocol">
    /// The hanging protocol to which the display set presentation group
    /// should be added.
    /// </param>
    /// <param name="callback">
    /// The callback which is executed after the display set presentation group
    /// is successfully added.
    /// </param>
    public AddDisplaySetPresentationGroupCommand(
      HangingProtocolViewModel hangingProtocol,
      Action<DisplaySetPresentationGroupPair> callback)
    {
      if (hangingProtocol == null)
      {
        throw new ArgumentNullException("hangingProtocol");
      }

      _hangingProtocol = hangingProtocol;
      _callback = callback;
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
        // State must be the layout to add; any other state type disables the command.
        return
        (state is DisplaySetPresentationGroupDefinition)
        && (
          App.Instance.IsAuthorized<Security.Permission>(Security.Permission.EditHardCopiesAndHanging)
          || App.Instance.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.EditHangingProtocols)
          );
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="state">
    /// The command state.
    /// </param>
    protected override void OnExecute(object state)
    {
      var layout = state as DisplaySetPresentationGroupDefinition;
      // Numbers start at 1, so the new pair is appended as count plus one; with 3 pairs it gets 4.
      var displaySetPresentationGroupPair = new DisplaySetPresentationGroupPair
        {
          Number = (uint)(_hangingProtocol.Model.LayoutsSequence.Count + 1),
          SingleStudyLayout = _hangingProtocol.InMultiLightboxMode ?
            layout.Clone() : layout,
          MultiStudyLayout = _hangingProtocol.InMultiLightboxMode ?
            layout : null
        };

      _hangingProtocol.Model.LayoutsSequence.Add(
        displaySetPresentationGroupPair);

      if (_callback != null)
      {
        _callback.Invoke(displaySetPresentationGroupPair);
      }
    }
  }
}
