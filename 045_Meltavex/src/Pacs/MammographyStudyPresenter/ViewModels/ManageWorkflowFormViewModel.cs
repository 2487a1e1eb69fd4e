/*
 * Backs the workflow management form, exposing the settings' flag for skipping hanging protocols
 * with missing content and a view model over the settings' hanging protocol sequence. The sequence
 * view model is created on first access and disposed along with this form view model.
 */
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.MammographyStudyPresenter.ViewModels
{
	internal sealed class ManageWorkflowFormViewModel : ViewModel<Settings>
	{
		#region Private fields

		private HangingProtocolSequenceViewModel _hangingProtocolSequenceVM = null;

		#endregion

		#region ManageWorkflowFormViewModel Class Constructor

		public ManageWorkflowFormViewModel(Settings model) : base(model)
		{
            // The display name comes from the application's string resources.
            this.Name = Applications.PacsViewer.Strings.MammographyManageWorkflowCommandName;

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
		/// Writes straight to the Settings model and raises PropertyChanged only when the value
		/// changes.
		/// </summary>
		public bool SkipHangingProtocolsWithMissingContent
		{
			get
			{
				return this.Model.SkipHangingProtocolsWithMissingContent;
			}
			set
			{
				if (value != this.Model.SkipHangingProtocolsWithMissingContent)
				{
					this.Model.SkipHangingProtocolsWithMissingContent = value;
					OnPropertyChanged("SkipHangingProtocolsWithMissingContent");
				}
			}
		}

		/// <summary>
		/// Built once over Model.HangingProtocolSequence on first read, which is when its child
		/// view models are created; later reads return the same instance until Dispose.
		/// </summary>
		public HangingProtocolSequenceViewModel HangingProtocolSequence
		{
			get
			{
				if (null == this._hangingProtocolSequenceVM)
				{
					this._hangingProtocolSequenceVM = new HangingProtocolSequenceViewModel(this.Model.HangingProtocolSequence);
				}

				return this._hangingProtocolSequenceVM;
			}
		}
		#endregion

		#region Private methods

		private void InitializeModel()
		{
		}

		/// <summary>
		/// Disposes the sequence view model only if it was ever created, then resets the field to
		/// null.
		/// </summary>
		private void DeinitializeModel()
		{
			if (null != this._hangingProtocolSequenceVM)
			{
				this._hangingProtocolSequenceVM.Dispose();
				this._hangingProtocolSequenceVM = null;
			}
		}

		#endregion
	}
}
