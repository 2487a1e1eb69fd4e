using System;
using System.Collections.Specialized;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.SeriesStudyPresenter.Models;

namespace Meltavex.Pacs.SeriesStudyPresenter.ViewModels.Commands
{
  /// <summary>
  /// A command which supports the removal of all display set presentation
  /// groups from a hanging protocol.
  /// </summary>
  internal sealed class RemoveAllDisplaySetPresentationGroupsCommand : Command
  {
    /// <summary>
    /// Holds a reference to a hanging protocol whose display set
    /// presentation groups are to be removed.
    /// </summary>
    private HangingProtocolViewModel _hangingProtocol;

    /// <summary>
    /// Holds a callback executed after removing all display set presentation
    /// groups.
    /// </summary>
    private Action _callback;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="RemoveAllDisplaySetPresentationGroupsCommand"/> class.
    /// </summary>
    /// <param name="hangingProtocol">
    /// The hanging protocol whose display set presentation groups are to be
    /// removed.
    /// </param>
    /// <param name="callback">
    /// The callback executed after removing all display set presentation
    /// groups.
    /// </param>
    public RemoveAllDisplaySetPresentationGroupsCommand(
      HangingProtocolViewModel hangingProtocol,
      Action callback)
    {
      if (hangingProtocol == null)
      {
        throw new ArgumentNullException("hangingProtocol");
      }

      if (callback == null)
      {
        throw new ArgumentNullException("callback");
      }

      _hangingProtocol = hangingProtocol;
      // This command listens to the view model collection, while OnCanExecute reads the model
      // sequence.
      _hangingProtocol.PresentationGroups.CollectionChanged +=
        OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;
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
          _hangingProtocol.PresentationGroups.CollectionChanged -=
            OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;
          _hangingProtocol = null;
        }

        _callback = null;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Called in response to a collection changed event on the hanging
    /// protocol's collection of presentation groups.
    /// </summary>
    /// <param name="sender">
    /// The hanging protocol raising the event.
    /// </param>
    /// <param name="e">
    /// A <see cref="NotifyCollectionChangedEventArgs"/> object that contains
    /// information about the event.
    /// </param>
    private void OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged(
      object sender,
      NotifyCollectionChangedEventArgs e)
    {
      RaiseCanExecuteChanged();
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
      // Clearing is allowed with any number of pairs above zero, with no protocol name or
      // permission check.
      return _hangingProtocol.Model.LayoutsSequence.Count > 0;
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="state">
    /// The command state.
    /// </param>
    protected override void OnExecute(object state)
    {
      _hangingProtocol.Model.LayoutsSequence.Clear();
      // The callback is required by the constructor, so it is invoked without a null check.
      _callback();
    }
  }
}
