using System;
using Meltavex.Common.DicomData.Iod;
using V = Meltavex.Common.DicomData.VR;
using VD = Meltavex.Common.DicomData.VrDictionary;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// an IOD object that implements the intraoral image module
    /// </summary>
    public sealed class IntraOralImageModuleIOD : ImageIOD
    {
      /// <summary>
      /// blank constructor
      /// </summary>
      public IntraOralImageModuleIOD()
      {
      }

      /// <summary>
      /// allows an elist to be passed in, and the data structure will be populated beforehand
      /// </summary>
      /// <param name="el">the elementlist to use</param>
      public IntraOralImageModuleIOD(ElementList el)
        : base(el)
      {
      }

      /// <summary>
      /// gets and sets the positioner type
      /// </summary>
      public string PositionerType
      {
        get { return GetString(VD.Tags.PositionerType); }
        set {
          // Null throws ArgumentNullException before any write; use an empty string to store a
          // blank value.
          if (value == null)
          {
            throw new ArgumentNullException("value");
          }
          SetString(VD.Tags.PositionerType, VR.CS, value); }
      }

      /// <summary>
      /// gets and sets the image laterality, should be 1 character per item
      /// </summary>
      public string ImageLaterality
      {
        // Returns whatever string is stored; the one-character-per-item rule is not checked on
        // set.
        get { return GetString(VD.Tags.ImageLaterality); }
        set
        {
          if (value == null)
          {
            throw new ArgumentNullException("value");
          }
          SetString(VD.Tags.ImageLaterality, VR.CS, value);
        }
      }

      /// <summary>
      /// ensures that an anatomic region sequence is established.  This provides an advanced sequence to work with and assign anatomic region codes
      /// </summary>
      public CodeSequenceMacroIOD AnatomicRegionSequence
      {
        get
        {
          // Reading this property creates an empty anatomic region sequence when it is missing, so
          // even a plain read adds an element.
          if (!elist.Exists(VD.Tags.AnatomicRegionSequence))
          {
            elist.Add(new Element(VD.Tags.AnatomicRegionSequence, V.SQ));
          }
          return new CodeSequenceMacroIOD(elist.Get(VD.Tags.AnatomicRegionSequence));
        }
      }

      /// <summary>
      /// ensures that an anatomic region modifier sequence is established, and provides an advanced sequence to work with
      /// </summary>
      public CodeSequenceMacroIOD AnatomicRegionModifierSequence
      {
        get
        {
          // The same add-on-read behaviour applies to the modifier sequence.
          if (!elist.Exists(VD.Tags.AnatomicRegionModifierSequence))
          {
            elist.Add(new Element(VD.Tags.AnatomicRegionModifierSequence, V.SQ));
          }
          return new CodeSequenceMacroIOD(elist.Get(VD.Tags.AnatomicRegionModifierSequence));
        }
      }

      /// <summary>
      /// ensures that a primary anatomic structure sequence is established, and provides an advanced sequence to work with
      /// </summary>
      public CodeSequenceMacroIOD PrimaryAnatomicStructureSequence
      {
        get
        {
          // The same add-on-read behaviour applies to the primary anatomic structure sequence.
          if (!elist.Exists(VD.Tags.PrimaryAnatomicStructureSequence))
          {
            elist.Add(new Element(VD.Tags.PrimaryAnatomicStructureSequence, V.SQ));
          }
          return new CodeSequenceMacroIOD(elist.Get(VD.Tags.PrimaryAnatomicStructureSequence));
        }
      }
    }

}
