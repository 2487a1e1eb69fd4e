/*
 * Exposes the ICC Profile module's single OB attribute as a Stream, reading and writing the first
 * value of its element.
 */
using System.IO;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// DICOM IOD for ICC Profile Module
	/// </summary>
	public sealed class ICCProfileModuleIOD : IODLegacy
	{
		public ICCProfileModuleIOD ()
			: base ()
		{}
		
		public ICCProfileModuleIOD (ElementList el)
			: base (el)
		{}
		
		public System.IO.Stream ICCProfile
		{
			get
			{
				if (elist.Exists(VrDictionary.Tags.ICCProfile)) 
				{
                    Element elt = elist.Get(VrDictionary.Tags.ICCProfile);
					// Returns null when the tag is missing, when its element is empty, or when its
					// first value is not a Stream, because of the as cast.
					if (elt.VM > 0)
						return elt.GetValue(0) as Stream;
				}
				return null;
			}
			set
			{
				if (!elist.Exists(VrDictionary.Tags.ICCProfile)) 
				    elist.Add (new Element (VrDictionary.Tags.ICCProfile, VR.OB));

                Element elt = elist.Get(VrDictionary.Tags.ICCProfile);
                // After making sure an OB element exists, the value is appended to an empty
                // element or replaces the first value of a filled one.
                if (elt.VM == 0)
                    elt.Add(value);
                else
                    elt.SetValue(0, value);
			}
		}
	}
}
