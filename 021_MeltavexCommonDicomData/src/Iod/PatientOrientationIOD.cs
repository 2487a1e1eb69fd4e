/*
 * Wraps one patient orientation element as two string values: value 0 is read and written as
 * RowsDirection, and value 1 as ColumnsDirection. Dispose releases the element only when Owned has
 * been set to true, which it is not by default.
 */
using System;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for PatientOrientationIOD.
	/// </summary>
	public sealed class PatientOrientationIOD : IDisposable
	{
		private Element myElement;
		private bool myOwnership;

		#region Properties

		public Element BaseElement
		{
			get
			{
				return myElement;
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				// The setter accepts only an element with the patient orientation tag, the same
				// check that the element constructor makes.
				if (value.Tag != VrDictionary.Tags.PatientOrientation)
					throw new ApplicationException("Invalid Element for Patient ORientation");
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
	
		#region Constructors

		public PatientOrientationIOD()
		{
		}
		
		public PatientOrientationIOD(Element e)
		{
            if (e == null) throw new ArgumentNullException("e");
			if (e.Tag != VrDictionary.Tags.PatientOrientation)
				throw new ApplicationException("Invalid Element for Patient ORientation");
			myElement = e;
		}
		
		#endregion

		public string RowsDirection
		{
			get
			{
				if (myElement.VM > 0)
					return myElement.GetValue(0) as string;
				// A missing value reads as an empty string rather than null.
				return "";
			}
			set
			{
				// When no element has been supplied, a new CS element with the orientation tag is
				// created and kept by this wrapper.
				if (myElement == null)
				{
					myElement = new Element(VrDictionary.Tags.PatientOrientation, VR.CS);
				}
				if (myElement.VM > 0)
				{
					myElement.SetValue(0, value);
				}
				else
				{
					myElement.Add(value);
				}
			}
		}
		
		public string ColumnsDirection
		{
			get
			{
				if (myElement.VM > 1)
					return myElement.GetValue(1) as string;
				return "";
			}
			set
			{
				if (myElement == null)
				{
					myElement = new Element(VrDictionary.Tags.PatientOrientation, VR.CS);
				}
				if (myElement.VM == 0)
				{
					myElement.SetValue(0, "");
				}
				// With exactly one value present, Add appends the columns direction as value 1;
				// with two or more values, value 1 is overwritten.
				if (myElement.VM > 1)
				{
					myElement.SetValue(1, value);
				}
				else
				{
					myElement.Add(value);
				}
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (myOwnership)
			{
				myElement.Dispose();
			}
		}

		#endregion
	}
}
