/*
 * Parses and rebuilds a four-character AS age value such as "045Y": three digits for the amount,
 * then one unit letter. The constructor reads the element's first value into the age and unit
 * fields, and each setter writes the whole string back into value 0, adding it when the element is
 * empty.
 */
using System;
using System.Globalization;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for PatientAge.
	/// </summary>
	public sealed class PatientAge
	{
		public enum AgeTypes
		{
			Days = 0,
			Weeks,
			Months,
			Years
		}
		
		private Element myElement;
		private int myAge;
		private AgeTypes myAgeType;
	
		public PatientAge(Element e)
		{
			if (e == null) throw new ArgumentNullException("e");
			if (e.VR != VR.AS)
				throw new ApplicationException("Invalid Element for Age");
			myElement = e;
			// An empty element leaves the fields at their defaults, age 0 and Days, so ToString
			// gives "000D" until a setter runs.
			if (e.VM == 0) return; 
			string v = e.GetValue(0) as string;
			int age = int.Parse(v.Substring(0, 3), System.Globalization.NumberStyles.Integer, CharacterSet.DefaultCultureInfo);
			if (age > 999) throw new ApplicationException("Age Exceeds Maximum");
			myAge = age;
			// The unit letter is upper-cased before the switch, so "045y" parses the same as
			// "045Y".
			v = v.Substring(3, 1).ToUpper(CharacterSet.DefaultCultureInfo);
			switch (v[0])
			{
				case 'D':
					myAgeType = AgeTypes.Days;
					break;
				case 'W':
					myAgeType = AgeTypes.Weeks;
					break;
				case 'M':
					myAgeType = AgeTypes.Months;
					break;
				case 'Y':
					myAgeType = AgeTypes.Years;
					break;
				default:
					throw new ApplicationException("Invalid Age Type:" + v);
			}
		}

		public AgeTypes AgeType
		{
			get
			{
				return myAgeType;
			}
			set
			{
				myAgeType = value;
				// The new string pairs the changed unit with the current age, so changing 45 years
				// to months writes "045M" and does not convert the number.
				string s = this.ToString();
				if (myElement.VM == 0)
					myElement.Add(s);
				else
					myElement.SetValue(0, s);
			}
		}

		public int Age
		{
			get
			{
				return myAge;
			}
			set
			{
				if (value > 999) throw new ApplicationException("Age Exceeds Maximum");
				myAge = value;
				string s = this.ToString();
				if (myElement.VM == 0)
					myElement.Add(s);
				else
					myElement.SetValue(0, s);
			}
		}

		public override string ToString() 
		{
			// The d3 format pads to three digits, so an age of 7 in weeks becomes "007W".
			string v = myAge.ToString("d3", CharacterSet.DefaultCultureInfo);
			switch (myAgeType)
			{
				case AgeTypes.Years:
					v += 'Y';
					break;
				case AgeTypes.Months:
					v += 'M';
					break;
				case AgeTypes.Weeks:
					v += 'W';
					break;
				default:
					v += 'D';
					break;
			}
			return v;
		}
	}
}
