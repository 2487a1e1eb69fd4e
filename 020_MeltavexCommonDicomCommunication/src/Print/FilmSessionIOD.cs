using static Meltavex.Common.DicomData.VrDictionary;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Print {
	/// <summary>
	/// This class represents the Top-level items in the DataSet, i.e., the SOPCommonModule,
	/// FilmSessionModule and FilmSessionRelationshipModule.
	/// </summary>
	public sealed class FilmSessionIOD : IODLegacy {
		/// <summary>
		/// Initializes to reasonable values. Does not add mandatory types.
		/// </summary>
		public FilmSessionIOD() {
			// The constructor fills only the SOP class and instance UIDs; mandatory module
			// attributes are left for the caller.
			SetString( Tags.SopClassUid, VR.UI, (string)(Uid)WellKnownASNs.BasicFilmSessionSOPClass);
			// A new instance UID is made for each constructed session.
			SetString( Tags.SopInstanceUid, VR.UI, Uid.Generate(0x1BEC0).ToString() );
		}

		/// <summary>
		/// Wraps around the given element list.
		/// </summary>
		public FilmSessionIOD( ElementList el ) : base( el ) {}
		
		/// <summary>
		/// This function gets the Basic FilmSession Presentation Module.
		/// Every call to this function will fetch up-to-date value from the 
		/// underlying FilmSession IOD.
		/// </summary>
		public BasicFilmSessionPresentationModule BasicFilmSessionPresentation {
			get {
				// Each read builds a new module over the same elist, so no state is cached between
				// calls.
				return new BasicFilmSessionPresentationModule( elist );
			}
		}

		/// <summary>
		/// This function gets the SOPCommon module.
		/// Every call to this function will fetch up-to-date value from the 
		/// underlying FilmSession IOD.
		/// </summary>
		public SOPCommonModuleIOD SOPCommonModule {
			get {
				return new SOPCommonModuleIOD( elist );
			}
		}
	
		/// <summary>
		/// This function gets the FilmSessionRelationship module.
		/// Every call to this function will fetch up-to-date value from the 
		/// underlying FilmSession IOD.
		/// </summary>
		public BasicFilmSessionRelationshipModule BasicFilmSessionRelationship {
			get {
				return new BasicFilmSessionRelationshipModule( elist );
			}
		}
	}
}
