using System.Linq;
using System;
using System.Collections.Specialized;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;

namespace Meltavex.Pacs.SeriesStudyPresenter.ViewModels.Commands
{
    /// <summary>
    ///   Defines a UI command that selects the display set presentation
    ///   group in a hanging protocol associated with a focused image set.
    /// </summary>
    /// <remarks>
    ///   The state value of the command is an unsigned integer that
    ///   specifies the number of the display set presentation group to
    ///   select.
    /// </remarks>
    internal sealed class SelectDisplaySetPresentationGroupByNumberCommand : Command
    {
        private HangingProtocolViewModel _hangingProtocol;

        /// <summary>
        ///   Initializes a new instance of the
        ///   SelectDisplaySetPresentationGroupByNumberCommand class.
        /// </summary>
        /// <param name="hangingProtocol">
        ///   The view model of the hanging protocol containing the display
        ///   set presentation group definitions.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="hangingProtocol"/> is <see langword="null"/>.
        /// </exception>
        public SelectDisplaySetPresentationGroupByNumberCommand(HangingProtocolViewModel hangingProtocol)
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

        /// <summary>
        /// Unhooks the collection handler so the hanging protocol view model no longer holds a
        /// reference to this command after disposal.
        /// </summary>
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
        /// Adding or removing groups changes Count, which the availability check depends on.
        /// </summary>
        private void OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Enabled only when the state names an existing group, assuming groups are numbered 1
        /// through Count with no gaps; for 3 groups, numbers 1, 2 and 3 pass while 0 and 4 fail.
        /// The state must be a boxed uint, otherwise the cast throws.
        /// </summary>
        protected override bool OnCanExecute(object state)
        {
            var number = (uint)state;

            return number > 0
                   && number <= _hangingProtocol.PresentationGroups.Count();
        }

        protected override void OnExecute(object state)
        {
            var number = (uint)state;

            // Single throws if no group, or more than one group, carries the number, so execution
            // relies on the same 1 to Count numbering that the availability check assumes.
            _hangingProtocol.PresentationGroups.Single(o => o.Number == number).IsSelected = true;
        }
    }
}
