using System.Linq;
using System;
using System.Collections.Specialized;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;

namespace Meltavex.Pacs.SeriesStudyPresenter.ViewModels.Commands
{
    /// <summary>
    ///  Defines a UI command that selects the previous display set
    ///  presentation group in a hanging protocol associated with a
    ///  focused image set.
    /// </summary>
    internal sealed class SelectPreviousDisplaySetPresentationGroupCommand : Command
    {
        private HangingProtocolViewModel _hangingProtocol;

        /// <summary>
        ///   Initializes a new instance of the
        ///   SelectPreviousDisplaySetPresentationGroupCommand class.
        /// </summary>
        /// <param name="hangingProtocol">
        ///   The view model of the hanging protocol containing the display
        ///   set presentation group definitions.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="hangingProtocol"/> is <see langword="null"/>.
        /// </exception>
        public SelectPreviousDisplaySetPresentationGroupCommand(HangingProtocolViewModel hangingProtocol)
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
        /// Collection changes re-raise availability so that command bindings can re-query it.
        /// </summary>
        private void OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// No selection counts as 0, so the command is enabled only when group 2 or a later group
        /// is selected.
        /// </summary>
        protected override bool OnCanExecute(object state)
        {
            var currentNumber = 0u;

            if (_hangingProtocol.SelectedPresentationGroup != null)
            {
                currentNumber = _hangingProtocol.SelectedPresentationGroup.Number;
            }

            return currentNumber > 1;
        }

        protected override void OnExecute(object state)
        {
            // Assumes a selected group exists; the availability check guarantees it for numbers
            // greater than 1.
            var currentNumber = _hangingProtocol.SelectedPresentationGroup.Number;

            // Single throws unless exactly one group is numbered current minus one. The
            // availability check keeps the result at 1 or above, so the unsigned subtraction never
            // wraps.
            _hangingProtocol.PresentationGroups.Single(o => o.Number == currentNumber - 1).IsSelected = true;
        }
    }
}
