namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// a class representing a Referenced Multi Instance
   /// </summary>
   public sealed class ReferencedMultiInstanceIOD : SQIOD
   {
      /// <summary>
      /// Constructs a new Referenced Multi Instance IOD
      /// </summary>
      /// <param name="tag">the correct Tag</param>
      public ReferencedMultiInstanceIOD(VrDictionary.Tags tag)
         : base(tag)
      {
      }

      /// <summary>
      /// Constructs a new Referenced Multi Instance IOD using an existing Element
      /// </summary>
      /// <param name="e">an Element</param>
      public ReferencedMultiInstanceIOD(Element e)
         : base(e)
      {
      }

      /// <summary>
      /// Gets the Referenced SOP Class UID.
      /// </summary>
      /// <param name="miIndex">the multi-instance number to get</param>
      /// <returns>The referenced class UID</returns>
      public AbstractSyntax ReferencedSOPClassUID(int miIndex)
      {
         // miIndex picks which value of a multi-valued UID is read; each instance has its own
         // index.
         return GetASN(VrDictionary.Tags.ReferencedSopClassUid, miIndex);
      }

      /// <summary>
      /// Sets the Referenced SOP Class UID
      /// </summary>
      /// <param name="val">the SOP Class UID</param>
      /// <param name="miIndex">the multi-instance number to set</param>
      /// <exception cref="System.ArgumentNullException">if the UID is null </exception>
      public void ReferencedSOPClassUID(Uid val, int miIndex)
      {
         // The same miIndex must be used to read this value back.
         SetUid(VrDictionary.Tags.ReferencedSopClassUid, val, miIndex);
      }

      /// <summary>
      /// Gets the Referenced SOP Instance UID
      /// </summary>
      /// <param name="miIndex">the multi-instance number to get</param>
      /// <returns>Referenced SOP instance UID</returns>
      public Uid ReferencedSOPInstanceUID(int miIndex)
      {
         return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid, miIndex);
      }

      /// <summary>
      /// Sets the Referenced SOP Instance UID
      /// </summary>
      /// <param name="val">the Referenced SOP Instance UID</param>
      /// <param name="miIndex">the multi-instance number to set</param>
      /// <exception cref="System.ArgumentNullException">If UID is null</exception>
      public void ReferencedSOPInstanceUID(Uid val, int miIndex)
      {
         // Class and instance UIDs are indexed separately, so a pair lines up only when both use
         // the same miIndex.
         SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, val, miIndex);
      }
   }
}
