/*
 * Offers the hanging protocol's SelectNextDisplaySetPresentationGroup command only while a study
 * and a hanging protocol are loaded. The constructor subscribes to the adapter's PropertyChanging
 * and PropertyChanged events and to the current protocol's PropertyChanged. When the adapter swaps
 * protocols, the handler moves from the old protocol to the new one. Changes to Study,
 * HangingProtocol or the protocol's SelectedPresentationGroup raise CanExecuteChanged, so bound
 * controls query OnCanExecute again. Dispose removes every subscription and drops the adapter
 * reference.
 */
using System;
using System.ComponentModel;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.SeriesStudyPresenter.Commands
{
    internal sealed class ApplyNextPresentationGroupCommand : Command
    {
        private SeriesStudyPresenterAdapter _spAdapter;

        public ApplyNextPresentationGroupCommand(SeriesStudyPresenterAdapter spAdapter)
        {
            if (spAdapter == null)
            {
                throw new ArgumentNullException("spAdapter");
            }

            _spAdapter = spAdapter;
            _spAdapter.PropertyChanged += OnSpAdapterPropertyChanged;
            _spAdapter.PropertyChanging += OnSpAdapterPropertyChanging;

            if (_spAdapter.HangingProtocol != null)
            {
                _spAdapter.HangingProtocol.PropertyChanged += OnHangingProtocolPropertyChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_spAdapter.HangingProtocol != null)
                {
                    _spAdapter.HangingProtocol.PropertyChanged -= OnHangingProtocolPropertyChanged;
                }

                _spAdapter.PropertyChanged -= OnSpAdapterPropertyChanged;
                _spAdapter.PropertyChanging -= OnSpAdapterPropertyChanging;
                _spAdapter = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs before the adapter replaces its protocol, while HangingProtocol still returns the
        /// old instance, so the handler can be taken off it. Without this, the old protocol would
        /// keep a reference to this command and go on raising CanExecuteChanged through it.
        /// </summary>
        private void OnSpAdapterPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            var propertyName = e.PropertyName;
            if (propertyName == "HangingProtocol")
            {
                if (_spAdapter.HangingProtocol != null)
                {
                    _spAdapter.HangingProtocol.PropertyChanged -= OnHangingProtocolPropertyChanged;
                }
            }
        }

        private void OnSpAdapterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;
            if (propertyName == "Study")
            {
                RaiseCanExecuteChanged();
            }
            else if (propertyName == "HangingProtocol")
            {
                // By now HangingProtocol returns the new instance, which may be null.
                if (_spAdapter.HangingProtocol != null)
                {
                    _spAdapter.HangingProtocol.PropertyChanged += OnHangingProtocolPropertyChanged;
                }

                RaiseCanExecuteChanged();
            }
        }

        private void OnHangingProtocolPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;
            if (propertyName == "SelectedPresentationGroup")
            {
                RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Requires both a study and a protocol, then defers to the inner command. That command
        /// gets a null parameter here and in OnExecute.
        /// </summary>
        protected override bool OnCanExecute(object state)
        {
            return (_spAdapter.Study != null) &&
                   (_spAdapter.HangingProtocol != null) &&
                   (_spAdapter.HangingProtocol.SelectNextDisplaySetPresentationGroup.CanExecute(null));
        }

        protected override void OnExecute(object state)
        {
            _spAdapter.HangingProtocol.SelectNextDisplaySetPresentationGroup.Execute(null);
        }
    }
}
