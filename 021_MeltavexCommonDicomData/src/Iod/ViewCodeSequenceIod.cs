/*
 * Wraps a View Code Sequence element and exposes the code item's fields as properties: code value,
 * coding scheme, meaning, context group data and a nested view modifier sequence. They go through
 * the SQIOD string, date-time and UID helpers. String setters reject null before storing each
 * value with its field's VR.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class ViewCodeSequenceIOD : SQIOD {
		public ViewCodeSequenceIOD() : base( VrDictionary.Tags.ViewCodeSequence ) {}
		/// <summary>
		/// The checks run after base(e) has received the element. A null element, or an element
		/// with any tag other than the View Code Sequence, is rejected, the latter with an
		/// ApplicationException.
		/// </summary>
		public ViewCodeSequenceIOD( Element e ) : base( e ) {
			if (e == null) { throw new ArgumentNullException( "e" ); }
			if (e.Tag != VrDictionary.Tags.ViewCodeSequence) { throw new System.ApplicationException( "Invalid Element for View_Code_Sequence" );} 
		}

		public string CodeValue {
			get{ return GetString( VrDictionary.Tags.CodeValue ); }
			set{
				if (value == null) { throw new ArgumentNullException( "value" ); }
				SetString( VrDictionary.Tags.CodeValue, VR.SH, value );
			}
		}
		public string CodingSchemeDesignator {
			get{ return GetString( VrDictionary.Tags.CodingSchemeDesignator ); }
			set{ 
				if (value == null) { throw new ArgumentNullException( "value" ); }
				SetString( VrDictionary.Tags.CodingSchemeDesignator, VR.SH, value ); 
			}
		}
		public string CodingSchemeVersion {
			get{ return GetString( VrDictionary.Tags.CodingSchemeVersion ); }
			set{ 
				if (value == null) { throw new ArgumentNullException( "value" ); }
				SetString( VrDictionary.Tags.CodingSchemeVersion, VR.SH, value ); 
			}
		}
		public string CodeMeaning {
			get{ return GetString( VrDictionary.Tags.CodeMeaning ); }
			set{ 
				if (value == null) { throw new ArgumentNullException( "value" ); }
				SetString( VrDictionary.Tags.CodeMeaning, VR.LO, value ); 
			}
		}
		public string ContextIdentifier{
			get{ return GetString( VrDictionary.Tags.ContextIdentifier ); }
			set{ 
				if (value == null) { throw new ArgumentNullException( "value" ); }
				SetString( VrDictionary.Tags.ContextIdentifier, VR.CS, value ); 
			}
		}
		public string MappingResource {
			get{ return GetString( VrDictionary.Tags.MappingResource ); }
			set{ 
				if (value == null) { throw new ArgumentNullException( "value" ); }
				SetString( VrDictionary.Tags.MappingResource, VR.CS, value ); 
			}
		}
		public System.DateTime ContextGroupVersion{
			get{ return GetDateTime( VrDictionary.Tags.ContextGroupVersion ); }
			set{ SetDateTime( VrDictionary.Tags.ContextGroupVersion, value ); }
		}
		public bool ContextGroupExtensionFlag {
			// The stored text is trimmed and upper-cased before the comparison with YES. So " yes
			// " reads as true, while NO or any other text reads as false.
			get{ return ( GetString( VrDictionary.Tags.ContextGroupExtensionFlag ).Trim().ToUpper() == "YES" ) ? true : false; }
			set{ 
				string s = ( value == true ) ? "YES" : "NO";
				// The setter writes YES or NO by adding a new element through e.Add, rather than
				// through SetString as the other fields do.
				e.Add( new Element( VrDictionary.Tags.ContextGroupExtensionFlag, VR.CS, s ) ); 
			}
		}
		public System.DateTime ContextGroupLocalVersion{
			get{ return GetDateTime( VrDictionary.Tags.ContextGroupLocalVersion ); }
			set{ SetDateTime( VrDictionary.Tags.ContextGroupLocalVersion, value ); }
		}
		public Uid ContextGroupExtensionCreatorUID{
			// The UID is read and written at index 0 through the indexed GetUid and SetUid
			// overloads.
			get{ return GetUid( VrDictionary.Tags.ContextGroupExtensionCreatorUid, 0 ); }
			set{ SetUid( VrDictionary.Tags.ContextGroupExtensionCreatorUid, value, 0 ); }
		}
		public CodeSequenceMacroIOD ViewModifierCodeSequence{get{
			// A missing view modifier sequence is added as an empty SQ inside the wrapped element.
			// It is then fetched with GetSequenceElement and wrapped as a CodeSequenceMacroIOD.
			if( !e.Exists( VrDictionary.Tags.ViewModifierCodeSequence ) ) {
				e.Add( new Element( VrDictionary.Tags.ViewModifierCodeSequence, VR.SQ ) );
			}
			return new CodeSequenceMacroIOD( e.GetSequenceElement( VrDictionary.Tags.ViewModifierCodeSequence ) );
		}}

	}
}
