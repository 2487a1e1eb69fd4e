using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for ProcedureCodeSequenceIOD.
	/// </summary>
	/// 
	public sealed class ProcedureCodeSequenceIOD : SQIOD
	{
		/// <summary>
		///  Initializes a new instance of the <see cref='ProcedureCodeSequenceIOD' />.
		/// </summary>
		///
		public ProcedureCodeSequenceIOD() : base(VrDictionary.Tags.ProcedureCodeSequence)
		{
		}


		/// <summary>
		/// Initializes a new instance of the <see cref='ProcedureCodeSequenceIOD' />.
		/// </summary>
		/// <param name="e">An <see cref='Element'/> which represents the Dicom item for the Procedure Code sequence.</param>
		/// 
		public ProcedureCodeSequenceIOD(Element e) : base(e)
		{
		}
		#region Data Members
		/**
		*  Code Value.
		* VR: SH
		* VM: 1
		* Type:  1 
		* Synonymous with Code Value (0008,0100) 
		*/
		public string CodeValue
		{
			get
			{
				return GetString(VrDictionary.Tags.CodeValue);
			}
			set
			{
				// Null is rejected, but an empty string is accepted.
				if (value == null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.CodeValue, VR.SH, value);
			}
		}
		/**
		*  Coding Scheme Value.
		* VR: SH
		* VM: 1
		* Type:  1 
		* Synonymous with Coding Scheme Designator (0008,0102) 
		*/
		public string CodingSchemeDesignator
		{
			get
			{
				return GetString(VrDictionary.Tags.CodingSchemeDesignator);
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.CodingSchemeDesignator, VR.SH, value);
			}
		}
		/**
		*  Coding Scheme Version.
		* VR: SH
		* VM: 1
		* Type:  1C
		* Synonymous with Coding Scheme Version (0008,0103) 
		* Required if version is defined for the coding scheme. May be sent otherwise.
		*/
		public string CodingSchemeVersion
		{
			get
			{
				return GetString(VrDictionary.Tags.CodingSchemeVersion);
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.CodingSchemeVersion, VR.SH, value);
			}
		}
		/**
		*  Code Meaning.
		* VR: LO
		* VM: 1
		* Type:  1 
		* Synonymous with Code Meaning (0008,0104) 
		*/
		public string CodeMeaning
		{
			get
			{
				return GetString(VrDictionary.Tags.CodeMeaning);
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.CodeMeaning, VR.LO, value);
			}
		}
		#endregion
	}
}
