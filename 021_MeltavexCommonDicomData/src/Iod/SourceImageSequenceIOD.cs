/*
 * Exposes one source image sequence as typed properties, each reading or writing one tag through
 * the inherited getters and setters. The element constructor wraps an existing sequence element
 * and accepts it only if its tag matches, while the parameterless one starts from the tag alone.
 * Getters for nested sequences and multi-valued tags create an empty element when the tag is
 * missing, so reading them can change the underlying data.
 */
using System;

namespace Meltavex.Common.DicomData.Iod {
	//--------------------------------------------------------
	public sealed class SourceImageSequenceIOD : SQIOD {
		//----
		// constructor
		public SourceImageSequenceIOD () : base ( VrDictionary.Tags.SourceImageSequence ) {}
		
		/// <summary>
		/// Rejects a null element or one carrying any other tag, so every accessor below works
		/// against a source image sequence.
		/// </summary>
		public SourceImageSequenceIOD( Element e ) : base ( e )
		{
			if( e ==  null ) {
				throw new System.ArgumentNullException("e");
			}
			if( e.Tag != VrDictionary.Tags.SourceImageSequence ) {
				throw new System.ApplicationException("Invalid Element for Source_Image_Sequence");
			}
		} 
		//- Retrieve_AE_Title
		public string RetrieveAETitle{
			get{
				return GetString(VrDictionary.Tags.RetrieveAETitle);
			}
			set{
				if(value == null){
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.RetrieveAETitle,VR.AE,value);
			}
		}
		//- Referenced_SOP_Class_UID
		public AbstractSyntax ReferencedSOPClassUID{
			get {
				// Reads index 0 as an abstract syntax, while the setter writes the same index
				// through the UID setter.
				return GetASN(VrDictionary.Tags.ReferencedSopClassUid,0);
			}
			set {
				SetUid(VrDictionary.Tags.ReferencedSopClassUid,value,0);
			}
		}
		//- Referenced_SOP_Instance_UID
		public Uid ReferencedSOPInstanceUID{
			get{
				return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid,0);
			}
			set{
				SetUid(VrDictionary.Tags.ReferencedSopInstanceUid,value,0);
			}
		}
		//- Study_Instance_UID
		public Uid StudyInstanceUID{
			get{
				return GetUid(VrDictionary.Tags.StudyInstanceUid,0);
			}
			set{
				SetUid(VrDictionary.Tags.StudyInstanceUid,value, 0);
			}
		}
		//- Series_Instance_UID
		public Uid SeriesInstanceUID{
			get{
				return GetUid(VrDictionary.Tags.SeriesInstanceUid,0);
			}
			set{
				SetUid(VrDictionary.Tags.SeriesInstanceUid,value,0);
			}
		}
		//-Referenced_Frame_Number
		public IntegerList ReferencedFrameNumber{
			get{
				// Reading this property adds an empty IS element when the tag is missing, so the
				// returned list has an element to wrap and edits to it land in this item.
				if(!e.Exists(VrDictionary.Tags.ReferencedFrameNumber)){
					e.Add(new Element(VrDictionary.Tags.ReferencedFrameNumber,VR.IS));
				}
				return new IntegerList(e.GetSequenceElement(VrDictionary.Tags.ReferencedFrameNumber));				
			}
		}
		//- Patient_ID
		public string PatientID{
			get{
				return GetString(VrDictionary.Tags.PatientId);
			}
			set{
				if(value == null){
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.PatientId,VR.LO,value);
			}
		}
		//- Purpose_of_Reference_Code_Sequence
		public CodeSequenceMacroIOD PurposeofReferenceCodeSequence{
			get{
				if(!e.Exists(VrDictionary.Tags.PurposeOfReferenceCodeSequence)){
					e.Add(new Element(VrDictionary.Tags.PurposeOfReferenceCodeSequence,VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.PurposeOfReferenceCodeSequence));
			}
		}
		//- Spatial_Location_Preserved
		// returns true if tag value is YES
		// false otherwise
		public bool SpatialLocationsPreserved{
			get{
				// Only YES, after trimming spaces and ignoring case, gives true, so " yes " reads
				// as true; any other text, including NO, gives false.
				if(GetString(VrDictionary.Tags.SpatialLocationsPreserved).Trim().ToUpper() == "YES"){
					return true;
				}else{
					return false;
				}
			}
			set{
				string temp;
				if(value){
					temp = "YES";
				}else{
					temp = "NO";
				}
				// Writes the CS element directly with YES or NO rather than going through the
				// string setter.
				e.Add(new Element(VrDictionary.Tags.SpatialLocationsPreserved,VR.CS,temp));
			}
		}
		//-- Patient_Orientation
		public StringList PatientOrientation{
			get{
				if(!e.Exists(VrDictionary.Tags.PatientOrientation)){
					e.Add(new Element(VrDictionary.Tags.PatientOrientation,VR.CS));
				}
				return new StringList(e.GetSequenceElement(VrDictionary.Tags.PatientOrientation));
			}		
		}
	}
}
