using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Ris {
	/// <summary>
	/// Modality Performed Procedure Step IOD.
	/// </summary>
	public sealed class ModalityPerformedProcedureStepIOD : IODLegacy {
		/// <summary>
		/// Constructor for an empty MPPS.  Fill it in yourself.
		/// </summary>
		public ModalityPerformedProcedureStepIOD() : base() {
		}

		/// <summary>
		/// Constructor for an MPPS based on a data object.
		/// </summary>
		/// <param name="el">Structured (specialized) data object for this IOD</param>
		public ModalityPerformedProcedureStepIOD(ElementList el) : base(el) {
		}

		/// <summary>
		/// Provides access to the SOP Common module of the MPPS IOD.
		/// </summary>
		public SOPCommonModuleIOD SOPCommonModule {
			get {
				// Every module view wraps the same element list without copying it, so edits made
				// through any module go straight into this record and are seen by the others.
				return new SOPCommonModuleIOD(elist);
			}
		}
		/// <summary>
		/// Provides access to the Performed Procedure Step Relationship module of the MPPS IOD.
		/// </summary>
		public PerformedProcedureStepRelationshipModuleIOD PerformedProcedureStepRelationshipModule {
			// A new view is built on each access, so references to a module obtained earlier keep
			// working after later ones are made.
			get {
				return new PerformedProcedureStepRelationshipModuleIOD(elist);
			}
		}
		/// <summary>
		/// Provides access to the Performed Procedure Step Information module of the MPPS IOD.
		/// </summary>
		public PerformedProcedureStepInformationModuleIOD PerformedProcedureStepInformationModule {
			get {
				return new PerformedProcedureStepInformationModuleIOD(elist);
			}
		}
		/// <summary>
		/// Provides access to the Image Acquisition Results module of the MPPS IOD.
		/// </summary>
		public ImageAcquisitionResultsModuleIOD ImageAcquisitionResultsModule {
			get {
				return new ImageAcquisitionResultsModuleIOD(elist);
			}
		}
		/// <summary>
		/// Provides access to the Radiation Dose module of the MPPS IOD.
		/// </summary>
		public RadiationDoseModuleIOD RadiationDoseModule {
			get {
				// Reading a module property never adds or removes elements by itself.
				return new RadiationDoseModuleIOD(elist);
			}
		}
		/// <summary>
		/// Provides access to the Billing and Material Management Codes module of the MPPS IOD.
		/// </summary>
		public BillingandMaterialManagementCodesModuleIOD BillingandMaterialManagementCodesModule {
			get {
				return new BillingandMaterialManagementCodesModuleIOD(elist);
			}
		}

	}
}
