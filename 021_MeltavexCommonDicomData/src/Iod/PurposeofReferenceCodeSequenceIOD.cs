using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for PurposeofReferenceCodeSequenceIOD.
	/// </summary>
	/// 
	public sealed class PurposeofReferenceCodeSequenceIOD : SQIOD
	{
		/// <summary>
		/// The caller chooses the tag, so this wrapper can be used for any code sequence tag.
		/// </summary>
		public PurposeofReferenceCodeSequenceIOD(VrDictionary.Tags tag) : base(tag)
		{			
		}


		/// <summary>
		/// Unlike the other sequence wrappers, this constructor does not check the element's tag.
		/// </summary>
		public PurposeofReferenceCodeSequenceIOD(Element e) : base(e)
		{			
		}
		#region Data Members

		/**
		 * Code Value.
		 * VR: SH
		 * VM: 1
		 * Type:  1 
		 * Synonymous with Code Value (0008,0100) section) 
		 */
		public string CodeValue
		{
			get
			{
				return GetString(VrDictionary.Tags.CodeValue);
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.CodeValue, VR.SH, value);
			}
		}

		/**
		 * Coding Scheme Value.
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
		 * Code Meaning.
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
		/**
		 * Document Title.
		 * VR: ST
		 * VM: 1
		 * Type:  1 
		 * An Lenient Alpha
		 */
		public string DocumentTitle
		{
			get
			{
				return GetString(VrDictionary.Tags.DocumentTitle);
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("value");
				}
				// Document Title is stored as ST here.
				SetString(VrDictionary.Tags.DocumentTitle, VR.ST, value);
			}
		}		 
		#endregion
	}
}
