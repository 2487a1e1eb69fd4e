namespace Meltavex.Common.DicomData.Iod
{
    using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// <para>(from Part 3: Annex C.8.9.2 NM/PET Patient Orientation Module)</para>
	/// <para>
	/// <para>Specifies the patient's position with respect to gravity.</para>
	/// </para>
	/// </summary>
	public sealed class NMPETPatientOrientationModuleIOD : IODLegacy
	{

		/// <summary>
		/// Initializes a new instance of the
		/// NMPETPatientOrientationModuleIOD class.  You never need to
		/// explicitly use this constructor. 
		/// It is only provided for error checking.
		/// </summary>
		public NMPETPatientOrientationModuleIOD() :base()
		{
		}

		/// <summary>
		/// Constructor for DICOM.
		/// Once we Read an IOD, it is converted into an element list 
		/// tree structure.  The user usually does not need to use this 
		/// constructor.
		/// </summary>
		/// <param name="el">element list</param>
		public NMPETPatientOrientationModuleIOD(ElementList el) : base(el)
		{
		}


		/// <summary>
		/// Each orientation code sequence is added as an empty SQ element the first time it is
		/// read.
		/// </summary>
		public CodeSequenceMacroIOD PatientOrientationCodeSequence
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.PatientOrientationCodeSequence) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.PatientOrientationCodeSequence, VR.SQ));
            }
            return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PatientOrientationCodeSequence));	
			}
		}
		
		
		/// <summary>
		/// This creates the sequence on first read, like PatientOrientationCodeSequence.
		/// </summary>
		public CodeSequenceMacroIOD PatientOrientationModifierCodeSequence
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.PatientOrientationModifierCodeSequence) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.PatientOrientationModifierCodeSequence, VR.SQ));
            }
            return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PatientOrientationModifierCodeSequence));	
			}
		}
		
		
		/// <summary>
		/// This creates the sequence on first read. Reading it leaves an empty sequence in the list
		/// even if nothing is filled in.
		/// </summary>
		public CodeSequenceMacroIOD PatientGantryRelationshipCodeSequence
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.PatientGantryRelationshipCodeSequence) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.PatientGantryRelationshipCodeSequence, VR.SQ));
            }
            return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PatientGantryRelationshipCodeSequence));	
			}
		}
		
	}
}
