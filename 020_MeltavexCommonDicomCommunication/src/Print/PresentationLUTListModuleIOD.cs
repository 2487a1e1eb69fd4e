/*
 * Presents an element list as the Presentation LUT list module and gives access to its content
 * sequence.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
   public sealed class PresentationLUTListModuleIOD : IODLegacy
   {
      public PresentationLUTListModuleIOD(ElementList el)
         : base(el)
      {
      }

      #region IODs

      #region (2130,0080) PresentationLUTContentSequence
      /// <summary>
      /// Gets the PresentationLUTContentSequence
      /// If the Element doesn't exist, it is created before the instance is returned
      /// </summary>
      public PresentationLUTContentSequenceIOD  PresentationLUTContentSequence
      {
         get
         {
            // Reading the property adds an empty SQ element when the sequence is missing, so a get
            // can change the list. Each call returns a new wrapper over the same stored element.
            if (!elist.Exists(VrDictionary.Tags.PresentationLutContentSequenceRetired))
               elist.Add(new Element(VrDictionary.Tags.PresentationLutContentSequenceRetired, VR.SQ));
            return new PresentationLUTContentSequenceIOD(elist.Get(VrDictionary.Tags.PresentationLutContentSequenceRetired));
         }
      }
      #endregion


      #endregion // IODs
   }
}
