/*
 * Maps the Hanging Protocol Definition module onto typed properties over the inherited element
 * list elist, each keyed by a VrDictionary tag. Scalar values go through the base GetX/SetX
 * helpers: string setters reject null, and integer setters narrow the int to short. List and
 * sequence properties have no setter. When the tag is missing, their getters add an empty element
 * of the fitting VR and then wrap it, so just reading one of them adds that tag to elist.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// DICOM IOD for Hanging Protocol Definition Module
	/// </summary>
	public sealed class HangingProtocolDefinitionModuleIOD : IODLegacy
	{
		public HangingProtocolDefinitionModuleIOD ()
			: base ()
		{}
		
		public HangingProtocolDefinitionModuleIOD (ElementList el)
			: base (el)
		{}
		
		/// <summary>
		/// The VR is written at each SetString call: SH here, and LO or CS for the other text
		/// attributes in this class. The representation is therefore fixed by the setter that
		/// stores the value.
		/// </summary>
		public string HangingProtocolName
		{
			get
			{
				return GetString (VrDictionary.Tags.HangingProtocolName);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.HangingProtocolName, VR.SH, value); 
			}
		}
		/// <summary>
		/// Multi-valued LO attribute exposed as a StringList. When the tag is absent, an empty LO
		/// element is added first, so the wrapper is always built over an element that exists in
		/// elist. HangingProtocolCreator works the same way.
		/// </summary>
		public StringList	HangingProtocolDescription
		{
		    get
            {
                if (! elist.Exists (VrDictionary.Tags.HangingProtocolDescription))
                {
                    elist.Add (new Element (VrDictionary.Tags.HangingProtocolDescription, VR.LO));
                }
                return new StringList (elist.Get (VrDictionary.Tags.HangingProtocolDescription));
            }
		}
		public string HangingProtocolLevel
		{
			get
			{
				return GetString (VrDictionary.Tags.HangingProtocolLevel);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.HangingProtocolLevel, VR.SH, value); 
			}
		}
		public StringList	HangingProtocolCreator
		{
		    get
            {
                if (! elist.Exists (VrDictionary.Tags.HangingProtocolCreator))
                {
                    elist.Add (new Element (VrDictionary.Tags.HangingProtocolCreator, VR.LO));
                }
                return new StringList (elist.Get (VrDictionary.Tags.HangingProtocolCreator));
            }
		}
		/// <summary>
		/// Read and written whole through GetDateTime/SetDateTime; DateTime is a value type, so
		/// this setter has no null check.
		/// </summary>
		public DateTime HangingProtocolCreationDatetime
		{
			get
			{
				return GetDateTime (VrDictionary.Tags.HangingProtocolCreationDatetime);
			}
			set
			{
				SetDateTime (VrDictionary.Tags.HangingProtocolCreationDatetime, value);
			}
		}
		/// <summary>
		/// Adds an empty SQ element when absent and wraps it in ReferencedInstanceIOD. The anatomic
		/// region, reason for requested procedure, abstract prior code and user identification
		/// sequences follow the same path but wrap in CodeSequenceMacroIOD, and the procedure code
		/// sequence wraps in ProcedureCodeSequenceIOD.
		/// </summary>
		public ReferencedInstanceIOD HangingProtocolDefinitionSequence
		{
            get
            {
                if (! elist.Exists (VrDictionary.Tags.HangingProtocolDefinitionSequence))
                {
                    elist.Add (new Element (VrDictionary.Tags.HangingProtocolDefinitionSequence, VR.SQ));
                }
                return new ReferencedInstanceIOD (elist.Get (VrDictionary.Tags.HangingProtocolDefinitionSequence));
            }
		}
		public string Modality
		{
			get
			{
				return GetString (VrDictionary.Tags.Modality);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.Modality, VR.CS, value); 
			}
		}
		public CodeSequenceMacroIOD AnatomicRegionSequence
		{
            get
            {
                if (! elist.Exists (VrDictionary.Tags.AnatomicRegionSequence))
                {
                    elist.Add (new Element (VrDictionary.Tags.AnatomicRegionSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD (elist.Get (VrDictionary.Tags.AnatomicRegionSequence));
            }
		}
		public string Laterality
		{
			get
			{
				return GetString (VrDictionary.Tags.Laterality);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.Laterality, VR.CS, value); 
			}
		}
		public ProcedureCodeSequenceIOD ProcedureCodeSequence
		{
            get
            {
                if (! elist.Exists (VrDictionary.Tags.ProcedureCodeSequence))
                {
                    elist.Add (new Element (VrDictionary.Tags.ProcedureCodeSequence, VR.SQ));
                }
                return new ProcedureCodeSequenceIOD (elist.Get (VrDictionary.Tags.ProcedureCodeSequence));
            }
		}
		public CodeSequenceMacroIOD ReasonForRequestedProcedureCodeSequence
		{
            get
            {
                if (! elist.Exists (VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence))
                {
                    elist.Add (new Element (VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD (elist.Get (VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence));
            }
		}
		/// <summary>
		/// The int is narrowed with a plain (short) cast before SetUShort, so in an unchecked
		/// context only the low 16 bits survive: 40000 becomes -25536. SelectorValueNumber,
		/// ImageSetNumber and RelativeTime do the same.
		/// </summary>
		public int NumberOfPriorsReferenced
		{
			get
			{
				return GetUShort (VrDictionary.Tags.NumberOfPriorsReferenced);
			}
			set
			{
				SetUShort (VrDictionary.Tags.NumberOfPriorsReferenced, (short)value);
			}
		}
		/// <summary>
		/// Unlike the sequences that add their SQ element inline, this one goes through the
		/// inherited GetReferencedInstanceIOD helper. The image set selector, time based image sets
		/// and source hanging protocol sequences use that helper too.
		/// </summary>
		public ReferencedInstanceIOD ImageSetsSequence
		{
			get
			{
				return GetReferencedInstanceIOD (VrDictionary.Tags.ImageSetsSequence);
			}
		}
		public ReferencedInstanceIOD ImageSetSelectorSequence
		{
			get
			{
				return GetReferencedInstanceIOD (VrDictionary.Tags.ImageSetSelectorSequence);
			}
		}
		public string ImageSetSelectorUsageFlag
		{
			get
			{
				return GetString (VrDictionary.Tags.ImageSetSelectorUsageFlag);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.ImageSetSelectorUsageFlag, VR.CS, value); 
			}
		}
		/// <summary>
		/// The getter adds an empty AT element before calling GetAttributeTag, so reading from a
		/// list without this tag adds it. The setter goes straight to SetAttributeTag without that
		/// step.
		/// </summary>
		public VrDictionary.Tags SelectorAttribute
		{
            get
            {
                if (! elist.Exists (VrDictionary.Tags.SelectorAttribute))
                {
                    elist.Add (new Element (VrDictionary.Tags.SelectorAttribute, VR.AT));
                }
                return GetAttributeTag (VrDictionary.Tags.SelectorAttribute);
            }
            set
            {
                SetAttributeTag (VrDictionary.Tags.SelectorAttribute, value);
            }
		}
		public string SelectorAttributeVR
		{
			get
			{
				return GetString (VrDictionary.Tags.SelectorAttributeVR);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.SelectorAttributeVR, VR.CS, value); 
			}
		}
		public int SelectorValueNumber
		{
			get
			{
				return GetUShort (VrDictionary.Tags.SelectorValueNumber);
			}
			set
			{
				SetUShort (VrDictionary.Tags.SelectorValueNumber, (short)value);
			}
		}
		public ReferencedInstanceIOD TimeBasedImageSetsSequence
		{
			get
			{
				return GetReferencedInstanceIOD (VrDictionary.Tags.TimeBasedImageSetsSequence);
			}
		}
		public int ImageSetNumber
		{
			get
			{
				return GetUShort (VrDictionary.Tags.ImageSetNumber);
			}
			set
			{
				SetUShort (VrDictionary.Tags.ImageSetNumber, (short)value);
			}
		}
		public string ImageSetSelectorCategory
		{
			get
			{
				return GetString (VrDictionary.Tags.ImageSetSelectorCategory);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.ImageSetSelectorCategory, VR.CS, value); 
			}
		}
		public int RelativeTime
		{
			get
			{
				return GetUShort (VrDictionary.Tags.RelativeTime);
			}
			set
			{
				SetUShort (VrDictionary.Tags.RelativeTime, (short)value);
			}
		}
		public string RelativeTimeUnits
		{
			get
			{
				return GetString (VrDictionary.Tags.RelativeTimeUnits);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.RelativeTimeUnits, VR.CS, value); 
			}
		}
		/// <summary>
		/// Signed short value stored with VR SS and handled directly on the element rather than
		/// through a base helper.
		/// </summary>
		public int	AbstractPriorValue
		{
			get
			{
				if (elist.Exists(VrDictionary.Tags.AbstractPriorValue))
				{
					Element	elt	=	elist.Get(VrDictionary.Tags.AbstractPriorValue);
					// Returns 0 both when the tag is missing and when its element holds no values,
					// so a stored 0 and an absent value read the same.
					if (elt.VM > 0)
					{
						// Only the first value is read; any later values in the element are
						// ignored.
						return (short)elt.GetValue (0);
					}
				}
				return 0;
			}
			set
			{
				// Narrowed before storing: in an unchecked context 70000 becomes 4464 and -40000
				// becomes 25536.
				short	val	=	(short)value;
				if (elist.Exists(VrDictionary.Tags.AbstractPriorValue))
				{
					Element	elt	=	elist.Get(VrDictionary.Tags.AbstractPriorValue);
					// An existing but empty element gets the value appended. An element that
					// already has values has only its first value replaced, and later ones stay in
					// place.
					if (elt.VM == 0)
						elt.Add(val);
					else
						elt.SetValue(0, val);
				}
				else
				{
					// No element yet, so one is created with VR SS holding just this value.
					elist.Add (new Element (VrDictionary.Tags.AbstractPriorValue, VR.SS, val));
				}
			}
		}
		public CodeSequenceMacroIOD AbstractPriorCodeSequence
		{
            get
            {
                if (! elist.Exists (VrDictionary.Tags.AbstractPriorCodeSequence))
                {
                    elist.Add (new Element (VrDictionary.Tags.AbstractPriorCodeSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD (elist.Get (VrDictionary.Tags.AbstractPriorCodeSequence));
            }
		}
		public string ImageSetLabel
		{
			get
			{
				return GetString (VrDictionary.Tags.ImageSetLabel);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.ImageSetLabel, VR.LO, value); 
			}
		}
		public CodeSequenceMacroIOD HangingProtocolUserIdentificationCodeSequence
		{
            get
            {
                if (! elist.Exists (VrDictionary.Tags.HangingProtocolUserIdentificationCodeSequence))
                {
                    elist.Add (new Element (VrDictionary.Tags.HangingProtocolUserIdentificationCodeSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD (
                    elist.Get (VrDictionary.Tags.HangingProtocolUserIdentificationCodeSequence));
            }
		}
		public string HangingProtocolUserGroupName
		{
			get
			{
				return GetString (VrDictionary.Tags.HangingProtocolUserGroupName);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.HangingProtocolUserGroupName, VR.LO, value); 
			}
		}
		public ReferencedInstanceIOD SourceHangingProtocolSequence
		{
			get
			{
				return GetReferencedInstanceIOD (VrDictionary.Tags.SourceHangingProtocolSequence);
			}
		}
		/// <summary>
		/// These two UIDs call the helpers without the trailing index argument used in the HL7
		/// reference sequence. The class getter returns an AbstractSyntax from GetASN, and the
		/// setter hands that AbstractSyntax to SetUid.
		/// </summary>
		public AbstractSyntax ReferencedSOPClassUID
		{
			get
			{
				return GetASN (VrDictionary.Tags.ReferencedSopClassUid);
			}
			set
			{
				SetUid (VrDictionary.Tags.ReferencedSopClassUid, value);
			}
		}
		public Uid ReferencedSOPInstanceUID
		{
			get
			{
				return GetUid (VrDictionary.Tags.ReferencedSopInstanceUid);
			}
			set
			{
				SetUid (VrDictionary.Tags.ReferencedSopInstanceUid, value);
			}
		}
	}
}
