/*
 * Wraps one specimen sequence element and exposes its identifier, slide identifier and type code
 * sequence as properties, with the string setters rejecting null.
 */
using System;

namespace Meltavex.Common.DicomData.Iod {
	public sealed class SpecimenSequenceIOD : SQIOD{
	//-------------------------
		public SpecimenSequenceIOD () : base ( VrDictionary.Tags.SpecimenSequence ) {}
		public SpecimenSequenceIOD( Element e ) : base ( e ) { 
			// Rejects a null element or one with any other tag, so the accessors work inside a
			// specimen sequence.
			if( e ==  null ) {
				throw new System.ArgumentNullException("e");
			}
			if( e.Tag != VrDictionary.Tags.SpecimenSequence ) {
				throw new System.ApplicationException("Invalid element for SPECIMEN_SEQUENCE");
			}
		}
		//- Specimen_Identifier
		public string SpecimenIdentifier{
			get{
				return GetString(VrDictionary.Tags.SpecimenIdentifier);
			}
			set{
				if(value==null){
				throw new System.ArgumentNullException("value");	
				}
				SetString(VrDictionary.Tags.SpecimenIdentifier,VR.LO,value);	
			}
		}
		//-- Specimen_Type_Code_Sequence
		public CodeSequenceMacroIOD SpecimenTypeCodeSequence{
			get{
				// On first read an empty SQ element is added, so the returned code sequence
				// wrapper has an element to edit and changes stay in this item.
				if(!e.Exists(VrDictionary.Tags.SpecimenTypeCodeSequence)){
					e.Add(new Element(VrDictionary.Tags.SpecimenTypeCodeSequence,VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.SpecimenTypeCodeSequence));
			}
		}
		//-- Slide_Identifier
		public string SlideIdentifier{
			get{
				return GetString(VrDictionary.Tags.SlideIdentifier);
			}set{
				if(value==null){
					throw new System.ArgumentNullException("value");	
				}
				SetString(VrDictionary.Tags.SlideIdentifier,VR.LO,value);
			}
		}
	}
}
