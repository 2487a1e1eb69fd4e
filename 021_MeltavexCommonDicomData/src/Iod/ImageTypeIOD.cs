/*
 * Wraps an Image Type element and reads or writes its values by position. Index 0 holds DERIVED or
 * ORIGINAL, index 1 holds PRIMARY or SECONDARY, and indexes 2 and 3 hold free text. The enumerated
 * getters throw ApplicationException when their slot is missing or holds any other word. The text
 * getters return an empty string when their slot is missing. Setters pad with empty strings until
 * the target index exists. Dispose disposes the element only when Owned is true, so the caller
 * decides through Owned whether this wrapper releases it.
 */
using System;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// 
	/// </summary>
	public sealed class ImageTypeIOD : IDisposable
	{
		private Element e;
		private bool mOwned;
		#region Properties
		/// <summary>
		/// 
		/// </summary>
		public Element BaseElement
		{
			get { return e; }
			set 
			{ 
				if (value == null) throw new ArgumentNullException("value"); 
				if (value.Tag != VrDictionary.Tags.PatientOrientation)
					throw new System.ApplicationException("Invalid Element for Patient ORientation");
				e = value;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public bool Owned
		{
			get { return mOwned; }
			set { mOwned = value; }
		}
		#endregion

		#region Construction and Disposal
		/// <summary>
		/// 
		/// </summary>
		public ImageTypeIOD()
		{
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="e"></param>
		public ImageTypeIOD(Element e)
		{
			if (e==null) throw new ArgumentNullException("e");
			if (e.Tag != VrDictionary.Tags.ImageType)
				throw new System.ApplicationException("Invalid Element for Image Type");
			this.e = e;
		}

		#endregion

		/// <summary>
		/// 
		/// </summary>
		public PixelDataCharacteristics PixelDataCharacteristic
		{
			get 
			{
				PixelDataCharacteristics result;
				if (e.VM == 0) 
					throw new System.ApplicationException("Invalid Pixel Data Characteristics");
				String s = e.GetValue(0) as String;
				// Trimming and upper-casing let a stored " original" match ORIGINAL.
				s = s.Trim().ToUpper();
				if (s == PixelDataCharacteristics.DERIVED.ToString()) 
					result = PixelDataCharacteristics.DERIVED;
				else if (s == PixelDataCharacteristics.ORIGINAL.ToString()) 
					result = PixelDataCharacteristics.ORIGINAL;
				else 
					throw new System.ApplicationException("Invalid Pixel Data Characteristics");
				return result; 
			}
			set 
			{
				if (e.VM > 0 )
					e.SetValue(0, value.ToString());
				else
					e.Add(value.ToString());
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public PatientExaminationCharacteristics PatientExaminationCharacteristic
		{
			get 
			{
				PatientExaminationCharacteristics result;
				if (e.VM < 2) 
					throw new System.ApplicationException("Invalid Patient Examination Characteristics");
				String s = e.GetValue(1) as String;
				s = s.Trim().ToUpper();
				if (s == PatientExaminationCharacteristics.PRIMARY.ToString()) 
					result = PatientExaminationCharacteristics.PRIMARY;
				else if (s == PatientExaminationCharacteristics.SECONDARY.ToString()) 
					result = PatientExaminationCharacteristics.SECONDARY;
				else 
					throw new System.ApplicationException("Invalid Patient Examination Characteristics");
				return result; 
			}
			set 
			{
				if (e.VM==0) 
				{
					// An empty placeholder fills index 0 so the value lands at index 1.
					e.Add("");
					e.Add(value.ToString());
				}
				else if (e.VM==1) 
					e.Add(value.ToString());
				else if (e.VM==2) 
					e.SetValue(1, value.ToString());
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public String ModalitySpecificCharacteristic 
		{
			get 
			{
				if (e.VM < 3) 
					return ""; 
				return e.GetValue(2) as String; 
			}
			set 
			{
				// Pads up to three values first; with one value stored, two empty strings are
				// added and index 2 is then overwritten.
				while (e.VM < 3)
					e.Add("");
				e.SetValue(2, value);
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public String ImplementationSpecificIdentifier 
		{
			get 
			{
				if (e.VM < 4) 
					return ""; 
				return e.GetValue(3) as String; 
			}
			set 
			{
				while (e.VM < 4)
					e.Add("");
				e.SetValue(3, value);
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public void Dispose()
		{
			// An element not marked as owned is left untouched.
			if (mOwned) e.Dispose();
		}
	}

}
