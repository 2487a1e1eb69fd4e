/*
 * Wraps a mammography hanging protocol for editing. Number and Enabled read and write the
 * underlying model and raise PropertyChanged only on a real change, while IsSelected lives only in
 * this view model. It also watches each presentation group view model in
 * PresentationGroupsSequence and numbers them the way the sequence view model numbers protocols:
 * enabled groups 1..n, disabled groups 0. When a group's selection or selected image box changes,
 * it reports that group to the study presenter adapter under this protocol's Name.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Meltavex.Pacs.MammographyStudyPresenter.Models;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.MammographyStudyPresenter.ViewModels
{
	internal sealed class HangingProtocolViewModel : HangingProtocolDefinitionViewModel, ISelectable
	{
		#region Private fields

		private bool _isSelected = false;
		/// <summary>
		/// Raised while this class renumbers groups itself, so the resulting Number notifications
		/// are not handled again.
		/// </summary>
		private bool _ignoreEvents = false;
		/// <summary>
		/// May be null, in which case selection reports are skipped.
		/// </summary>
		private readonly MammographyStudyPresenterAdapter _mammoPresenterAdapter = null;

		#endregion

		#region HangingProtocolViewModel Class Constructor

		public HangingProtocolViewModel(Models.HangingProtocol model, MammographyStudyPresenterAdapter adapter) : base(model)
		{
			this._mammoPresenterAdapter = adapter;
		}

		#endregion

		#region Protected methods

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion Protected methods

		#region Internal properties

		internal MammographyStudyPresenterAdapter MammoStudyPresenter
		{
			get
			{
				return this._mammoPresenterAdapter;
			}
		}

		#endregion

		#region Public properties

		public uint Number
		{
			get
			{
				return (Model as Models.HangingProtocol).Number;
			}
			set
			{
				var hp = Model as Models.HangingProtocol;
				if (value != hp.Number)
				{
					hp.Number = value;
					OnPropertyChanged("Number");
				}
			}
		}

		public bool Enabled
		{
			get
			{
				return (Model as Models.HangingProtocol).Enabled;
			}
			set
			{
				var hp = Model as Models.HangingProtocol;
				if (value != hp.Enabled)
				{
					hp.Enabled = value;
					OnPropertyChanged("Enabled");
				}
			}
		}

		public bool IsSelected
		{
			get
			{
				return this._isSelected;
			}
			set
			{
				if (value != this._isSelected)
				{
					this._isSelected = value;
					OnPropertyChanged("IsSelected");
				}
			}
		}
		#endregion

		#region DisplaySetPresentationGroupViewModel-related methods

		private void OnDisplaySetPresentationGroupViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!this._ignoreEvents)
			{
				var pgvm = sender as DisplaySetPresentationGroupDefinitionViewModel;

				switch (e.PropertyName)
				{
					case "Enabled":
						DisplaySetPresentationGroupEnabledChanged(pgvm);
						break;

					case "Number":
						DisplaySetPresentationGroupNumberChanged(pgvm);
						break;

					case "SelectedImageBox":
					case "IsSelected":
						if (this.MammoStudyPresenter != null)
						{
							this.MammoStudyPresenter.RegisterPresentationGroupAsViewed(this.Name, pgvm);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Subscribes after the base has run, to the groups PresentationGroupsSequence holds at
		/// that point. DeinitializeModel unsubscribes the same groups before the base runs.
		/// </summary>
		protected override void InitializeModel()
		{
			base.InitializeModel();

			foreach (var pgvm in this.PresentationGroupsSequence)
			{
				pgvm.PropertyChanged += OnDisplaySetPresentationGroupViewModelPropertyChanged;
			}
		}

		protected override void DeinitializeModel()
		{
			foreach (var pgvm in this.PresentationGroupsSequence)
			{
				pgvm.PropertyChanged -= OnDisplaySetPresentationGroupViewModelPropertyChanged;
			}

			base.DeinitializeModel();
		}

		private void DisplaySetPresentationGroupEnabledChanged(DisplaySetPresentationGroupDefinitionViewModel pgvm)
		{
			if (pgvm.Enabled)
			{
				DisplaySetPresentationGroupEnabled(pgvm);
			}
			else
			{
				DisplaySetPresentationGroupDisabled(pgvm);
			}
		}

		/// <summary>
		/// The enabled count already includes pgvm, so it gets the last number; for example, 3 when
		/// two other groups are enabled.
		/// </summary>
		private void DisplaySetPresentationGroupEnabled(DisplaySetPresentationGroupDefinitionViewModel pgvm)
		{
			var ehps = from o in this.PresentationGroupsSequence where o.Enabled select o;

			this._ignoreEvents = true;
			pgvm.Number = (uint)ehps.Count();
			this._ignoreEvents = false;
		}

		/// <summary>
		/// Renumbers the remaining enabled groups 1..n in their Number order and sets disabled ones
		/// to 0; for example, 1, 2, 4 become 1, 2, 3.
		/// </summary>
		private void DisplaySetPresentationGroupDisabled(DisplaySetPresentationGroupDefinitionViewModel pgvm)
		{
			var ehps = from o in this.PresentationGroupsSequence where o.Enabled orderby o.Number select o;

			this._ignoreEvents = true;
			for (int i = 1; i <= ehps.Count(); ++i)
			{
				ehps.ElementAt(i - 1).Number = (uint)i;
			}

			foreach (var disabledpgvm in this.PresentationGroupsSequence.Except(ehps))
			{
				disabledpgvm.Number = 0;
			}
			this._ignoreEvents = false;
		}

		/// <summary>
		/// Renumbers the other enabled groups from 1 in their existing order, skipping the number
		/// just given to pgvm. With A=1, B=2, C=3 and C set to 2, A stays 1 and B becomes 3.
		/// </summary>
		private void DisplaySetPresentationGroupNumberChanged(DisplaySetPresentationGroupDefinitionViewModel pgvm)
		{
			var ehps = from o in this.PresentationGroupsSequence where o.Enabled && o != pgvm orderby o.Number select o;

			this._ignoreEvents = true;

			uint num = 1;
			foreach (var o in ehps)
			{
				if (num == pgvm.Number)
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
