using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer.Messages.Mediators;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.SeriesStudyPresenter.Extensions;
using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;
using Meltavex.Pacs.SeriesStudyPresenter.Models;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;
using Meltavex.Pacs.SeriesStudyPresenter.WinForms;

namespace Meltavex.Pacs.SeriesStudyPresenter.Commands
{
    using IHangingProtocolManagerService = Meltavex.Pacs.SeriesStudyPresenter.Interfaces.IHangingProtocolManagerService;
	/// <summary>
	/// A class used to select the previous presentation-group of the hanging-protocol.
	/// </summary>
	internal sealed class ApplyPreviousPresentationGroupCommand : Command
	{
		/// <summary>
		/// Creates an instance of the ApplyPreviousPresentationGroupCommand using the input parameters.
		/// </summary>
		/// <param name="spAdapter">
		/// The series-study-presenter-adapter containing the hanging-protocol to be cycled.
		/// </param>
		public ApplyPreviousPresentationGroupCommand(SeriesStudyPresenterAdapter spAdapter)
		{
			if (spAdapter == null)
			{
				throw new ArgumentNullException("spAdapter");
			}

			this._spAdapter = spAdapter;
			this._spAdapter.PropertyChanged += this.OnSpAdapterPropertyChanged;
			this._spAdapter.PropertyChanging += this.OnSpAdapterPropertyChanging;

			// A protocol may be absent at construction; it is then hooked later through the
			// HangingProtocol change notification.
			if (this._spAdapter.HangingProtocol != null)
			{
				this._spAdapter.HangingProtocol.PropertyChanged += this.OnHangingProtocolPropertyChanged;
			}
		}

		/// <summary>
		/// Disposes this instance of the command.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribe in the reverse order of the constructor: the protocol first, while
				// the adapter reference is still set, then the adapter events.
				if (this._spAdapter.HangingProtocol != null)
				{
					this._spAdapter.HangingProtocol.PropertyChanged -= this.OnHangingProtocolPropertyChanged;
				}

