/*
 * Exposes the specimen accession number and the specimen sequence held in a shared element list.
 */
using System;

namespace Meltavex.Common.DicomData.Iod {
	public sealed class SpecimenIdentificationModule : IODLegacy{
		public SpecimenIdentificationModule(){}
		public SpecimenIdentificationModule( ElementList el ) : base ( el ) {}
		//-- Specimen_Accession_Number
		public string SpecimenAccessionNumber{
			get{
				return GetString(VrDictionary.Tags.SpecimenAccessionNumber);
			}
			set{
				if(value==null){
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.SpecimenAccessionNumber,VR.LO,value);				
			}
		}
		// Specimen_Sequence
		public SpecimenSequenceIOD SpecimenSequence{
			get{
				// Adds an empty SQ element under the same tag when it is missing, so the
				// SpecimenSequenceIOD constructor, which rejects other tags, accepts the element
				// it is given.
				if(!elist.Exists(VrDictionary.Tags.SpecimenSequence)){
					elist.Add(new Element(VrDictionary.Tags.SpecimenSequence,VR.SQ));
				}
				return new SpecimenSequenceIOD(elist.Get(VrDictionary.Tags.SpecimenSequence));
			}
		}

	}
}
