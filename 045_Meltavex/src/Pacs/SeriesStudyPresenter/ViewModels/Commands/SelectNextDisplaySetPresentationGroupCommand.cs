using System.Linq;
using System;
using System.Collections.Specialized;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;

namespace Meltavex.Pacs.SeriesStudyPresenter.ViewModels.Commands
{
    /// <summary>
    ///   Defines a UI command that selects the next display set presentation
    ///   group in a hanging protocol associated with a focused image set.
    /// </summary>
    internal sealed class SelectNextDisplaySetPresentationGroupCommand : Command
    {
        private HangingProtocolViewModel _hangingProtocol;

        /// <summary>
        ///   Initializes a new instance of the
        ///   SelectNextDisplaySetPresentationGroupCommand class.
        /// </summary>
        /// <param name="hangingProtocol">
        ///   The view model of the hanging protocol containing the display
        ///   set presentation group definitions.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="hangingProtocol"/> is <see langword="null"/>.
        /// </exception>
        public SelectNextDisplaySetPresentationGroupCommand(HangingProtocolViewModel hangingProtocol)
        {
            if (hangingProtocol == null)
            {
                throw new ArgumentNullException("hangingProtocol");
            }

            _hangingProtocol = hangingProtocol;

            // Watch collection changes to determine when command
            // activeness state changes.

            ((INotifyCollectionChanged)_hangingProtocol.PresentationGroups).CollectionChanged +=
               OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _hangingProtocol != null)
            {
                ((INotifyCollectionChanged)_hangingProtocol.PresentationGroups).CollectionChanged -= OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;
                _hangingProtocol = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Only collection changes re-raise availability; a change of selection alone does not
        /// trigger this handler.
        /// </summary>
        private void OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// With no selection the current number stays 0, which disables the command. The last group
        /// (number equal to Count) also disables it; with 3 groups, only groups 1 and 2 can
        /// advance.
        /// </summary>
        protected override bool OnCanExecute(object state)
        {
            var currentNumber = 0u;

            if (_hangingProtocol.SelectedPresentationGroup != null)
            {
                currentNumber = _hangingProtocol.SelectedPresentationGroup.Number;
            }

            return currentNumber > 0
                   && currentNumber < _hangingProtocol.PresentationGroups.Count();
        }

        protected override void OnExecute(object state)
        {
            // Assumes a selected group exists; the availability check ensures one does before
            // execution is allowed.
            var currentNumber = _hangingProtocol.SelectedPresentationGroup.Number;

            // Single throws unless exactly one group is numbered current plus one.
            _hangingProtocol.PresentationGroups.Single(o => o.Number == currentNumber + 1).IsSelected = true;
        }
    }
}