				this._spAdapter.PropertyChanged -= this.OnSpAdapterPropertyChanged;
				this._spAdapter.PropertyChanging -= this.OnSpAdapterPropertyChanging;
				this._spAdapter = null;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Event handler fired when the series-study-presenter-adapter is about to change a property.
		/// </summary>
		private void OnSpAdapterPropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Unhook from the outgoing hanging-protocol before it is replaced; otherwise the
				// old instance would keep this command alive and keep raising CanExecuteChanged
				// for a protocol no longer shown.
				case "HangingProtocol":
					if (this._spAdapter.HangingProtocol != null)
					{
						this._spAdapter.HangingProtocol.PropertyChanged -= this.OnHangingProtocolPropertyChanged;
					}
					break;
			}
		}

		/// <summary>
		/// Event handler fired when the series-study-presenter-adapter has changed a property.
		/// </summary>
		private void OnSpAdapterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Study":
					this.RaiseCanExecuteChanged();
					break;

				// Hook the new hanging-protocol only after the adapter has swapped it in, pairing
				// with the unhook in OnSpAdapterPropertyChanging so exactly one protocol is
				// subscribed at any time.
				case "HangingProtocol":
					if (this._spAdapter.HangingProtocol != null)
					{
						this._spAdapter.HangingProtocol.PropertyChanged += this.OnHangingProtocolPropertyChanged;
					}
					this.RaiseCanExecuteChanged();
					break;
			}
		}

		/// <summary>
		/// Event handler fired when the hanging-protocol has changed a property.
		/// </summary>
		private void OnHangingProtocolPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Moving between presentation-groups can change whether a previous group exists,
				// so the command state is re-evaluated on each selection change.
				case "SelectedPresentationGroup":
					this.RaiseCanExecuteChanged();
					break;
			}
		}

		/// <summary>
		/// Determines whether this command can execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override bool OnCanExecute(object state)
		{
			// Availability is delegated to the hanging-protocol's own command, so this command is
			// enabled exactly when that one is and a study is loaded.
			return this._spAdapter.Study != null &&
				this._spAdapter.HangingProtocol != null &&
				this._spAdapter.HangingProtocol.SelectPreviousDisplaySetPresentationGroup.CanExecute(null);
		}

		/// <summary>
		/// The command to execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override void OnExecute(object state)
		{
			this._spAdapter.HangingProtocol.SelectPreviousDisplaySetPresentationGroup.Execute(null);
		}

		private SeriesStudyPresenterAdapter _spAdapter;
	}

	/// <summary>
	/// A class to build a new hanging-protocol definition from the current hanging-protocol.
	/// </summary>
	internal class CreateNewHangingProtocolFromCurrentHangingProtocolCommand : Command
	{
		/// <summary>
		/// Creates an instance of the CreateNewHangingProtocolFromCurrentHangingProtocolCommand using the input parameters.
		/// </summary>
		/// <param name="spAdapter">
		/// The series-study-presenter-adapter containing the hanging-protocol to be saved.
		/// </param>
		/// <param name="hpManagerService">
		/// The service used for hanging-protocol storage and retrieve.
		/// </param>
		public CreateNewHangingProtocolFromCurrentHangingProtocolCommand(
			SeriesStudyPresenterAdapter spAdapter, IHangingProtocolManagerService hpManagerService)
		{
			if (spAdapter == null)
			{
				throw new ArgumentNullException("spAdapter");
			}
			this._spAdapter = spAdapter;

			if (hpManagerService == null)
			{
				throw new ArgumentNullException("hpManagerService");
			}

			this._hpManagerService = hpManagerService;
		}

		/// <summary>
		/// Determines whether this command can execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override bool OnCanExecute(object state)
		{
			return this._spAdapter.Study != null;
		}

		/// <summary>
		/// The command to execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override void OnExecute(object state)
		{
			HangingProtocolViewModel hpvm = this._spAdapter.HangingProtocol;
			// Work on a clone with a fresh instance UID so the stored copy becomes a separate
			// protocol and the one currently shown is left unchanged.
			Models.HangingProtocol hp = (Models.HangingProtocol)hpvm.Model.Clone();
			hp.InstanceUid = Meltavex.Common.DicomData.DicomData.GenerateUid();

			PresentationGroupPairViewModel sel =
				hpvm.PresentationGroups.SingleOrDefault(o => o.IsSelected);
			// Stays -1 when no presentation-group is selected.
			int idx = -1;

			if (sel != null)
			{
				// The selected group's position in the current protocol is used to find the
				// matching group in the clone, which keeps the same order.
				idx = hpvm.PresentationGroups.ToList().IndexOf(sel);
			}

			StudyTypeDefinition hpd = new StudyTypeDefinition
			{
				Modality = this._spAdapter.Study.Model.DocumentData.Modality,
				StudyDescription = this._spAdapter.Study.Model.DocumentData.StudyDescription,
			};

			// The new protocol is defined only by the current study's modality and study
			// description; any definitions copied from the source are dropped.
			hp.DefinitionSequence.Clear();
			hp.DefinitionSequence.Add(hpd);
			// The name is generated after the definition is set so it reflects the new modality
			// and description.
			hp.GenerateName();
			HangingProtocolViewModel newhpvm = new HangingProtocolViewModel(hp);
			// Carry over the lightbox mode before choosing which presentation-group model receives
			// the filters.
			newhpvm.InMultiLightboxMode = hpvm.InMultiLightboxMode;
			PresentationGroupPairViewModel pgvm = newhpvm.PresentationGroups.ElementAt(idx);
			DisplaySetPresentationGroupDefinition presentationGroup = null;

			if (hpvm.InMultiLightboxMode)
			{
				pgvm.MultiLightboxPresentationGroup.IsAutoGenerated = false;
				presentationGroup = pgvm.MultiLightboxPresentationGroup.Model;
			}
			else
			{
				presentationGroup = pgvm.SingleLightboxPresentationGroup.Model;
			}

			// Filters are written before the protocol is added to the manager, so the stored
			// protocol already contains them.
			this.CapturePresentationGroupFilters(presentationGroup);

			this._hpManagerService.AddHangingProtocol(hp);
			// Assigning the new view-model to the adapter makes it the displayed protocol and
			// fires the adapter's HangingProtocol change events.
			this._spAdapter.HangingProtocol = newhpvm;

			MessageBox.Show(string.Format("New hanging protocol, '{0}', was created successfully.", hp.Name));

			// Other viewer components are told to reload their hanging-protocol lists after the
			// store has changed.
			InternalViewerMediator.Instance.NotifyColleagues(InternalViewerMessages.SeriesStudyHangingProtocolRefresh, null);
		}

		/// <summary>
		/// Captures the filters of the selected presentation-group in the hanging-protocol.
		/// </summary>
		/// <param name="presentationGroup">
		/// The presentation-group to capture the filters to.
		/// </param>
		private void CapturePresentationGroupFilters(DisplaySetPresentationGroupDefinition presentationGroup)
		{
			// Filters are read from the displayed selection but written to the given group;
			// display sets are paired by model reference, so any display set with no matching
			// model in the target group is skipped.
			if (this._spAdapter.HangingProtocol.SelectedPresentationGroup != null)
			{
				foreach (DisplaySetDefinitionViewModel dsvm in this._spAdapter.HangingProtocol.SelectedPresentationGroup.DisplaySetsSequence)
				{
					DisplaySetDefinition dsModel = presentationGroup.DisplaySetsSequence.SingleOrDefault(o => dsvm.Model == o);
					if (dsModel != null)
					{
						// Existing filters are replaced, not merged, so each save reflects only
						// the series now shown.
						dsModel.FilterOperationsSequence.Clear();
						foreach (ImageBoxDefinitionViewModel ibvm in dsvm.ImageBoxesSequence)
						{
							if (ibvm.Document != null)
							{
								// Series description is preferred; the series number is used only
								// when the description is null or empty. Example: a box showing
								// series 3 with no description yields a filter with value "3".
								if (string.IsNullOrEmpty(ibvm.Document.DocumentData.SeriesDescription) == false)
								{
									FilterOperation filter = new FilterOperation
									{
										FilterByAttributePresence = FilterByAttributePresence.Ignore,
										Operator = FilterByOperator.MemberOf,
										SelectorAttribute = new SelectorAttribute
										{
											Attribute = 0x0008103E,
											AttributeVR = VR.LO,
										}
									};

									// Trimming means a description with trailing spaces still
									// matches the same value stored without them.
									filter.SelectorAttribute.AttributeValues.Add(ibvm.Document.DocumentData.SeriesDescription.Trim());
									dsModel.FilterOperationsSequence.Add(filter);
								}
								else
								{
									// A negative series number produces no filter, so an image box
									// without description or valid number adds nothing.
									if (ibvm.Document.DocumentData.SeriesNumber >= 0)
									{
										FilterOperation filter = new FilterOperation
										{
											FilterByAttributePresence = FilterByAttributePresence.Ignore,
											Operator = FilterByOperator.MemberOf,
											SelectorAttribute = new SelectorAttribute
											{
												Attribute = 0x00200011,
												AttributeVR = VR.IS,
											}
										};

										filter.SelectorAttribute.AttributeValues.Add(ibvm.Document.DocumentData.SeriesNumber.ToString());
										dsModel.FilterOperationsSequence.Add(filter);
									}
								}
							}
						}
					}
				}
			}
		}

		private IHangingProtocolManagerService _hpManagerService;
		private SeriesStudyPresenterAdapter _spAdapter;
	}

	/// <summary>
	/// A class to save the current layout to the hanging-protocol.
	/// </summary>
	internal class SaveCurrentLayoutCommand : Command
	{
		/// <summary>
		/// Creates an instance of the SaveCurrentLayoutCommand using the input parameters.
		/// </summary>
		/// <param name="spAdapter">
		/// The series-study-presenter-adapter containing the hanging-protocol to be saved.
		/// </param>
		/// <param name="hpManager">
		/// The service used for hanging-protocol storage and retrieve.
		/// </param>
		public SaveCurrentLayoutCommand(SeriesStudyPresenterAdapter spAdapter, IHangingProtocolManagerService hpManager)
		{
			if (hpManager == null)
			{
				throw new ArgumentNullException("hpManager");
			}
			this._hpManager = hpManager;

			if (spAdapter == null)
			{
				throw new ArgumentNullException("spAdapter");
			}
			this._spAdapter = spAdapter;
		}

		/// <summary>
		/// Determines whether this command can execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override bool OnCanExecute(object state)
		{
			return this._spAdapter.Study != null;
		}

		/// <summary>
		/// The command to execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override void OnExecute(object state)
		{
			Models.HangingProtocol hp = this._spAdapter.HangingProtocol.Model;
			HangingProtocolViewModel hpvm = this._spAdapter.HangingProtocol;

			// Nothing is saved or announced when no presentation-group is selected.
			if (hpvm.SelectedPresentationGroup != null)
			{
				// The filters are written into the selected group's model, which belongs to the
				// displayed protocol, so the update below stores them.
				this.CapturePresentationGroupFilters(hpvm.SelectedPresentationGroup.Model);

				// An existing protocol is updated in place; an unknown one is stored as a clone so
				// later edits in the viewer do not alter the stored copy.
				if (this._hpManager.Exists(hpvm.InstanceUid))
				{
					this._hpManager.UpdateHangingProtocol(hpvm.Model);
				}
				else
				{
					this._hpManager.AddHangingProtocol(hpvm.Model.Clone());
				}

				MessageBox.Show("Current layout saved.");
				InternalViewerMediator.Instance.NotifyColleagues(InternalViewerMessages.SeriesStudyHangingProtocolRefresh, null);
			}
		}

		/// <summary>
		/// Captures the filters of the selected presentation-group in the hanging-protocol.
		/// </summary>
		/// <param name="presentationGroup">
		/// The presentation-group to capture the filters to.
		/// </param>
		private void CapturePresentationGroupFilters(DisplaySetPresentationGroupDefinition presentationGroup)
		{
			// Same capture rules as in the other commands: description first, then non-negative
			// series number, paired by model reference.
			if (this._spAdapter.HangingProtocol.SelectedPresentationGroup != null)
			{
				foreach (DisplaySetDefinitionViewModel dsvm in this._spAdapter.HangingProtocol.SelectedPresentationGroup.DisplaySetsSequence)
				{
					DisplaySetDefinition dsModel = presentationGroup.DisplaySetsSequence.SingleOrDefault(o => dsvm.Model == o);
					if (dsModel != null)
					{
						dsModel.FilterOperationsSequence.Clear();
						foreach (ImageBoxDefinitionViewModel ibvm in dsvm.ImageBoxesSequence)
						{
							if (ibvm.Document != null)
							{
								if (string.IsNullOrEmpty(ibvm.Document.DocumentData.SeriesDescription) == false)
								{
									FilterOperation filter = new FilterOperation
									{
										FilterByAttributePresence = FilterByAttributePresence.Ignore,
										Operator = FilterByOperator.MemberOf,
										SelectorAttribute = new SelectorAttribute
										{
											Attribute = 0x0008103E,
											AttributeVR = VR.LO,
										}
									};

									filter.SelectorAttribute.AttributeValues.Add(ibvm.Document.DocumentData.SeriesDescription.Trim());
									dsModel.FilterOperationsSequence.Add(filter);
								}
								else
								{
									if (ibvm.Document.DocumentData.SeriesNumber >= 0)
									{

										FilterOperation filter = new FilterOperation
										{
											FilterByAttributePresence = FilterByAttributePresence.Ignore,
											Operator = FilterByOperator.MemberOf,
											SelectorAttribute = new SelectorAttribute
											{
												Attribute = 0x00200011,
												AttributeVR = VR.IS,
											}
										};

										filter.SelectorAttribute.AttributeValues.Add(ibvm.Document.DocumentData.SeriesNumber.ToString());
										dsModel.FilterOperationsSequence.Add(filter);
									}
								}
							}
						}
					}
				}
			}
		}

		private IHangingProtocolManagerService _hpManager;
		private SeriesStudyPresenterAdapter _spAdapter;
	}

	/// <summary>
	/// A class to build a new layout from the the current layout and add it to the current hanging-protocol.
	/// </summary>
	internal class CreateNewLayoutFromCurrentLayoutCommand : Command
	{
		/// <summary>
		/// Creates an instance of the CreateNewLayoutFromCurrentLayoutCommand using the input parameters.
		/// </summary>
		/// <param name="spAdapter">
		/// The series-study-presenter-adapter containing the hanging-protocol to be saved.
		/// </param>
		/// <param name="hpManagerService">
		/// The service used for hanging-protocol storage and retrieve.
		/// </param>
		public CreateNewLayoutFromCurrentLayoutCommand(
			SeriesStudyPresenterAdapter spAdapter, IHangingProtocolManagerService hpManagerService)
		{
			if (spAdapter == null)
			{
				throw new ArgumentNullException("spAdapter");
			}
			this._spAdapter = spAdapter;

			if (hpManagerService == null)
			{
				throw new ArgumentNullException("hpManagerService");
			}

			this._hpManagerService = hpManagerService;
		}

		/// <summary>
		/// Determines whether this command can execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override bool OnCanExecute(object state)
		{
			return this._spAdapter.Study != null;
		}

		/// <summary>
		/// The command to execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override void OnExecute(object state)
		{
			HangingProtocolViewModel hpvm = this._spAdapter.HangingProtocol;
			if (hpvm != null)
			{
				// The duplicate step is only attempted when the protocol's own command allows it.
				if (hpvm.DuplicateDisplaySetPresentationGroupCommand.CanExecute(null))
				{
					try
					{
						hpvm.DuplicateDisplaySetPresentationGroupCommand.Execute(null);
						// The duplicate is expected to be appended, so the last group is taken as
						// the new layout. Example: with 3 groups before duplicating, index 3 of 4
						// is used.
						int idxLast = hpvm.PresentationGroups.Count() - 1;
						PresentationGroupPairViewModel pgvm = hpvm.PresentationGroups.ElementAt(idxLast);
						DisplaySetPresentationGroupDefinition presentationGroup = null;

						// The lightbox mode decides which of the pair's models receives the
						// captured filters.
						if (hpvm.InMultiLightboxMode)
						{
							pgvm.MultiLightboxPresentationGroup.IsAutoGenerated = false;
							presentationGroup = pgvm.MultiLightboxPresentationGroup.Model;
						}
						else
						{
							presentationGroup = pgvm.SingleLightboxPresentationGroup.Model;
						}

						this.CapturePresentationGroupFilters(presentationGroup);

						// For a stored protocol only the new layout is appended to the stored
						// instance, leaving its other layouts as stored.
						if (this._hpManagerService.Exists(hpvm.InstanceUid))
						{
							var _currentHangingProtocol = this._hpManagerService.HangingProtocols.Single(o => o.InstanceUid == hpvm.InstanceUid) as Models.HangingProtocol;
							_currentHangingProtocol.LayoutsSequence.Add(pgvm.Model);
							this._hpManagerService.UpdateHangingProtocol(_currentHangingProtocol);
						}
						else
						{
							// A protocol not yet stored is added whole as a clone, which includes
							// the new layout.
							this._hpManagerService.AddHangingProtocol(hpvm.Model.Clone());
						}

						// Selecting the new layout happens only after storage succeeds; any
						// failure above skips it and shows the error message instead.
						hpvm.PresentationGroups.ElementAt(idxLast).IsSelected = true;
						MessageBox.Show("Current layout was added to hanging-protocol.");
					}
					catch
					{
						MessageBox.Show("Unable to create new layout for hanging-protocol.");
					}

					// The refresh is sent whether or not creating the layout succeeded.
					InternalViewerMediator.Instance.NotifyColleagues(InternalViewerMessages.SeriesStudyHangingProtocolRefresh, null);
				}
			}
		}

		/// <summary>
		/// Captures the filters of the selected presentation-group in the hanging-protocol.
		/// </summary>
		/// <param name="presentationGroup">
		/// The presentation-group to capture the filters to.
		/// </param>
		private void CapturePresentationGroupFilters(DisplaySetPresentationGroupDefinition presentationGroup)
		{
			// Same capture rules as in the other commands: description first, then non-negative
			// series number, paired by model reference.
			if (this._spAdapter.HangingProtocol.SelectedPresentationGroup != null)
			{
				foreach (DisplaySetDefinitionViewModel dsvm in this._spAdapter.HangingProtocol.SelectedPresentationGroup.DisplaySetsSequence)
				{
					DisplaySetDefinition dsModel = presentationGroup.DisplaySetsSequence.SingleOrDefault(o => dsvm.Model == o);
					if (dsModel != null)
					{
						dsModel.FilterOperationsSequence.Clear();
						foreach (ImageBoxDefinitionViewModel ibvm in dsvm.ImageBoxesSequence)
						{
							if (ibvm.Document != null)
							{
								if (string.IsNullOrEmpty(ibvm.Document.DocumentData.SeriesDescription) == false)
								{
									FilterOperation filter = new FilterOperation
									{
										FilterByAttributePresence = FilterByAttributePresence.Ignore,
										Operator = FilterByOperator.MemberOf,
										SelectorAttribute = new SelectorAttribute
										{
											Attribute = 0x0008103E,
											AttributeVR = VR.LO,
										}
									};

									filter.SelectorAttribute.AttributeValues.Add(ibvm.Document.DocumentData.SeriesDescription.Trim());
									dsModel.FilterOperationsSequence.Add(filter);
								}
								else
								{
									if (ibvm.Document.DocumentData.SeriesNumber >= 0)
									{
										FilterOperation filter = new FilterOperation
										{
											FilterByAttributePresence = FilterByAttributePresence.Ignore,
											Operator = FilterByOperator.MemberOf,
											SelectorAttribute = new SelectorAttribute
											{
												Attribute = 0x00200011,
												AttributeVR = VR.IS,
											}
										};

										filter.SelectorAttribute.AttributeValues.Add(ibvm.Document.DocumentData.SeriesNumber.ToString());
										dsModel.FilterOperationsSequence.Add(filter);
									}
								}
							}
						}
					}
				}
			}
		}

		private IHangingProtocolManagerService _hpManagerService;
		private SeriesStudyPresenterAdapter _spAdapter;
	}

	/// <summary>
	/// A class to add a study description to a hanging-protocol.
	/// </summary>
	internal class AddStudyDescriptionToHangingProtocolCommand : Command
	{
		/// <summary>
		/// Creates an instance of the AddStudyDescriptionToHangingProtocolCommand using the input parameters.
		/// </summary>
		/// <param name="hpManagerService">
		/// The service used for hanging-protocol storage and retrieve.
		/// </param>
		/// <param name="spAdapter">
		/// The series-study-presenter-adapter containing the study description.
		/// </param>
		public AddStudyDescriptionToHangingProtocolCommand(
			SeriesStudyPresenterAdapter spAdapter, IHangingProtocolManagerService hpManagerService)
		{
			if (spAdapter == null)
			{
				throw new ArgumentNullException("spAdapter");
			}
			this._spAdapter = spAdapter;

			if (hpManagerService == null)
			{
				throw new ArgumentNullException("hpManagerService");
			}

			this._hpManagerService = hpManagerService;
		}

		/// <summary>
		/// Determines whether this command can execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override bool OnCanExecute(object state)
		{
			return this._spAdapter.Study != null;
		}

		/// <summary>
		/// The command to execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override void OnExecute(object state)
		{
			Models.HangingProtocol hp = this._spAdapter.HangingProtocol.Model;

			// A protocol not yet in the store is first added as a clone so the update below has a
			// stored entry to replace.
			if (!this._hpManagerService.Exists(hp.InstanceUid))
			{
				this._hpManagerService.AddHangingProtocol(hp.Clone());
			}

			StudyTypeDefinition hpd = new StudyTypeDefinition
			{
				Modality = this._spAdapter.Study.Model.DocumentData.Modality,
				StudyDescription = this._spAdapter.Study.Model.DocumentData.StudyDescription,
			};

			// The definition is appended, so the protocol then matches this study type in addition
			// to those it already had.
			hp.DefinitionSequence.Add(hpd);
			// The name is regenerated so it covers the added definition.
			hp.GenerateName();
			this._hpManagerService.UpdateHangingProtocol(hp);

			InternalViewerMediator.Instance.NotifyColleagues(InternalViewerMessages.SeriesStudyHangingProtocolRefresh, null);
		}

		private SeriesStudyPresenterAdapter _spAdapter;
		private IHangingProtocolManagerService _hpManagerService;
	}

	/// <summary>
	/// A class to apply or set a hanging-protocol.
	/// </summary>
	internal class ApplyHangingProtocolCommand : Command
	{
		/// <summary>
		/// Creates an instance of the ApplyHangingProtocolCommand using the input parameters.
		/// </summary>
		/// <param name="hp">
		/// The hanging-protocol to apply.
		/// </param>
		/// <param name="spAdapter">
		/// The series-study-presenter-adapter containing the hanging-protocol to be set.
		/// </param>
		public ApplyHangingProtocolCommand(
			SeriesStudyPresenterAdapter spAdapter, HangingProtocolViewModel hp)
		{
			if (null == hp)
			{
				throw new ArgumentNullException("hpManager");
			}
			this._hp = hp;

			if (spAdapter == null)
			{
				throw new ArgumentNullException("spAdapter");
			}
			this._spAdapter = spAdapter;
		}

		/// <summary>
		/// Gets the view-model of the hanging-protocol that will be assigned.
		/// </summary>
		public HangingProtocolViewModel HangingProtocol
		{
			get
			{
				return _hp;
			}
		}

		/// <summary>
		/// Determines whether this command can execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override bool OnCanExecute(object state)
		{
			// Always available; applying does not depend on a loaded study.
			return true;
		}

		/// <summary>
		/// The command to execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override void OnExecute(object state)
		{
			// The adapter receives a view-model over a clone, so edits made while it is shown
			// never change the protocol this command holds.
			this._spAdapter.HangingProtocol = new HangingProtocolViewModel(this._hp.Model.Clone() as Models.HangingProtocol);
		}

		private HangingProtocolViewModel _hp;
		private SeriesStudyPresenterAdapter _spAdapter;
	}

	/// <summary>
	/// A class to edit related settings.
	/// </summary>
	internal sealed class EditSettingsCommand : Command
	{
		/// <summary>
		/// Creates an instance of the EditSettingsCommand using the input parameters.
		/// </summary>
		/// <param name="hpManager">
		/// The hanging-protocol mananger.
		/// </param>
		/// <param name="hpGenerator">
		/// The hanging-protocol generator.
		/// </param>
		public EditSettingsCommand(
			IHangingProtocolManagerService hpManager,
			IHangingProtocolGeneratorService hpGenerator)
		{
			if (hpManager == null)
			{
				throw new ArgumentNullException("hpManager");
			}

			if (hpGenerator == null)
			{
				throw new ArgumentNullException("hpGenerator");
			}

			this._hpManager = hpManager;
			this._hpGenerator = hpGenerator;
		}

		/// <summary>
		/// Determines whether this command can execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override bool OnCanExecute(object state)
		{
			return true;
		}

		/// <summary>
		/// The command to execute.
		/// </summary>
		/// <param name="state">
		/// The object state.
		/// </param>
		protected override void OnExecute(object state)
		{
			// The form is given both services so settings edits can regenerate and store
			// hanging-protocols.
			EditSettingsForm settings = new EditSettingsForm(this._hpGenerator, this._hpManager);
			try
			{
				// Errors from the dialog are written to the trace output and not rethrown, so a
				// failure while editing does not reach the caller.
				settings.ShowDialog();
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format(
					"Error occurred while editing hanging-protocols: {0} - {1}.", ex.ToString(), ex.Message));
			}
		}

		private IHangingProtocolManagerService _hpManager;
		private IHangingProtocolGeneratorService _hpGenerator;
	}
}
