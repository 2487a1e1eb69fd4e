using System;
using Meltavex.Common.DicomData.Iod;
using VD = Meltavex.Common.DicomData.VrDictionary;


namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// implements the intra-oral series module
    /// </summary>
  public sealed class IntraOralSeriesModuleIOD : IODLegacy
  {
    /// <summary>
    /// blank constructor
    /// </summary>
    public IntraOralSeriesModuleIOD()
    {
    	
    }

    /// <summary>
    /// allows an elementlist to be passed in, and the data structure to populate on construction
    /// </summary>
    /// <param name="elist">the elementlist to be used</param>
    public IntraOralSeriesModuleIOD(ElementList elist)
      : base(elist)
    {
      
    }

    /// <summary>
    /// gets and sets the modality attribute
    /// </summary>
    public string Modality
    {
      get
      {
        // The modality is returned as stored; no particular value is enforced on set.
        return GetString(VD.Tags.Modality);
      }
      set
      {
        // Null throws ArgumentNullException before any write, so an existing modality is kept when
        // null is passed.
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VD.Tags.Modality, VR.CS, value);
      }
    }

   
  }
}
