/*
 * Wraps a sequence element as an SQIOD and keeps a list of patient primary languages in a private
 * field, which the property reads and writes without touching the element.
 */
using System.Collections;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for PrimaryLanguageCodeSequenceIOD.
	/// </summary>
	public sealed class PrimaryLanguageCodeSequenceIOD : SQIOD
	{
		public PrimaryLanguageCodeSequenceIOD(VrDictionary.Tags tag) : base(tag)
		{			
		}


		public PrimaryLanguageCodeSequenceIOD(Element e) : base(e)
		{			
		}

		#region Data Members
		/// <summary>
		/// Starts as null, so the getter returns null until the setter assigns a list.
		/// </summary>
		private ArrayList _patientsPrimaryLanguages;

		#endregion
                
		public ArrayList PatientsPrimaryLanguages
		{
			get
			{
				return _patientsPrimaryLanguages;
			}
			set
			{
				_patientsPrimaryLanguages=value;
			}
		}
	}
}
