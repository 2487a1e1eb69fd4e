using System;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for PatientPositionIOD.
	/// </summary>
	public sealed class PatientPositionIOD : IDisposable
	{
		
		#region TYPES
		public enum PositionType
		{
			///<summary>NOT SET</summary>
			EMPTY,

			///<summary>Head First-Prone</summary>
			HFP,

			///<summary>Head First-Supine</summary>
			HFS,

			///<summary>Head First-Decubitus Right</summary>
			HFDR,

			///<summary>Head First-Decubitus Left</summary>
			HFDL,

			///<summary>Feet First-Decubitus Right</summary>
			FFDR,

			///<summary>Feet First-Decubitus Left</summary>
			FFDL,

			///<summary>Feet First-Prone</summary>
			FFP,

			///<summary>Feet First-Supine</summary>
			FFS,

			///<summary>Head First-Lateral Supine</summary>
			HLS,

			///<summary>Head First-Lateral Prone</summary>
			HLP,

			///<summary>Feet First-Lateral Supine</summary>
			FLS,

			///<summary>Feet First-Lateral Prone</summary>
			FLP,

			///<summary>Head First-Lateral Decubitus Left</summary>
			HLDL,

			///<summary>Head First-Lateral Decubitus Right</summary>
			HLDR,

			///<summary>Feet First-Lateral Left</summary>
			FLDL,

			///<summary>Feet First-Lateral Right</summary>
			FLDR,
		}

		#endregion

		#region FIELDS

		private Element myElement;
		private bool myOwnership;
		#endregion	

		#region CONSTRUCTORS
		
		public PatientPositionIOD()
		{
			myElement = new Element(VrDictionary.Tags.PatientPosition, VR.CS);
		}
		
		///<summary>Constructs IOD based on a dicom element.</summary>
		public PatientPositionIOD(Element e)
		{
			if (e == null) throw new ArgumentNullException("e");
			// The constructor also accepts the additional position tag, but the BaseElement setter
			// accepts only PatientPosition.
			if ((e.Tag != VrDictionary.Tags.PatientPosition)
			&&(e.Tag != VrDictionary.Tags.PatientAdditionalPosition))
				throw new ApplicationException("Invalid Element for Patient Position");
			myElement = e;
		}

		#endregion
		
		#region PROPERTIES
		public PositionType Position
		{
			get
			{
				if (myElement.VM == 0) return PositionType.EMPTY;
				string s = myElement.GetValue(0) as string;
				s = s.Trim().ToUpper();
				PositionType pos;
				// The enum names are tried first; only if that fails are the long forms such as
				// "HF-SUPINE" mapped.
				if (Enum.TryParse<PositionType>(s, out pos))
				{
					return pos;
				}
				switch (s)
				{
					case "FF-PRONE": return PositionType.FFP;
					case "FF-SUPINE": return PositionType.FFS;
					case "HF-PRONE": return PositionType.HFP;
					case "HF-SUPINE": return PositionType.HFS;
					// Text that matches neither form reads as EMPTY, the same result as an element
					// with no value.
					default: return PositionType.EMPTY;
				}
			}
			set
			{
                // Setting EMPTY removes every value, so the element is left with no values rather
                // than an empty string.
                if (value == PositionType.EMPTY)
				{
					while (myElement.VM > 0)
					{
						myElement.Remove(0);
					}
					return;
				}
				if (myElement.VM > 0)
				{
					// The enum name, for example "HFS", is what gets stored.
					myElement.SetValue(0, value.ToString());
				}
				else
				{
					myElement.Add(value.ToString());
				}
			}
		}
		
		public Element BaseElement
		{
			get
			{
				return myElement;
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				if (value.Tag != VrDictionary.Tags.PatientPosition)
					throw new ApplicationException("Invalid Element for Patient Position");
				myElement = value;
			}
		}

		public bool Owned
		{
			get
			{
				return myOwnership;
			}
			set
			{
				myOwnership = value;
			}
		}
		#endregion
		
		public void Dispose()
		{
			// Disposes the element only when this wrapper owns it.
			if (myOwnership)
			{
				myElement.Dispose();
			}
		}
	}
}
