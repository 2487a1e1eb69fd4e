/*
 * Presents a hanging protocol sequence as a selectable, renumberable list: one
 * HangingProtocolViewModel per model entry, plus a second list holding only the enabled ones. It
 * listens to each child's PropertyChanged and keeps three rules: at most one child is selected,
 * enabled children are numbered 1..n, and disabled children carry 0. The _ignoreEvents flag is
 * raised while the handlers write Number or IsSelected themselves, so those change notifications
 * do not re-enter the handlers. Children are built in the constructor and are unsubscribed and
 * disposed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Meltavex.Pacs.MammographyStudyPresenter.Models;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.MammographyStudyPresenter.ViewModels
{
	internal sealed class HangingProtocolSequenceViewModel : ViewModel<HangingProtocolSequence>
	{
		#region Private fields

		private HangingProtocolViewModel _selectedHangingProtocol = null;
		private bool _ignoreEvents = false;
		private IObservableList<HangingProtocolViewModel> _hangingProtocols = null;
		private IObservableList<HangingProtocolViewModel> _enabledHangingProtocols = null;

		#endregion

		#region HangingProtocolSequenceViewModel Class Constructor

		public HangingProtocolSequenceViewModel(HangingProtocolSequence model) : base(model)
		{
			InitializeModel();
		}

		#endregion

		#region Protected methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DeinitializeModel();
			}

			base.Dispose(disposing);
		}

		#endregion Protected methods

		#region Public properties

		/// <summary>
		/// Set only by HangingProtocolIsSelectedChanged and DeinitializeModel, and raises
		/// PropertyChanged only when the reference actually changes.
		/// </summary>
		public HangingProtocolViewModel SelectedHangingProtocol
		{
			get
			{
				return this._selectedHangingProtocol;
			}
			private set
			{
				if (value != this._selectedHangingProtocol)
				{
					this._selectedHangingProtocol = value;
					OnPropertyChanged("SelectedHangingProtocol");
				}
			}
		}

		public IObservableEnumerable<HangingProtocolViewModel> HangingProtocols
		{
			get
			{
				return InternalHangingProtocols;
			}
		}

		/// <summary>
		/// Holds the enabled children in the order they were added or enabled, not sorted by
		/// Number.
		/// </summary>
		public IObservableEnumerable<HangingProtocolViewModel> EnabledHangingProtocols
		{
			get
			{
				return InternalEnabledHangingProtocols;
			}
		}
		#endregion

		#region Private properties

		private IObservableList<HangingProtocolViewModel> InternalHangingProtocols
		{
			get
			{
				if (null == this._hangingProtocols)
				{
					this._hangingProtocols = new ThreadSafeObservableCollection<HangingProtocolViewModel>();
				}

				return this._hangingProtocols;
			}
		}

		private IObservableList<HangingProtocolViewModel> InternalEnabledHangingProtocols
		{
			get
			{
				if (null == this._enabledHangingProtocols)
				{
					this._enabledHangingProtocols = new ThreadSafeObservableCollection<HangingProtocolViewModel>();
				}

				return this._enabledHangingProtocols;
			}
		}
		#endregion

		#region Private methods

		private void OnHangingProtocolPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!this._ignoreEvents)
			{
				HangingProtocolViewModel vm = sender as HangingProtocolViewModel;

				switch (e.PropertyName)
				{
					case "IsSelected":
						HangingProtocolIsSelectedChanged(vm);
						break;

					case "Enabled":
						HangingProtocolEnabledChanged(vm);
						break;

					case "Number":
						HangingProtocolNumberChanged(vm);
						break;
				}
			}
		}

		private void InitializeModel()
		{
			foreach (var hp in this.Model)
			{
				var hpvm = new HangingProtocolViewModel(hp, this._selectedHangingProtocol != null ? this._selectedHangingProtocol.MammoStudyPresenter : null);

				hpvm.PropertyChanged += OnHangingProtocolPropertyChanged;
				InternalHangingProtocols.Add(hpvm);

				if (hpvm.Enabled)
				{
					InternalEnabledHangingProtocols.Add(hpvm);
				}
			}

			// The child is already subscribed, so setting IsSelected here runs
			// HangingProtocolIsSelectedChanged, which sets SelectedHangingProtocol. An empty
			// sequence leaves it null.
			if (InternalHangingProtocols.Any())
			{
				// By default select the first hanging protocol
				InternalHangingProtocols[0].IsSelected = true;
			}
		}

		private void DeinitializeModel()
		{
			this.SelectedHangingProtocol = null;

			InternalEnabledHangingProtocols.Clear();

			foreach (var hpvm in InternalHangingProtocols.Cast<Model>())
			{
				hpvm.PropertyChanged -= OnHangingProtocolPropertyChanged;
				hpvm.Dispose();
			}

			InternalHangingProtocols.Clear();
		}

		#endregion

		#region HangingProtocolViewModel-related methods

		/// <summary>
		/// Keeps a single selection. A newly selected child becomes SelectedHangingProtocol, and
		/// every other child is cleared with events suppressed so that their IsSelected
		/// notifications do not come back here. Deselecting the current child leaves nothing
		/// selected.
		/// </summary>
		private void HangingProtocolIsSelectedChanged(HangingProtocolViewModel hpvm)
		{
			if (hpvm.IsSelected)
			{
				this.SelectedHangingProtocol = hpvm;
			}
			else if (this.SelectedHangingProtocol == hpvm)
			{
				this.SelectedHangingProtocol = null;
			}

			// Only one hanging protocol must be active
			foreach (var tmpvm in this.HangingProtocols)
			{
				if (tmpvm != this.SelectedHangingProtocol)
				{
					this._ignoreEvents = true;
					tmpvm.IsSelected = false;
					this._ignoreEvents = false;
				}
			}
		}

		private void HangingProtocolEnabledChanged(HangingProtocolViewModel hpvm)
		{
			if (hpvm.Enabled)
			{
				HangingProtocolEnabled(hpvm);
			}
			else
			{
				HangingProtocolDisabled(hpvm);
			}
		}

		/// <summary>
		/// Puts the newly enabled child last in the numbering. The enabled count already includes
		/// it, so with three others enabled it gets 4. Events are suppressed so that this Number
		/// change does not run HangingProtocolNumberChanged.
		/// </summary>
		private void HangingProtocolEnabled(HangingProtocolViewModel hpvm)
		{
			var hps = from o in this.HangingProtocols where o.Enabled select o;
			
			this._ignoreEvents = true;
			hpvm.Number = (uint)hps.Count();
			this._ignoreEvents = false;

			InternalEnabledHangingProtocols.Add(hpvm);
		}

		/// <summary>
		/// Closes the gap left by the disabled child. The remaining enabled children are renumbered
		/// 1..n in their current Number order and every disabled child is set to 0; for example, 1,
		/// 3, 4 left after disabling 2 become 1, 2, 3.
		/// </summary>
		private void HangingProtocolDisabled(HangingProtocolViewModel hpvm)
		{
			var ehps = from o in this.HangingProtocols where o.Enabled orderby o.Number select o;

			this._ignoreEvents = true;
			for (int i = 1; i <= ehps.Count(); ++i)
			{
				ehps.ElementAt(i - 1).Number = (uint)i;
			}

			foreach (var disabledhpvm in this.HangingProtocols.Except(ehps))
			{
				disabledhpvm.Number = 0;
			}
			this._ignoreEvents = false;

			InternalEnabledHangingProtocols.Remove(hpvm);
		}

		/// <summary>
		/// Makes room for the number just given to hpvm: the other enabled children are renumbered
		/// from 1 in their existing order, skipping that number. For example, with A=1, B=2, C=3
		/// and C set to 1, A becomes 2 and B becomes 3.
		/// </summary>
		private void HangingProtocolNumberChanged(HangingProtocolViewModel hpvm)
		{
			var ehps = from o in this.HangingProtocols where o.Enabled && o != hpvm orderby o.Number select o;

			this._ignoreEvents = true;

			uint num = 1;
			foreach (var o in ehps)
			{
				if (num == hpvm.Number)
				{
					++num;
				}

				o.Number = num++;
			}

			this._ignoreEvents = false;
		}

		#endregion
	}
}
